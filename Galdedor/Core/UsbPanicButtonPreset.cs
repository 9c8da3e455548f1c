namespace Galdedor.Core
{
    /// <summary>
    /// The preset alert of one button of the USB V2 panic button.
    /// </summary>
    public class UsbPanicButtonPreset
    {
        public string name;
        public int presetId;
    }
}
