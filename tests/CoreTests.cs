/*
 * Tests that load the sample configuration through TestSupport and check the parsed values, the
 * shortcut parser and credential decryption. The configuration is held in static
 * GaldedorDesktopCommon state, so each test that reads it installs the sample first.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Galdedor.Core;
using Liensberger;
using Newtonsoft.Json.Linq;
using Xunit;

public class CoreTests
{
    [Fact]
    public void Sample_LoadsWithItsProfilesFormsAndUsbPresets()
    {
        TestSupport.InstallSample();
        DesktopConfiguration configuration = GaldedorDesktopCommon.galdedorConfigurations.configuration;

        Assert.Equal("en-US", configuration.language);
        Assert.Equal(new[] { "Ctrl+Shift+F1", "Ctrl+Shift+F2" }, configuration.panicButtonProfiles.Select(p => p.keyboardShortcut));
        Assert.True(configuration.panicButtonProfiles[1].requireConfirmation);
        Assert.Equal("Medical Emergency", configuration.panicForms.Single().presetAlertName);
        Assert.Equal("Ctrl+Shift+F4", configuration.presetForm.keyboardShortcut);
        Assert.Equal(103, configuration.usbPanicButton.presets[1].presetId);
        Assert.Empty(configuration.dictPanicButtonsActivated);
        // The hash stored at load must equal the one read now, because nothing changed the file in
        // between.
        Assert.Equal(GaldedorDesktopCommon.galdedorConfigurations.hash, GaldedorDesktopCommon.GetDesktopPolicyHash());
    }

    [Fact]
    public void HotKeyFromString_ReadsShortcuts_AndRefusesMalformedOnes()
    {
        // Modifiers combine as flags, and a digit key such as "Alt+1" maps to Keys.D1.
        Assert.Equal(KeyboardHookCommon.ModifierKeys.Control | KeyboardHookCommon.ModifierKeys.Shift, HotKeyFromString.GetModifier("Ctrl+Shift+F1"));
        Assert.Equal(Keys.F1, HotKeyFromString.GetKey("Ctrl+Shift+F1"));
        Assert.Equal(Keys.D1, HotKeyFromString.GetKey("Alt+1"));
        // An unknown modifier, an unknown key name and a numeric key code must all throw
        // ArgumentException instead of falling back to a default.
        Assert.Throws<ArgumentException>(() => HotKeyFromString.GetModifier("Hyper+F1"));
        Assert.Throws<ArgumentException>(() => HotKeyFromString.GetKey("Ctrl+Shift+Nokey"));
        Assert.Throws<ArgumentException>(() => HotKeyFromString.GetKey("Ctrl+112"));
    }

    [Fact]
    public void ApiCredentials_DecryptToTheUserAndHashTheServerHolds()
    {
        TestSupport.InstallSample();
        // The decrypted text holds a user name and a value separated by '|'.
        string[] credentials = AES_EncryptionDecryption.decrypt(GaldedorDesktopCommon.galdedorConfigurations.configuration.apiCredentials).Split('|');
        JObject users = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(TestSupport.Root, "stubs", "server", "data.json")))["users"];

        // The stub server's users map must hold the decrypted value under the decrypted user name.
        Assert.Equal((string)users[credentials[0]], credentials[1]);
        // Input that encrypt never produced must fail with a cryptographic exception instead of
        // returning text.
        Assert.ThrowsAny<CryptographicException>(() => AES_EncryptionDecryption.decrypt(Convert.ToBase64String(new byte[16])));
    }
}
