/*
 * Lists one entry per configured panic button profile, shown as its label and preset alert name.
 * Send activates the chosen profile's preset alert through a new PanicButtonManager. The list box
 * and the profiles list share their order, so a list index is also a profile index. A missing
 * profile list counts as empty, and callers can ask PresetSendPermission before showing the form.
 * Send closes the form even when it fails, logging the failure.
 */
#region REFERENCES

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Galdedor.Core;
using log4net;

#endregion

namespace Galdedor.DesktopUI
{
    /// <summary>
    /// The preset form: it lists the preset alerts of the configured panic button profiles, and
    /// Send activates the chosen one.
    /// </summary>
    public class GaldedorDesktopPresetForm : Form
    {
        #region globals

        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly List<PanicButtonProfile> profiles;
        private readonly PanicButton panicButton;
        private readonly bool isScreenLocked;
        private readonly string fromPanicButton;
        private ListBox presetList;
        private Button sendButton;
        private Button cancelButton;

        #endregion

        /// <param name="panicButton">The panic button settings that the alert is sent with.</param>
        /// <param name="isScreenLocked">Passed on to the PanicButtonManager that sends the alert.</param>
        /// <param name="fromPanicButton">The item id of the activation, for its cooldown.</param>
        public GaldedorDesktopPresetForm(PanicButton panicButton, bool isScreenLocked, string fromPanicButton)
        {
            // A null profile list becomes empty, so the loop below and PresetSendPermission still
            // work.
            this.profiles = GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonProfiles ?? new List<PanicButtonProfile>();
            this.panicButton = panicButton;
            this.isScreenLocked = isScreenLocked;
            this.fromPanicButton = fromPanicButton;
            InitializeComponent();
            this.Tag = DesktopFormConstants.DesktopAlertPresetsName;
            foreach (PanicButtonProfile profile in profiles)
            {
                // For a profile labelled "Front desk" with preset "Silent Alarm" this shows "Front
                // desk - Silent Alarm". Send maps back by index, not by this text.
                presetList.Items.Add(profile.label + " - " + profile.presetAlertName);
            }
            if (presetList.Items.Count > 0)
            {
                // Preselects the first entry, so Send has a profile without the user choosing one.
                presetList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// True when there is at least one preset alert to send.
        /// </summary>
        public bool PresetSendPermission()
        {
            return presetList.Items.Count > 0;
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            try
            {
                // With no selection, SelectedIndex is -1 and the indexer throws. The catch below
                // logs it and the form still closes.
                PanicButtonProfile profile = profiles[presetList.SelectedIndex];
                log.Info("[GaldedorDesktopPresetForm][sendButton_Click] - Preset alert " + profile.presetAlertName + ", label " + profile.label);
                // Unlike the panic form dialog, this passes the profile label as the menu item
                // text.
                new CalmeTix.PanicButtonManager(panicButton, isScreenLocked).activatePanicButton(fromPanicButton, profile.presetAlertName, profile.label, 0, fromPanicButton);
            }
            catch (Exception ex)
            {
                log.Error("[GaldedorDesktopPresetForm][sendButton_Click] " + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            Close();
        }

        private void InitializeComponent()
        {
            this.presetList = new System.Windows.Forms.ListBox();
            this.sendButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // presetList
            // 
            this.presetList.Location = new System.Drawing.Point(12, 12);
            this.presetList.Name = "presetList";
            this.presetList.Size = new System.Drawing.Size(296, 108);
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(72, 130);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(80, 30);
            this.sendButton.Text = "Send";
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(168, 130);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 30);
            this.cancelButton.Text = "Cancel";
            // 
            // GaldedorDesktopPresetForm
            // 
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(320, 175);
            this.Controls.Add(this.presetList);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GaldedorDesktopPresetForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Preset alerts";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
