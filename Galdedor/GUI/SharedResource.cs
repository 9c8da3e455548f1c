#region REFERENCES

using System.Drawing;

#endregion

namespace Galdedor.GUI
{
    /// <summary>
    /// Images, colours and message texts shared by the desktop dialogs and notifications.
    /// </summary>
    public static class SharedResource
    {
        #region images

        // The product's art is not part of this build: both images are blank placeholders.
        public static readonly Image warningIcon = new Bitmap(48, 48);
        public static readonly Image exclamationButton = new Bitmap(16, 16);

        #endregion

        #region colours

        public static readonly Color errorTypeColor = Color.FromArgb(192, 57, 43);
        public static readonly Color successTypeColor = Color.FromArgb(39, 174, 96);

        #endregion

        #region messages

        public const string successfulMessageButton = "The panic alert was sent.";
        public const string unableToActivateMessageButton = "The panic alert could not be sent.";
        public const string usbButtonConnectedMessage = "The USB panic button is connected.";
        public const string usbButtonLostMessage = "The USB panic button is not connected.";
        public const string usbButtonNotSentMessage = "The USB panic button's alert was not sent.";
        public const string usbButtonReadyMessage = "The USB panic button is ready again.";

        #endregion
    }
}
