/*
 * A dialog for one configured panic form. The constructor looks the form up by id in the shared
 * desktop configuration and shows its name in the title and the label. Send copies the form's
 * preset alert onto the shared PanicButton, and a new PanicButtonManager then activates it. Cancel
 * and Esc close the dialog without sending. Send closes the dialog whether or not the activation
 * throws, because failures are only logged.
 */
#region REFERENCES

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galdedor.Core;
using log4net;

#endregion

namespace Galdedor.DesktopUI
{
    /// <summary>
    /// The dialog of a configured panic form: it names the form, Send activates the form's
    /// preset alert and Cancel closes it.
    /// </summary>
    public class GaldedorDesktopPanicForm : Form
    {
        #region globals

        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly PanicForm panicForm;
        private readonly PanicButton panicButton;
        private readonly bool isScreenLocked;
        private readonly string fromPanicButton;
        private Label nameLabel;
        private Button sendButton;
        private Button cancelButton;

        #endregion

        /// <param name="panicFormId">The id of the panic form in the desktop configuration.</param>
        /// <param name="panicButton">The panic button settings that the alert is sent with.</param>
        /// <param name="isScreenLocked">Passed on to the PanicButtonManager that sends the alert.</param>
        /// <param name="delayPostions">Not read: the dialog opens at the centre of the screen.</param>
        /// <param name="fromPanicButton">The item id of the activation, for its cooldown.</param>
        public GaldedorDesktopPanicForm(int panicFormId, PanicButton panicButton, bool isScreenLocked, bool delayPostions, string fromPanicButton)
        {
            // First throws InvalidOperationException when no configured panic form has this id, so
            // the id must exist before the dialog is built. With duplicate ids the first match
            // wins.
            this.panicForm = GaldedorDesktopCommon.galdedorConfigurations.configuration.panicForms.First(form => form.id == panicFormId);
            this.panicButton = panicButton;
            this.isScreenLocked = isScreenLocked;
            this.fromPanicButton = fromPanicButton;
            // The controls must exist before their text is set on the next lines.
            InitializeComponent();
            this.Text = panicForm.name;
            this.nameLabel.Text = panicForm.name;
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            try
            {
                log.Info("[GaldedorDesktopPanicForm][sendButton_Click] - Panic form " + panicForm.name + ", preset alert " + panicForm.presetAlertName);
                // This writes to the shared PanicButton, so the preset stays set after this dialog
                // closes.
                panicButton.PanicButtonPresetAlert = panicForm.presetAlertName;
                // The same item id goes in first and last. The empty string is the menu item text,
                // which the tests show arriving in the alert as menuItem.
                new CalmeTix.PanicButtonManager(panicButton, isScreenLocked).activatePanicButton(fromPanicButton, panicForm.presetAlertName, "", 0, fromPanicButton);
            }
            catch (Exception ex)
            {
                log.Error("[GaldedorDesktopPanicForm][sendButton_Click] " + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            // This sits outside the try, so the dialog also closes after a failed activation.
            Close();
        }

        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.sendButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 14F, System.Drawing.FontStyle.Bold);
            this.nameLabel.Location = new System.Drawing.Point(12, 12);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(296, 60);
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(72, 90);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(80, 30);
            this.sendButton.Text = "Send";
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(168, 90);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 30);
            this.cancelButton.Text = "Cancel";
            // 
            // GaldedorDesktopPanicForm
            // 
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(320, 135);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GaldedorDesktopPanicForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
