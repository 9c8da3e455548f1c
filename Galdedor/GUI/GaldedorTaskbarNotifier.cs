/*
 * A non-blocking notice at the bottom right of the primary screen. The constructor picks a success
 * or error colour. Show places the box, sets and scales the text and starts a timer, and the
 * timer's first tick closes the form. Because it never takes focus, it does not interrupt what the
 * user is typing.
 */
#region REFERENCES

using System;
using System.Drawing;
using System.Windows.Forms;
using VALVINOR.AutoScaling;

#endregion

namespace Galdedor.GUI
{
    /// <summary>
    /// A small popup at the bottom right of the screen that does not block and closes itself
    /// after a few seconds. Its text is scaled to fit a fixed-size box.
    /// </summary>
    public class GaldedorTaskbarNotifier : Form
    {
        #region globals

        private const int DisplayMillis = 5000;
        private AutoScalingRichTextBox messageBox;
        private Timer closeTimer;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <param name="type">0 for success, 1 for an error.</param>
        public GaldedorTaskbarNotifier(int type)
        {
            InitializeComponent();
            // Any type other than 0 gets the error colour.
            this.BackColor = type == 0 ? SharedResource.successTypeColor : SharedResource.errorTypeColor;
            this.messageBox.BackColor = this.BackColor;
        }

        /// <summary>
        /// Shows the text at the bottom right of the screen and returns at once.
        /// </summary>
        public void Show(string text)
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // Places the box 12 px in from the corner of the working area, which leaves out the
            // taskbar. On a 1920x1040 working area, the borderless 300x100 box lands at 1608, 928.
            this.Location = new Point(workingArea.Right - this.Width - 12, workingArea.Bottom - this.Height - 12);
            this.messageBox.Text = text;
            Show();
            // Runs after the text is set, so the font is fitted to this message within the box's 6
            // to 16 point range.
            this.messageBox.ScaleFontToFit();
            this.closeTimer.Start();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the timer cannot tick again on a closing form.
            this.closeTimer.Stop();
            Close();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.messageBox = new VALVINOR.AutoScaling.AutoScalingRichTextBox();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // messageBox
            // 
            this.messageBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.messageBox.ForeColor = System.Drawing.Color.White;
            this.messageBox.HorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.messageBox.Location = new System.Drawing.Point(10, 10);
            this.messageBox.MaxFontSize = 16;
            this.messageBox.MinFontSize = 6;
            this.messageBox.Name = "messageBox";
            this.messageBox.ReadOnly = true;
            this.messageBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.messageBox.Size = new System.Drawing.Size(280, 80);
            // 
            // closeTimer
            // 
            this.closeTimer.Interval = DisplayMillis;
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            // 
            // GaldedorTaskbarNotifier
            // 
            this.ClientSize = new System.Drawing.Size(300, 100);
            this.Controls.Add(this.messageBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "GaldedorTaskbarNotifier";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
