/*
 * A reusable confirmation box. Each Show call fills in the title, icon, OK image, header colour
 * and text, then blocks until the user answers.
 */
#region REFERENCES

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Galdedor.GUI
{
    /// <summary>
    /// A modal message box with an icon, a coloured header, OK and Cancel.
    /// </summary>
    public class FormCustomMessageBox : Form
    {
        #region globals

        private Panel headerPanel;
        private PictureBox iconBox;
        private Label messageLabel;
        private Button okButton;
        private Button cancelButton;

        #endregion

        public FormCustomMessageBox(string title)
        {
            InitializeComponent();
            this.Text = title;
        }

        /// <summary>
        /// Shows the box modally: true when the user confirms with OK, false when the user cancels.
        /// </summary>
        /// <param name="icon">The image beside the text.</param>
        /// <param name="button">The image on the OK button.</param>
        /// <param name="colour">The colour of the header.</param>
        public bool Show(Image icon, Image button, Color colour, string title, string text)
        {
            // Replaces the title the constructor set.
            this.Text = title;
            this.iconBox.Image = icon;
            this.okButton.Image = button;
            this.headerPanel.BackColor = colour;
            this.messageLabel.Text = text;
            // OK closes the box with DialogResult.OK through its own DialogResult. Cancel, Esc and
            // closing the window all give Cancel, so they return false.
            return ShowDialog() == DialogResult.OK;
        }

        /// <summary>
        /// Builds the fixed layout: an 8 px header strip docked to the top, with Enter bound to OK
        /// and Esc to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerPanel = new System.Windows.Forms.Panel();
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(360, 8);
            // 
            // iconBox
            // 
            this.iconBox.Location = new System.Drawing.Point(12, 24);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new System.Drawing.Size(48, 48);
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(72, 20);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(276, 80);
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.Location = new System.Drawing.Point(172, 110);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(84, 30);
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(264, 110);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(84, 30);
            this.cancelButton.Text = "Cancel";
            // 
            // FormCustomMessageBox
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(360, 152);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCustomMessageBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
