/*
 * Tests the JalraRo program, both as a separate mono process and in-process through
 * PanicButtonForm, against a sample configuration edited for each test. Shortcuts are sent as real
 * key presses with xdotool, so each test gives its shortcuts keys that no other test registers.
 * The form's private fields hookedKeys, pbm, hashTimer and _hash are read through reflection.
 * Dialogs are handled in TestSupport.WhenShown callbacks, and TestSupport.Pump drives the message
 * loop until a condition holds or a timeout passes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalmeTix;
using Galdedor.Core;
using Galdedor.DesktopUI;
using Newtonsoft.Json.Linq;
using Xunit;

public class JalraRoTests
{
    private static object Field(object target, string name)
    {
        // The lookup is always on PanicButtonForm, so target must be that form; a wrong name makes
        // GetField return null and the call throw.
        return typeof(PanicButtonForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    private static void PressKeys(string keys)
    {
        // Waiting for xdotool to exit means the keys have been sent before the caller starts
        // pumping.
        Process.Start("xdotool", "key " + keys).WaitForExit();
    }

    [Fact]
    public void Start_WithNoShortcut_LogsItAndExits()
    {
        // Blanking every shortcut leaves the program nothing to register.
        TestSupport.InstallSample(sample =>
        {
            foreach (JToken item in sample["configuration"]["panicButtonProfiles"].Concat(sample["configuration"]["panicForms"]))
                item["keyboardShortcut"] = "";
            sample["configuration"]["presetForm"]["keyboardShortcut"] = "";
        });
        // Runs the built program under mono as a child process and captures both output streams.
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalraRo.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };

        using (Process jalraRo = Process.Start(start))
        {
            // ReadToEnd returns only once the process closes its streams, so the whole log is
            // collected before the exit check.
            string log = jalraRo.StandardOutput.ReadToEnd() + jalraRo.StandardError.ReadToEnd();
            Assert.True(jalraRo.WaitForExit(30000));
            Assert.Contains("No Hot keys register for this machine.", log);
            Assert.Contains("desktop popup app closed", log);
        }
    }

    [Fact]
    public void Start_RegistersEachShortcutOnce_AndEachShortcutDoesItsJob()
    {
        TestSupport.InstallSample(sample => ((JArray)sample["configuration"]["panicButtonProfiles"]).Add(JObject.FromObject(new { id = 3, name = "Silent alarm", label = "Second", presetAlertName = "Lockdown", keyboardShortcut = "Ctrl+Shift+F5" })));
        // The culture is set to invariant first, so the constructor must be what switches it to
        // the configured "en-US".
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        PanicButtonForm form = new PanicButtonForm();
        Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
        Assert.False(form.Visible);
        // The factory cannot read its settings file, so the manager the program would make is set here.
        typeof(PanicButtonForm).GetField("pbm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new PanicButtonManager(TestSupport.StandInPanicButton(), true));
        try
        {
            form.Show();
            // The form must hook exactly four shortcuts with this configuration.
            Assert.Equal(4, ((IList)Field(form, "hookedKeys")).Count);

            int before = TestSupport.Received().Count;
            PressKeys("ctrl+shift+F1");
            // Pumps until a new alert arrives; the Ctrl+Shift+F1 profile sends "Silent Alarm".
            Assert.True(TestSupport.Pump(() => TestSupport.Received().Count > before));
            Assert.Equal("Silent Alarm", (string)TestSupport.Received().Last()["alertName"]);

            string panicForm = null;
            // The callback records the title and closes the dialog so the pump can return.
            using (TestSupport.WhenShown<GaldedorDesktopPanicForm>(dialog => { panicForm = dialog.Text; dialog.Close(); }))
            {
                PressKeys("ctrl+shift+F3");
                Assert.True(TestSupport.Pump(() => panicForm != null));
            }
            Assert.Equal("Medical emergency", panicForm);

            // A second press while the preset form is open, or queued until it closes, opens no other.
            int shown = 0, mostOpen = 0;
            // When the first preset form appears it presses Ctrl+Shift+F4 again and pumps for a
            // second while open, so shown counts every preset form opened and mostOpen the most
            // that were open at once.
            using (TestSupport.WhenShown<GaldedorDesktopPresetForm>(dialog =>
            {
                if (++shown == 1)
                {
                    PressKeys("ctrl+shift+F4");
                    TestSupport.Pump(() => false, 1000);
                }
                mostOpen = Math.Max(mostOpen, Application.OpenForms.OfType<GaldedorDesktopPresetForm>().Count());
                dialog.Close();
            }))
            {
                PressKeys("ctrl+shift+F4");
                Assert.True(TestSupport.Pump(() => shown > 0));
                // Extra pumping gives a queued second press time to open another form after the
                // first closes.
                TestSupport.Pump(() => false, 1000);
            }
            Assert.Equal(1, shown);
            Assert.Equal(1, mostOpen);
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void Start_WithoutAPanicButtonManager_RegistersNoProfileShortcut()
    {
        // Shortcuts that no other test grabs. The factory fails here, so the program has no manager.
        TestSupport.InstallSample(sample =>
        {
            sample["configuration"]["panicButtonProfiles"][0]["keyboardShortcut"] = "Ctrl+Shift+F7";
            sample["configuration"]["panicButtonProfiles"][1]["keyboardShortcut"] = "";
            sample["configuration"]["panicForms"][0]["keyboardShortcut"] = "Ctrl+Shift+F8";
            sample["configuration"]["presetForm"]["keyboardShortcut"] = "";
        });
        using (PanicButtonForm form = new PanicButtonForm())
        {
            form.Show();
            // With no manager the profile shortcut Ctrl+Shift+F7 is not hooked, leaving only the
            // panic form's Ctrl+Shift+F8.
            Assert.Null(Field(form, "pbm"));
            Assert.Single((IList)Field(form, "hookedKeys"));
        }
    }

    [Fact]
    public void ShortcutPressedWhileItsDialogIsOpen_EscapeClosesBothDialogs_AndExitEndsTheMessageLoop()
    {
        // Only the panic form has a shortcut, one that no other test grabs.
        TestSupport.InstallSample(sample =>
        {
            foreach (JToken item in sample["configuration"]["panicButtonProfiles"])
                item["keyboardShortcut"] = "";
            sample["configuration"]["panicForms"][0]["keyboardShortcut"] = "Ctrl+Shift+F6";
            sample["configuration"]["presetForm"]["keyboardShortcut"] = "";
        });
        // Moves the pointer to the form's centre and sends the keys in the same xdotool call.
        Action<Form, string> pressOn = (form, keys) =>
        {
            Point center = form.PointToScreen(new Point(form.Width / 2, form.Height / 2));
            Process.Start("xdotool", "mousemove " + center.X + " " + center.Y + " key " + keys).WaitForExit();
        };
        int escapes = 0, leftOpen = 0;
        bool stuck = false;
        SynchronizationContext ui = new WindowsFormsSynchronizationContext();
        ApplicationContext program = new ApplicationContext(new PanicButtonForm());
        // Started once the second panic form is shown; each second it handles the open panic forms
        // in turn.
        System.Windows.Forms.Timer escapeThenExit = new System.Windows.Forms.Timer { Interval = 1000 };
        escapeThenExit.Tick += (sender, e) =>
        {
            Form[] open = Application.OpenForms.OfType<GaldedorDesktopPanicForm>().ToArray();
            // The first two ticks with forms open send Escape to the topmost one; a third tick
            // with forms still open falls to the last branch.
            if (open.Length > 0 && escapes++ < 2)
            {
                pressOn(open.Last(), "Escape");
            }
            else if (open.Length == 0)
            {
                escapeThenExit.Stop();
                // What the hash timer's Application.Restart does.
                Application.Exit();
            }
            else
            {
                // Under mono, a dialog still open would keep Application.Exit from ending the message loop.
                leftOpen = open.Length;
                foreach (Form dialog in open)
                    dialog.Close();
            }
        };
        // Mono drops a quit message for a main form whose window is gone, so the watchdog lets go of it first.
        using (new System.Threading.Timer(state => ui.Post(s => { stuck = true; program.MainForm = null; Application.Exit(); }, null), null, 30000, 5000))
        using (escapeThenExit)
        using (TestSupport.WhenShown<PanicButtonForm>(main => PressKeys("ctrl+shift+F6")))
        using (TestSupport.WhenShown<GaldedorDesktopPanicForm>(dialog =>
        {
            // A second press while the first panic form is open opens another over it.
            if (Application.OpenForms.OfType<GaldedorDesktopPanicForm>().Count() == 1)
                pressOn(dialog, "ctrl+shift+F6");
            else
                escapeThenExit.Start();
        }))
        {
            // Blocks until Application.Exit: main form shown, Ctrl+Shift+F6 opens a panic form, a
            // second press opens another, then the timer escapes and exits.
            Application.Run(program);
        }
        // Both Escape presses must have closed both dialogs, and the loop must have ended without
        // the watchdog.
        Assert.Equal(0, leftOpen);
        Assert.False(stuck);
    }

    [Fact]
    public void HashTimer_RunsEveryMinute_AndSeesAnEditedHash()
    {
        TestSupport.InstallSample();
        using (PanicButtonForm form = new PanicButtonForm())
        {
            System.Windows.Forms.Timer hashTimer = (System.Windows.Forms.Timer)Field(form, "hashTimer");
            Assert.True(hashTimer.Enabled);
            Assert.Equal(60000, hashTimer.Interval);

            string path = GaldedorDesktopCommon.GetDesktopConfigurationPath();
            // Editing the file changes the hash read live, while the form keeps the one it loaded
            // until its one-minute timer runs.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"sample-1\"", "\"sample-2\""));
            Assert.Equal("sample-2", GaldedorDesktopCommon.GetDesktopPolicyHash());
            Assert.NotEqual(GaldedorDesktopCommon.GetDesktopPolicyHash(), Field(form, "_hash"));
        }
    }
}
