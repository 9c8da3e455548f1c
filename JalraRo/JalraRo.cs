using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Galdedor.DesktopUI;
using Microsoft.Win32;
using log4net;

public sealed class PanicButtonForm : System.Windows.Forms.Form
{
    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private CalmeTix.PanicButtonManager pbm;
    private Galdedor.DesktopUI.PanicButton panicButton;
    private System.Windows.Forms.Timer hashTimer;
    private bool isAnyHotKey = false;
    private string _hash = string.Empty;
    private System.ComponentModel.IContainer components = null;
    List<Liensberger.KeyboardHookCommon> hookedKeys = new List<Liensberger.KeyboardHookCommon>();

    public PanicButtonForm()
    {
        try
        {
            Galdedor.Core.GaldedorDesktopCommon.LoadJson();
            string sLang = Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.language;
            _hash = Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.hash;
            CultureInfo ci = new CultureInfo(sLang);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
        catch (Exception ex)
        {
            log.Error("[JalraRo][MainForm] " + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
        }
        InitializeComponent();
        this.Hide();
        this.Visible = false;
    }

    private void hashTimer_Tick(object sender, System.EventArgs e)
    {
        try
        {
            log.Info("Checking the hashTimer_Tick");
            string hash = Galdedor.Core.GaldedorDesktopCommon.GetDesktopPolicyHash();
            log.Info("Desktop hash : " + hash);

            if (!string.IsNullOrEmpty(hash))
            {
                if (hash != _hash)
                {
                    log.Info("Restarting the desktop poup app since the desktop profile has been changed");
                    hashTimer.Enabled = false;
                    Application.Restart();
                }
            }
            log.Info("See you in one minute");
        }
        catch (Exception ex)
        {
            log.Error("[JalraRo][hashTimer_Tick]" + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
        }
    }

    private void MainForm_Load(object sender, System.EventArgs e)
    {
        try
        {
            int counter;

            try
            {
                panicButton = PanicButtonFactory.CreatePanicButton();
                pbm = new CalmeTix.PanicButtonManager(panicButton, true);
            }
            catch (Exception ex)
            {
                log.Error("[JalraRo][MainForm] " + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }


            counter = 0;

            // A profile's shortcut sends through the panic button manager, so with none it is not registered.
            if (pbm != null && Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonProfiles != null)
            {
                IEnumerable<Galdedor.Core.PanicButtonProfile> activePanicButtonProfilesList = Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonProfiles.GroupBy(c => c.name).Select(g => g.First());


                foreach (Galdedor.Core.PanicButtonProfile item in activePanicButtonProfilesList)
                {
                    if (!string.IsNullOrEmpty(item.keyboardShortcut))
                    {
                        counter = counter + 1;
                        RegisterPanicButtonProfileHotKey(item.presetAlertName, item.keyboardShortcut, counter, item.name, item.label, "PanicButtonProfile", item.id);
                    }
                }
            }

            if (Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.panicForms != null)
            {
                IEnumerable<Galdedor.Core.PanicForm> activePanicFormsList = Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.panicForms.GroupBy(c => c.name).Select(g => g.First());
                foreach (Galdedor.Core.PanicForm item in activePanicFormsList)
                {
                    if (!string.IsNullOrEmpty(item.keyboardShortcut))
                    {
                        counter = counter + 1;
                        RegisterPanicButtonProfileHotKey(item.presetAlertName, item.keyboardShortcut, counter, item.name, string.Empty, "Panic Form", item.id);
                    }
                }
            }

            if (Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.presetForm != null)
            {
                if (!string.IsNullOrEmpty(Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.presetForm.keyboardShortcut))
                {
                    counter = counter + 1;
                    RegisterPanicButtonProfileHotKey(string.Empty, Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.presetForm.keyboardShortcut, counter, Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.presetForm.name, string.Empty, "PresetForm", Galdedor.Core.GaldedorDesktopCommon.galdedorConfigurations.configuration.presetForm.id);
                }
            }

            if (hookedKeys.Count <= 0)
            {
                log.Info("_ _ _ _ _ _ _ _ _ _ _ _ _ _ No Hot keys register for this machine.");
                System.Windows.Forms.Application.Exit();
            }
        }
        catch (Exception ex)
        {
            log.Error("[JalraRo][MainForm] " + DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            System.Windows.Forms.Application.Exit();
        }
    }

    private void RegisterPanicButtonProfileHotKey(string triggerName, string keyboardShortcut, int profileHookIdCounter, string profileSectionName, string profileLabel, string profileSectionType, int profileSectionId)
    {
        Liensberger.KeyboardHookCommon hook = new Liensberger.KeyboardHookCommon();
        // register the event that is fired after the key press.
        hook.KeyPressed += new EventHandler<Liensberger.KeyboardHookCommon.KeyPressedEventArgs>((sender, hkeyEvent) => hook_KeyPressed(sender, hkeyEvent, triggerName, keyboardShortcut, profileLabel, profileSectionType, profileSectionId));

        try
        {
            profileHookIdCounter = profileHookIdCounter + 300;
            if (!string.IsNullOrEmpty(keyboardShortcut))
            {
                log.Info("[MainForm][RegisterPanicButtonProfileHotKey] - KeyboardShortcut = " + keyboardShortcut + ", ProfileName = " + profileSectionName);
                isAnyHotKey = true;
                hook.RegisterHotKey(Galdedor.Core.HotKeyFromString.GetModifier(keyboardShortcut), Galdedor.Core.HotKeyFromString.GetKey(keyboardShortcut), profileHookIdCounter);
                log.Info("[MainForm][RegisterPanicButtonProfileHotKey] - KeyboardShortcut is Register.");
            }
            hookedKeys.Add(hook);
        }
        catch (Exception ex)
        {
            log.Error("[MainForm][RegisterPanicButtonProfileHotKey] - KeyboardShortcut = " + keyboardShortcut + " - " + ex.Message + System.Environment.NewLine + ex.StackTrace);
        }

    }

    private void setKeyTimer(object sender, ElapsedEventArgs e, HotKeySchedule state)
    {
        if (!string.IsNullOrEmpty(state.HotKey))
        {
            Liensberger.KeyboardHookCommon hook = new Liensberger.KeyboardHookCommon();

            log.Info("[MainForm][setKeyTimer] - isKeyTimerStopped = " + state.RetryTimer.Interval.ToString() + ", KeyboardShortcut = " + state.HotKey + ", hookIdCounter = " + state.HotKeyId.ToString() + ".");
            try
            {
                if (!string.IsNullOrEmpty(state.HotKey))
                {
                    log.Info("[MainForm][setKeyTimer] - KeyboardShortcut = " + state.HotKey + ", hookIdCounter = " + state.HotKeyId.ToString() + ", isKeyTimerStopped = " + state.RetryTimer.Interval.ToString() + " ms");
                    isAnyHotKey = true;
                    hook.RegisterHotKey(Galdedor.Core.HotKeyFromString.GetModifier(state.HotKey), Galdedor.Core.HotKeyFromString.GetKey(state.HotKey), state.HotKeyId);
                    state.RetryTimer.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                log.Info("[MainForm][setKeyTimer] - KeyboardShortcut = " + state.HotKey + ", hookIdCounter = " + state.HotKeyId.ToString() + ", isKeyTimerStopped = " + state.RetryTimer.Interval.ToString() + " ms");
                log.Error("[MainForm][setKeyTimer] " + ex.Message + ex.StackTrace);
                state.RetryTimer.Interval = state.RetryTimer.Interval + 5000;
                if (state.RetryTimer.Interval > 300000)
                {
                    state.RetryTimer.Interval = 300000; // 5 min
                }
                state.RetryTimer.Enabled = true;
                log.Info("[MainForm][setKeyTimer] - KeyboardShortcut = " + state.HotKey + ", hookIdCounter = " + state.HotKeyId.ToString() + ", isKeyTimerStopped = " + state.RetryTimer.Interval.ToString() + " ms");
            }
        }
    }

    private void hook_KeyPressed(object sender, Liensberger.KeyboardHookCommon.KeyPressedEventArgs e, string triggerName, string keyboardShortcut, string profileLabel, string profileSectionType, int profileSectionId)
    {
        if (Galdedor.Core.HotKeyFromString.GetModifier(keyboardShortcut) == e.Modifier && Galdedor.Core.HotKeyFromString.GetKey(keyboardShortcut) == e.Key)
        {
            if (profileSectionType == "PanicButtonProfile")
            {
                log.Info("[MainForm][hook_KeyPressed] - Trigger Panic Button Profile");
                pbm.activatePanicButton("Desktop - Profile WinLog+L", triggerName, profileLabel, 0, "Panic Button Profile -  " + profileSectionId.ToString());
            }
            else
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Galdedor\\GaldedorDesktop\\WindowLocations", false);
                string triggeredId = string.Empty;
                if (key != null && key.GetValue("MachineId") != null)
                {
                    triggeredId = key.GetValue("MachineId").ToString();
                }
                key?.Close();

                log.Info("[MainForm][hook_KeyPressed] - triggerdId : " + triggeredId);
                if (!string.IsNullOrEmpty(triggeredId))
                {
                    RecordTrigger(triggeredId);
                }

                if (profileSectionType == "Panic Form")
                {
                    log.Info("[MainForm][hook_KeyPressed] - Trigger Panic Form");
                    Galdedor.DesktopUI.GaldedorDesktopPanicForm panicForm = new Galdedor.DesktopUI.GaldedorDesktopPanicForm(profileSectionId, panicButton, true, delayPostions: false, fromPanicButton: "Panic Button Profile -  " + profileSectionId.ToString());
                    panicForm.ShowDialog();
                }
                else if (profileSectionType == "PresetForm")
                {
                    log.Info("[MainForm][hook_KeyPressed] - Trigger Preset Form");

                    int countOpenForms = Application.OpenForms.Cast<Form>().ToArray().Where(u => u.Tag == DesktopFormConstants.DesktopAlertPresetsName).Count();
                    if (countOpenForms <= 0)
                    {
                        GaldedorDesktopPresetForm presetForm = new Galdedor.DesktopUI.GaldedorDesktopPresetForm(panicButton, true, "Presets -  " + profileSectionId.ToString());
                        if (presetForm.PresetSendPermission())
                        {
                            presetForm.ShowDialog();
                        }
                    }

                }
            }

        }

    }




    private static void RecordTrigger(string triggeredId)
    {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Galdedor\GaldedorDesktop", true);

        try
        {
            key.SetValue("MachineId", triggeredId);
        }
        catch { }

        try
        {
            key.SetValue("TriggerDate", DateTime.Now);
        }
        catch { }
        CloseRegistryKey(key);
    }

    private static void CloseRegistryKey(RegistryKey key)
    {
        try
        {
            key.Handle.Close();
        }
        catch { }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.hashTimer = new System.Windows.Forms.Timer(this.components);
        this.SuspendLayout();
        // 
        // hashTimer
        // 
        this.hashTimer.Enabled = true;
        this.hashTimer.Interval = 60000;
        this.hashTimer.Tick += new System.EventHandler(this.hashTimer_Tick);
        // 
        // MainForm
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.ClientSize = new System.Drawing.Size(0, 0);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "MainForm";
        this.Text = "JalraRo";
        this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        this.Load += new System.EventHandler(this.MainForm_Load);
        this.ResumeLayout(false);

    }
}

public sealed class HotKeySchedule
{
    public System.Timers.Timer RetryTimer = new System.Timers.Timer();
    public string Name;
    public string HotKey;
    public int HotKeyId;
    public int Attempts;
    public string Label;
}


static class StartupLogger
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static string baseDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Galdedor\\";

    [STAThread]
    private static void Main()
    {
        log4net.Config.XmlConfigurator.Configure();
        log.Info("######################################################################");
        log.Info("[Main] desktop popup app started, base directory " + baseDirectory);
        log.Info("######################################################################");
        PanicButtonForm mainForm = new PanicButtonForm();
        mainForm.FormClosing += MainForm_FormClosing;
        Application.Run(mainForm);
    }

    private static void MainForm_FormClosing(object sender, EventArgs e)
    {
        log.Info("######################################################################");
        log.Info("[MainForm_FormClosing] desktop popup app closed");
        log.Info("######################################################################");
    }
}


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedStrings
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galdedor.DesktopSessionLocked.Resources", typeof(LocalizedStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }
}
