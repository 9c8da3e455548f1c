using Galdedor.GUI;
using System;

namespace CalmeTix
{
    public partial class PanicButtonManager
    {
        #region USB V2 button

        /// <summary>
        /// Connects the USB button and records whether it is present, the state it reports (OK
        /// when it answers) and its details. A button that is present is reset to idle.
        /// </summary>
        private void usbButton_tryConnect()
        {
            mUsbButtonPresent = USBButton.connect();
            USBButtonStatus = (UsbButtonState)USBButton.getStatus();
            UsbButtonInfo = USBButton.getInfo();
            if (mUsbButtonPresent)
            {
                log.Info("USB button connected. Status: " + USBButtonStatus.ToString() + ", info: " + UsbButtonInfo);
                USBButton.reset();
                if (PanicButtonObject.PanicButtonUSBV2ShowConnection)
                {
                    new GaldedorTaskbarNotifier(0).Show(SharedResource.usbButtonConnectedMessage);
                }
            }
        }

        /// <summary>
        /// Every 500 ms: reconnects a button that is not connected, and turns a press of button n
        /// into an activation of presets[n - 1]. The timer waits while a tick runs.
        /// </summary>
        private void USBButtonConnectTimer_Tick(object sender, EventArgs e)
        {
            USBButtonConnectTimer.Enabled = false;
            try
            {
                if (!USBButton.isConnected())
                {
                    if (mUsbButtonPresent && PanicButtonObject.mMessageMonitor.IsUSBButtonReportErrors)
                    {
                        log.Info("USB button lost.");
                        USBMessagePhase = UsbRecoveryPhase.USBBUTTON_IDLE_ERROR;
                        usbButton_displayMessages();
                        messageBoxTimer.Interval = 1;
                        messageBoxTimer.Enabled = true;
                    }
                    usbButton_tryConnect();
                }
                else
                {
                    int pressedButton = USBButton.readPressedButton();
                    if (pressedButton > 0)
                    {
                        string itemId = "USBV2_Button_Activate_" + pressedButton.ToString();
                        log.Info("USB button " + pressedButton.ToString() + " pressed.");
                        activatePanicButton(itemId, string.Empty, string.Empty, pressedButton, itemId);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("USBButtonConnectTimer_Tick: " + ex.Message + " : " + ex.StackTrace);
            }
            USBButtonConnectTimer.Enabled = true;
        }

        /// <summary>
        /// Stops its timer, shows the message that waited for it (the one after a successful
        /// send) and brings the phase back to USBBUTTON_NONE.
        /// </summary>
        private void messageBoxTimer_Tick(object sender, EventArgs e)
        {
            messageBoxTimer.Enabled = false;
            if (USBMessagePhase == UsbRecoveryPhase.USBBUTTON_ACTIVATED)
            {
                usbButton_displayMessages();
            }
            USBMessagePhase = UsbRecoveryPhase.USBBUTTON_NONE;
        }

        /// <summary>
        /// Shows the message of the current phase where PanicButtonUSBV2ShowStatus is set.
        /// </summary>
        private void usbButton_displayMessages()
        {
            if (!PanicButtonObject.PanicButtonUSBV2ShowStatus)
            {
                return;
            }
            switch (USBMessagePhase)
            {
                case UsbRecoveryPhase.USBBUTTON_IDLE_ERROR:
                    new GaldedorTaskbarNotifier(1).Show(SharedResource.usbButtonLostMessage);
                    break;
                case UsbRecoveryPhase.USBBUTTON_SENDING:
                    new GaldedorTaskbarNotifier(1).Show(SharedResource.usbButtonNotSentMessage);
                    break;
                case UsbRecoveryPhase.USBBUTTON_ACTIVATED:
                    new GaldedorTaskbarNotifier(0).Show(SharedResource.usbButtonReadyMessage);
                    break;
            }
        }

        private void usbButton_reset()
        {
            try
            {
                USBButton.reset();
                log.Info("USB button reset.");
            }
            catch (Exception e)
            {
                log.Error("Cannot reset the USB button: " + e.Message);
            }
        }

        #endregion
    }
}
