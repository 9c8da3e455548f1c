#region REFERENCES

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace VALVINOR.AutoScaling
{
    /// <summary>
    /// Allows a text control to have its font scaled adaptively.
    /// </summary>
    public class AutoScalingTextBox : TextBox
    {
        #region CONSTRUCTION

        /// <summary>
        /// Create an auto scalable text box.
        /// </summary>
        public AutoScalingTextBox()
        {
        }
        #endregion

        #region SCALING

        /// <summary>
        /// This method scales the text to fit the text
        /// box by first determining whether the
        /// text box and it's text is single-line
        /// or multi-line, and then determines appropriate
        /// sizing.  It assumes the box should remain a
        /// fixed size.
        /// </summary>
        public void ScaleFontToFit()
        {
            // We don't want to see the changes being made
            SuspendLayout();

            // Set the initial font size and starting point
            Scale_ToPointSize(4);
            // Start size 4, ceiling 200 and stride 5 are fixed here; this box has no MinFontSize
            // or MaxFontSize.
            int step = 4;

            // Scale UP until the text no longer fits in the text control
            while (step < 200)
            {
                Console.Write("Scaling font size to " + step);

                // Using the current scaled value, determine if it works
                Scale_ToPointSize(step);
                // The loop stops at the first overflowing size in 4, 9, 14, ...
                if (DoesScaledFontOverflow())
                {
                    Console.WriteLine("And it fits at step: " + step);
                    break;
                }
                // Jumps of 5 points; the scale-down loop below then steps back one point at a
                // time.
                step += 5;
            }

            // Scale DOWN until we can fit in the text control
            while ((step > 4) && DoesScaledFontOverflow())
            {
                // Using the current scaled value, determine if it works
                Scale_ToPointSize(step);

                // Incrementally adjust the step down
                step -= 1;
            }

            // Pairs with the SuspendLayout at the start.
            ResumeLayout();
        }


        /// <summary>
        /// A quick method to determine whether the
        /// text control shows a vertical scroll bar,
        /// meaning the current scaled font does not fit.
        /// </summary>
        /// <returns>
        /// True if a scroll bar is shown, false otherwise.
        /// </returns>
        private bool IsScrollBarShown()
        {
            var rect = ClientRectangle;
            // True when the gap between outer and client width is at least a scroll bar width.
            return ((Size.Width - rect.Width) >= SystemInformation.VerticalScrollBarWidth);
        }


        /// <summary>
        /// A method which uses math/size calculations
        /// to determine whether the string will overflow
        /// the bounds.
        /// </summary>
        /// <returns>
        /// True if it does not fit, false otherwise.
        /// </returns>
        private bool DoesScaledFontOverflow()
        {
            // A TextBox holds one font for all its text, so the control Font is measured.
            Size measured;
            using (var graphics = CreateGraphics())
            {
                measured = graphics.MeasureString(Text, Font)
                                   .ToSize();
            }

            // A shown scroll bar counts as overflow for both single-line and multi-line boxes.
            if (IsScrollBarShown())
            {
                Console.WriteLine("Width of Scrollbar too great");
                return true;
            }

            if (Multiline == false)
            {
                Console.WriteLine("Size: " + measured.Width + "x" + measured.Height + " high, max size is " + Width + "x" + Height);

                // Checked before width and height; Lines[1] exists because Length is above 1.
                if (Lines.Length > 1)
                {
                    Console.WriteLine("Lines fit: " + Lines[0] + " <*> " + Lines[1]);
                    return true;
                }

                if (measured.Width > Width)
                {
                    Console.WriteLine("Width too great");
                    return true;
                }

                if (measured.Height > Height)
                {
                    Console.WriteLine("Height too great");
                    return true;
                }
            }
            // A multi-line box only overflows through the scroll bar check.
            return false;
        }


        /// <summary>
        /// Converts an integer to a float,
        /// and scales to the font emSize.
        /// </summary>
        /// <param name="value">
        /// Font size value.
        /// </param>
        private void Scale_ToPointSize(int value)
        {
            // Lets callers pass the integer step; the float overload does the work.
            Scale_ToPointSize((float)value);
        }


        /// <summary>
        /// Scales the entire contents of the
        /// contained text to a given size - in points.
        /// </summary>
        /// <param name="value">
        /// The desired font size.
        /// </param>
        private void Scale_ToPointSize(float value)
        {
            // Highlight the entire contents
            SelectAll();

            // Create a new font
            var previousFont = _scaledFont;
            _scaledFont = new Font(Font.FontFamily,
                                   value,
                                   Font.Style);
            Font = _scaledFont;

            // Dispose of the font made for the step before, unless the box still uses it; a font
            // the box was given is never disposed here.
            if (previousFont != null && previousFont != Font)
                previousFont.Dispose();
        }

        /// <summary>
        /// The font that Scale_ToPointSize made last.
        /// </summary>
        private Font _scaledFont;
        #endregion
    }
}
