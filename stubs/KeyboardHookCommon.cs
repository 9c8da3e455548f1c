// Stand-in for Liensberger.KeyboardHookCommon, a helper over the Windows global-hotkey API, which
// this machine lacks. It grabs the shortcut on the X display instead (libX11's XGrabKey on the
// root window) and reads the display's events on the UI thread with a Windows Forms timer. A press
// is posted to the UI thread, as Windows posts its hotkey message, so that it is also handled
// while a dialog that an earlier press opened is still open. A grab would also take the keys
// released while the shortcut is held, so a press freezes the keyboard until it is read and the grab
// is then let go: as on Windows, the focused window still gets the releases of the modifiers.
// Windows also gives the keyboard back to a dialog when a dialog opened over it closes; a bare X
// display has no window manager to do that, so the press does it once it has been handled.
// Only the members that JalraRo calls are here.

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Liensberger
{
    public sealed class KeyboardHookCommon
    {
        /// <summary>
        /// The modifiers of a shortcut, with the values of the Windows MOD_ flags.
        /// </summary>
        [Flags]
        public enum ModifierKeys : uint
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Win = 8
        }

        /// <summary>
        /// The shortcut that was pressed.
        /// </summary>
        public sealed class KeyPressedEventArgs : EventArgs
        {
            internal KeyPressedEventArgs(ModifierKeys modifier, Keys key)
            {
                Modifier = modifier;
                Key = key;
            }

            public ModifierKeys Modifier { get; private set; }

            public Keys Key { get; private set; }
        }

        /// <summary>
        /// Raised on the UI thread when the registered shortcut is pressed.
        /// </summary>
        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        private const int KeyPress = 2;
        private const int GrabModeSync = 0, GrabModeAsync = 1;
        private const uint ShiftMask = 1, LockMask = 2, ControlMask = 4, Mod1Mask = 8, Mod2Mask = 16, Mod4Mask = 64;
        // Caps Lock and Num Lock must not stop a shortcut, so each is grabbed with and without them.
        private static readonly uint[] LockMasks = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

        private delegate int XErrorHandler(IntPtr display, IntPtr errorEvent);
        private static readonly XErrorHandler RecordGrabError = (display, errorEvent) => { grabFailed = true; return 0; };
        private static bool grabFailed;

        private IntPtr display = IntPtr.Zero;
        private int keycode;
        private Keys key;
        private System.Windows.Forms.Timer eventTimer;
        private SynchronizationContext uiContext;

        /// <summary>
        /// Grabs the shortcut on the X display. A key this helper cannot name, no display, or a
        /// shortcut that another program holds throws.
        /// </summary>
        public void RegisterHotKey(ModifierKeys modifier, Keys key, int id)
        {
            ulong keysym = KeysymOf(key);
            display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
            {
                throw new InvalidOperationException("Hotkey " + id + ": the X display cannot be opened.");
            }
            keycode = XKeysymToKeycode(display, keysym);
            IntPtr root = XDefaultRootWindow(display);
            uint mask = ((modifier & ModifierKeys.Shift) != 0 ? ShiftMask : 0) | ((modifier & ModifierKeys.Control) != 0 ? ControlMask : 0)
                | ((modifier & ModifierKeys.Alt) != 0 ? Mod1Mask : 0) | ((modifier & ModifierKeys.Win) != 0 ? Mod4Mask : 0);

            grabFailed = keycode == 0;
            XErrorHandler previousHandler = XSetErrorHandler(RecordGrabError);
            foreach (uint lockMask in LockMasks)
            {
                XGrabKey(display, keycode, mask | lockMask, root, true, GrabModeAsync, GrabModeSync);
            }
            XSync(display, false);
            XSetErrorHandler(previousHandler);
            if (grabFailed)
            {
                XCloseDisplay(display);
                display = IntPtr.Zero;
                throw new InvalidOperationException("Hotkey " + id + ": " + modifier + "+" + key + " cannot be grabbed on the X display.");
            }

            this.key = key;
            uiContext = new WindowsFormsSynchronizationContext();
            eventTimer = new System.Windows.Forms.Timer();
            eventTimer.Interval = 50;
            eventTimer.Tick += ReadEvents;
            eventTimer.Start();
        }

        private void ReadEvents(object sender, EventArgs e)
        {
            // XEvent is 24 longs; XKeyEvent's state and keycode follow 8 long-sized fields and 4 ints.
            IntPtr xevent = Marshal.AllocHGlobal(24 * IntPtr.Size);
            try
            {
                while (XPending(display) > 0)
                {
                    XNextEvent(display, xevent);
                    if (Marshal.ReadInt32(xevent) != KeyPress)
                    {
                        continue;
                    }
                    XUngrabKeyboard(display, IntPtr.Zero);
                    uint keyState = (uint)Marshal.ReadInt32(xevent, 8 * IntPtr.Size + 16);
                    if (Marshal.ReadInt32(xevent, 8 * IntPtr.Size + 20) == keycode && KeyPressed != null)
                    {
                        ModifierKeys modifier = ((keyState & ShiftMask) != 0 ? ModifierKeys.Shift : 0) | ((keyState & ControlMask) != 0 ? ModifierKeys.Control : 0)
                            | ((keyState & Mod1Mask) != 0 ? ModifierKeys.Alt : 0) | ((keyState & Mod4Mask) != 0 ? ModifierKeys.Win : 0);
                        KeyPressedEventArgs pressed = new KeyPressedEventArgs(modifier, key);
                        uiContext.Post(state => RaiseKeyPressed(pressed), null);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(xevent);
            }
        }

        /// <summary>
        /// Raises KeyPressed, then gives the keyboard back to the dialog that was open before, if it
        /// still is.
        /// </summary>
        private void RaiseKeyPressed(KeyPressedEventArgs pressed)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
            KeyPressed(this, pressed);
            if (dialog != null && !dialog.IsDisposed && dialog.Visible && dialog.ActiveControl != null)
            {
                dialog.ActiveControl.Focus();
            }
        }

        private static ulong KeysymOf(Keys key)
        {
            if (key >= Keys.A && key <= Keys.Z)
                return (ulong)('a' + (key - Keys.A));
            if (key >= Keys.D0 && key <= Keys.D9)
                return (ulong)('0' + (key - Keys.D0));
            if (key >= Keys.F1 && key <= Keys.F24)
                return 0xFFBE + (ulong)(key - Keys.F1);
            throw new NotSupportedException("The key " + key + " cannot be grabbed on the X display.");
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr displayName);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11")]
        private static extern int XKeysymToKeycode(IntPtr display, ulong keysym);

        [DllImport("libX11")]
        private static extern int XGrabKey(IntPtr display, int keycode, uint modifiers, IntPtr grabWindow, bool ownerEvents, int pointerMode, int keyboardMode);

        [DllImport("libX11")]
        private static extern int XUngrabKeyboard(IntPtr display, IntPtr time);

        [DllImport("libX11")]
        private static extern int XSync(IntPtr display, bool discard);

        [DllImport("libX11")]
        private static extern XErrorHandler XSetErrorHandler(XErrorHandler handler);

        [DllImport("libX11")]
        private static extern int XPending(IntPtr display);

        [DllImport("libX11")]
        private static extern int XNextEvent(IntPtr display, IntPtr xevent);
    }
}
