using System.Linq;
using Galdedor.DesktopUI;
using Galdedor.GUI;
using Newtonsoft.Json.Linq;
using Xunit;

public class FormsTests
{
    [Fact]
    public void PanicForm_NamesItsForm_AndSendActivatesItsPresetAlert()
    {
        TestSupport.InstallSample();
        // Received() may already hold alerts from earlier tests, so counting first lets the check
        // see only what this click sent.
        int before = TestSupport.Received().Count;
        GaldedorDesktopPanicForm form = new GaldedorDesktopPanicForm(1, TestSupport.StandInPanicButton(), true, delayPostions: false, fromPanicButton: "Panic form test");
        // The title comes from form 1 ("Medical emergency"), while the alert carries its preset
        // alert name, which differs in case.
        Assert.Equal("Medical emergency", form.Text);

        form.Show();
        TestSupport.Click(form, "sendButton");

        Assert.Equal("Medical Emergency", (string)TestSupport.Received().Skip(before).Single()["alertName"]);
        // Sending must also close and dispose the form.
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void PresetForm_ListsProfilePresets_AndSendActivatesTheChosenOne()
    {
        TestSupport.InstallSample();
        int before = TestSupport.Received().Count;
        GaldedorDesktopPresetForm form = new GaldedorDesktopPresetForm(TestSupport.StandInPanicButton(), true, "Preset form test");
        Assert.Same(DesktopFormConstants.DesktopAlertPresetsName, form.Tag);
        Assert.True(form.PresetSendPermission());

        form.Show();
        TestSupport.Click(form, "sendButton");

        JObject alert = TestSupport.Received().Skip(before).Single();
        Assert.Equal("Silent Alarm", (string)alert["alertName"]);
        // With no choice made, the preset sent is "Silent Alarm" with id 101.
        Assert.Equal("101", (string)alert["presetAlertId"]);

        // Without any profiles, the preset form must refuse send permission.
        TestSupport.InstallSample(sample => sample["configuration"]["panicButtonProfiles"] = null);
        Assert.False(new GaldedorDesktopPresetForm(TestSupport.StandInPanicButton(), true, "Preset form test").PresetSendPermission());
    }

    [Fact]
    public void TaskbarNotifier_ShowsWithoutBlocking_AndClosesItself()
    {
        GaldedorTaskbarNotifier notifier = new GaldedorTaskbarNotifier(1);
        notifier.Show("The panic alert could not be sent.");

        Assert.True(notifier.Visible);
        // Pumping messages for up to 8 seconds gives the notifier time to close and dispose
        // itself.
        Assert.True(TestSupport.Pump(() => notifier.IsDisposed, 8000));
    }
}
