// Stand-in for USBTestCS.GaldedorUSBButton, the driver of the USB V2 panic button, a device that
// this machine does not have. With no button attached it reports not connected; only a test's own
// call (Attach, Press) attaches a button or presses one of its buttons. Only the members that
// PanicButtonManager calls are here.

namespace USBTestCS
{
    public class GaldedorUSBButton
    {
        // The status bytes that the button reports.
        private const byte StatusNoResponse = 2;
        private const byte StatusOk = 16;

        // The button on the bus: its details, or null when none is attached, and a press not read yet.
        private static string attachedButtonInfo;
        private static int pendingPress;

        private bool connected;

        /// <summary>
        /// Attaches a button with these details to the bus.
        /// </summary>
        public static void Attach(string buttonInfo)
        {
            attachedButtonInfo = buttonInfo;
        }

        /// <summary>
        /// Presses button number n (from 1) of the attached button.
        /// </summary>
        public static void Press(int button)
        {
            pendingPress = button;
        }

        public bool connect()
        {
            connected = attachedButtonInfo != null;
            return connected;
        }

        public bool isConnected()
        {
            return connected && attachedButtonInfo != null;
        }

        public byte getStatus()
        {
            return isConnected() ? StatusOk : StatusNoResponse;
        }

        public string getInfo()
        {
            return isConnected() ? attachedButtonInfo : string.Empty;
        }

        /// <summary>
        /// The number of the button pressed since the last read, or 0 for none.
        /// </summary>
        public int readPressedButton()
        {
            int button = isConnected() ? pendingPress : 0;
            pendingPress = 0;
            return button;
        }

        public void reset()
        {
            pendingPress = 0;
        }
    }
}
