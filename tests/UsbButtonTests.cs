using System.Linq;
using CalmeTix;
using Galdedor.DesktopUI;
using Newtonsoft.Json.Linq;
using USBTestCS;
using Xunit;

public class UsbButtonTests
{
    [Fact]
    public void UsbButton_ConnectsWhenAttached_AndAPressSendsItsPreset()
    {
        TestSupport.InstallSample();
        PanicButton panicButton = TestSupport.StandInPanicButton();
        panicButton.PanicButtonUSBV2Enabled = true;
        PanicButtonManager manager = new PanicButtonManager(panicButton);

        // Before Attach the manager must report no connection, a status other than "OK;" and empty
        // info.
        Assert.False(manager.IsPanicButtonConnected());
        Assert.NotEqual("OK;", manager.GetUsbButtonStatus());
        Assert.Equal(string.Empty, manager.GetUsbButtonInfo());

        GaldedorUSBButton.Attach("USB V2 panic button, serial 0042");
        // The manager may notice the connection only later, so the test pumps until it reports it.
        Assert.True(TestSupport.Pump(manager.IsPanicButtonConnected));
        Assert.Equal("OK;", manager.GetUsbButtonStatus());
        Assert.Equal("USB V2 panic button, serial 0042", manager.GetUsbButtonInfo());

        int before = TestSupport.Received().Count;
        // Button 2 sends preset 103, "Medical Emergency", from the sample's USB presets, with
        // panicIndex 2.
        GaldedorUSBButton.Press(2);
        Assert.True(TestSupport.Pump(() => TestSupport.Received().Count > before));
        JObject alert = TestSupport.Received().Last();
        Assert.Equal("Medical Emergency", (string)alert["alertName"]);
        Assert.Equal("103", (string)alert["presetAlertId"]);
        Assert.Equal(2, (int)alert["panicIndex"]);

        GaldedorUSBButton.Press(2);
        // A second press of the same button must send nothing more within 1.5 seconds.
        Assert.False(TestSupport.Pump(() => TestSupport.Received().Count > before + 1, 1500));
    }
}
