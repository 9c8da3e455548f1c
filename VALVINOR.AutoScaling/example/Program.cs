/*
 * A small console demo of the auto-scaling text boxes. It fills a fixed-size rich text box and a
 * fixed-width text box with the command-line text, shows the form and scales both. It then prints
 * the point sizes the boxes chose, along with two ScalingUtils measurements.
 */
#region REFERENCES

using System;
using System.Drawing;
using System.Windows.Forms;
using VALVINOR.AutoScaling;

#endregion

namespace VALVINOR.AutoScaling.Example
{
    /// <summary>
    /// Puts the command line's text into a fixed-size AutoScalingRichTextBox and
    /// AutoScalingTextBox, scales both and prints the sizes they chose.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms controls need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Arguments are joined with single spaces. With no arguments, a fixed sentence is
            // used.
            string text = args.Length > 0 ? string.Join(" ", args) : "The panic alert was sent.";
            using (Form form = new Form())
            {
                // A single line in a 300x50 box, with the scaled size kept between 4 and 60
                // points.
                AutoScalingRichTextBox richTextBox = new AutoScalingRichTextBox { Multiline = false, Location = new Point(10, 10), Size = new Size(300, 50), MinFontSize = 4, MaxFontSize = 60, HorizontalAlignment = HorizontalAlignment.Center, Text = text };
                AutoScalingTextBox textBox = new AutoScalingTextBox { Location = new Point(10, 70), Width = 300, Text = text };
                form.ClientSize = new Size(320, 140);
                form.Controls.Add(richTextBox);
                form.Controls.Add(textBox);
                form.Show();

                richTextBox.ScaleFontToFit();
                textBox.ScaleFontToFit();

                Console.WriteLine("Text: " + text);
                // The rich text box reports its chosen size through SelectionFont, the plain text
                // box through Font.
                Console.WriteLine("AutoScalingRichTextBox (300x50) chose " + richTextBox.SelectionFont.Size + " pt; GetScaledFont: " + richTextBox.GetScaledFont().Size + " pt");
                Console.WriteLine("AutoScalingTextBox (300 wide) chose " + textBox.Font.Size + " pt");
                using (Graphics graphics = form.CreateGraphics())
                {
                    Console.WriteLine("ScalingUtils font size for 30 px high: " + ScalingUtils.getFontSizeForPixelHeight(graphics, form.Font, 30, 4, 72) + " pt");
                    Console.WriteLine("ScalingUtils pixel width of the text at " + textBox.Font.Size + " pt: " + ScalingUtils.getPixelWidthOfString(graphics, textBox.Font, text) + " px");
                }
            }
        }
    }
}
