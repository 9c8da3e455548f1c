using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galdedor.Core;
using Galdedor.DesktopUI;
using Galdedor.Web;
using Newtonsoft.Json.Linq;
using Xunit;

// The forms, timers and the shared desktop configuration allow one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The sample desktop configuration, the alert server stand-in that .ci/run starts, and a
/// message pump for the forms.
/// </summary>
internal static class TestSupport
{
    internal static readonly string Root = FindRoot();

    private static string FindRoot()
    {
        string directory = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(directory, "stubs", "server")))
        {
            directory = Path.GetDirectoryName(directory.TrimEnd(Path.DirectorySeparatorChar));
        }
        return directory;
    }

    /// <summary>
    /// Puts the sample desktop configuration in place, changed by edit, and loads it.
    /// </summary>
    internal static JObject InstallSample(Action<JObject> edit = null)
    {
        JObject sample = JObject.Parse(File.ReadAllText(Path.Combine(Root, "JalraRo", "GaldedorDesktopConfiguration.json")));
        edit?.Invoke(sample);
        string path = GaldedorDesktopCommon.GetDesktopConfigurationPath();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, sample.ToString());
        GaldedorDesktopCommon.LoadJson();
        return sample;
    }

    /// <summary>
    /// Panic button settings that point at the alert server stand-in.
    /// </summary>
    internal static PanicButton StandInPanicButton()
    {
        PanicButton panicButton = new PanicButton();
        panicButton.GaldedorServerHostname = "localhost:8443";
        panicButton.HttpsProtocols = "Tls12";
        panicButton.PanicButtonTimeoutMillis = 10000;
        panicButton.PanicButtonShowStatus = true;
        panicButton.IPv4Enabled = true;
        panicButton.ClientName = "JalraRo tests";
        panicButton.PanicButtonCustomParameters = GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonCustomParameters;
        panicButton.Muid1 = GaldedorDesktopCommon.galdedorConfigurations.configuration.deviceRegistrationKey1;
        panicButton.mMessageMonitor = new MessageMonitorCXF { Username = Environment.UserName, UserDomain = Environment.UserDomainName };
        return panicButton;
    }

    /// <summary>
    /// What the alert server stand-in accepted, oldest first.
    /// </summary>
    internal static List<JObject> Received()
    {
        string path = Path.Combine(Root, "stubs", "server", "received.jsonl");
        return File.Exists(path) ? File.ReadAllLines(path).Select(JObject.Parse).ToList() : new List<JObject>();
    }

    /// <summary>
    /// Runs the message loop until the condition holds or the time is up.
    /// </summary>
    internal static bool Pump(Func<bool> until, int timeoutMillis = 10000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!until())
        {
            if (watch.ElapsedMilliseconds > timeoutMillis)
                return false;
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return true;
    }

    /// <summary>
    /// Runs act on each form of type T that shows, also inside a modal dialog, until disposed.
    /// </summary>
    internal static IDisposable WhenShown<T>(Action<T> act) where T : Form
    {
        HashSet<T> handled = new HashSet<T>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            foreach (T form in Application.OpenForms.OfType<T>().Where(f => f.Visible && handled.Add(f)).ToList())
                act(form);
        };
        timer.Start();
        return timer;
    }

    internal static void Click(Form form, string buttonName)
    {
        ((Button)form.Controls.Find(buttonName, true).Single()).PerformClick();
    }
}
