using System.Collections.Generic;

namespace Galdedor.Core
{
    /// <summary>
    /// The USB V2 panic button: button n sends presets[n - 1].
    /// </summary>
    public class UsbPanicButton
    {
        public int type;
        public List<UsbPanicButtonPreset> presets;
    }
}
