/*
 * xUnit tests of sending panic alerts. Each test installs a sample configuration, builds a
 * PanicButtonManager and checks what TestSupport.Received() recorded. It counts the entries before
 * acting, so earlier traffic is not counted. The tests cover parameter expansion, the cooldown on
 * a repeated activation, preset fetching, the error codes of refused requests, confirmation
 * dialogs, address families and control-character stripping.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CalmeTix;
using Galdedor.DesktopUI;
using Galdedor.GUI;
using Galdedor.Web;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

public class AlertTests
{
    [Fact]
    public void ProfileAlert_IsSentWithExpandedParameters_ThenCoolsDown_AndPresetsAreFetched()
    {
        TestSupport.InstallSample();
        // Read back below through the %registry[...] token in the custom parameters.
        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GaldedorTests", "Site", "North");
        PanicButton panicButton = TestSupport.StandInPanicButton();
        // The expected value below shows the expansion. @HOSTNAME and @USER become the machine and
        // user names, and %HOME% becomes the environment variable. An existing registry value
        // gives its data ("North"), a missing one gives "ERROR", and the trailing tab is removed.
        panicButton.PanicButtonCustomParameters = "host=@HOSTNAME;user=@USER;home=%HOME%;site=%registry[HKEY_CURRENT_USER\\Software\\GaldedorTests\\Site];gone=%registry[HKEY_CURRENT_USER\\Software\\GaldedorTests\\Gone]\t";
        PanicButtonManager manager = new PanicButtonManager(panicButton, true);
        int before = TestSupport.Received().Count;

        manager.activatePanicButton("Desktop - Profile WinLog+L", "Silent Alarm", "Silent alarm", 0, "Panic Button Profile -  1");

        JObject alert = TestSupport.Received().Skip(before).Single();
        Assert.Equal("Silent Alarm", (string)alert["alertName"]);
        Assert.Equal("101", (string)alert["presetAlertId"]);
        // The alert carries -1 here although the fourth argument is 0.
        Assert.Equal(-1, (int)alert["panicIndex"]);
        Assert.Equal("Silent alarm", (string)alert["menuItem"]);
        Assert.Equal("host=" + Environment.MachineName + ";user=" + Environment.UserName + ";home=" + Environment.GetEnvironmentVariable("HOME") + ";site=North;gone=ERROR", (string)alert["customParameters"]);
        Assert.Equal("desk-" + Environment.MachineName, (string)alert["muid1"]);
        // (false, true) yields IPv4 addresses only, as the address test checks.
        Assert.Equal(MessageMonitorCXF.GetIpAddressesString(false, true), (string)alert["ipAddresses"]);
        Assert.Equal("Reception", (string)alert["contactForm"]["location"]);
        Assert.Equal("jalraro", (string)alert["user"]);
        Assert.Equal(string.Empty, manager.GetLastPanicButtonError());
        Assert.Contains(Application.OpenForms.OfType<GaldedorTaskbarNotifier>(), n => n.Visible && n.Controls[0].Text == SharedResource.successfulMessageButton);

        // A second activation with the same item id right away sends nothing, so the count grows
        // by only one.
        manager.activatePanicButton("Desktop - Profile WinLog+L", "Silent Alarm", "Silent alarm", 0, "Panic Button Profile -  1");
        Assert.Equal(before + 1, TestSupport.Received().Count);

        manager.UpdatePresetList();
        JObject presets = TestSupport.Received().Last();
        Assert.Equal("presets", (string)presets["kind"]);
        Assert.Equal(3, presets["presetAlerts"].Count());
    }

    [Fact]
    public void RefusedRequests_LeaveTheirErrorCodes()
    {
        // The sample's apiCredentials are cleared, and the PanicButton carries the username and
        // hash set below.
        TestSupport.InstallSample(sample => sample["configuration"]["apiCredentials"] = null);
        PanicButton panicButton = TestSupport.StandInPanicButton();
        panicButton.PanicButtonApiUsername = "jalraro";
        panicButton.PanicButtonApiHash = "wrong";
        PanicButtonManager manager = new PanicButtonManager(panicButton, true);
        int before = TestSupport.Received().Count;

        manager.activatePanicButton("test", "Silent Alarm", "Silent alarm", 0, "401");
        // The error codes tell the failures apart: PANIC1 for a wrong hash, PANIC2 when the Fire
        // Drill request with the new hash is refused, and PANIC0 when the host cannot be reached.
        Assert.StartsWith("PANIC1 ", manager.GetLastPanicButtonError());
        Assert.Contains(Application.OpenForms.OfType<GaldedorTaskbarNotifier>(), n => n.Visible && n.Controls[0].Text.Contains("PANIC1"));

        panicButton.PanicButtonApiHash = "9f2c6a1e8b7d4035a6e1f0c3b2d49e87";
        panicButton.PanicButtonPresetAlert = "Fire Drill";
        manager.activatePanicButton("test", "Fire Drill", "none", 0, "403");
        Assert.StartsWith("PANIC2 ", manager.GetLastPanicButtonError());

        // Port 1 on the local machine is expected to have no listener, so the request fails before
        // reaching the server.
        panicButton.GaldedorServerHostname = "localhost:1";
        manager.activatePanicButton("test", "Silent Alarm", "Silent alarm", 0, "unreachable");
        Assert.StartsWith("PANIC0 ", manager.GetLastPanicButtonError());
        // None of the three failed requests was recorded.
        Assert.Equal(before, TestSupport.Received().Count);
    }

    [Fact]
    public void ConfirmationDialogs_CancelSendsNothing_OkSends()
    {
        TestSupport.InstallSample();
        PanicButtonManager manager = new PanicButtonManager(TestSupport.StandInPanicButton(), true);
        int before = TestSupport.Received().Count;

        // WhenShown runs the action when a box of that type appears during the call inside the
        // using. Cancel must send nothing.
        using (TestSupport.WhenShown<FormCustomMessageBoxSafeConfirm>(box => box.CancelButton.PerformClick()))
            manager.activatePanicButton("test", "Lockdown", "Lockdown", 0, "Panic Button Profile -  2");
        Assert.Equal(before, TestSupport.Received().Count);

        using (TestSupport.WhenShown<FormCustomMessageBoxSafeConfirm>(box => box.AcceptButton.PerformClick()))
            manager.activatePanicButton("test", "Lockdown", "Lockdown", 0, "Panic Button Profile -  2");
        Assert.Equal("Lockdown", (string)TestSupport.Received().Skip(before).Single()["alertName"]);

        // Without a safe-confirm text the generic box asks.
        TestSupport.InstallSample(sample => sample["configuration"]["panicButtonProfiles"][1]["safeConfirmText"] = "");
        Type shown = null;
        using (TestSupport.WhenShown<FormCustomMessageBox>(box => { shown = box.GetType(); box.AcceptButton.PerformClick(); }))
            manager.activatePanicButton("test", "Lockdown", "Lockdown", 0, "Panic Button Profile -  2");
        Assert.Equal(typeof(FormCustomMessageBox), shown);
        // Two Lockdown alerts in all: OK in the safe-confirm box and OK in the generic box. The
        // cancelled activation sent nothing.
        Assert.Equal(before + 2, TestSupport.Received().Count);
    }

    [Fact]
    public void AddressLists_HoldOnlyTheFamiliesAskedFor()
    {
        // The first flag selects IPv6 and the second IPv4. (false, true) gives only IPv4
        // addresses, (true, false) only IPv6, and an empty list also passes.
        foreach (string addresses in new[] { MessageMonitorCXF.GetIpAddressesString(false, true), MessageMonitorCXF.GetIpAddressesStringUsingDns(false, true) })
            Assert.All(addresses.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), a => Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(a).AddressFamily));
        foreach (string addresses in new[] { MessageMonitorCXF.GetIpAddressesString(true, false), MessageMonitorCXF.GetIpAddressesStringUsingDns(true, false) })
            Assert.All(addresses.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), a => Assert.Equal(AddressFamily.InterNetworkV6, IPAddress.Parse(a).AddressFamily));
        Assert.Equal(string.Empty, MessageMonitorCXF.GetIpAddressesStringUsingDns(false, false));
    }

    [Fact]
    public void StripNonPrintableChars_DropsControlCharactersOnly()
    {
        Assert.Equal("ab cé", PanicButtonManager.stripNonPrintableChars("a\tb\r\n c\u0001é"));
    }
}
