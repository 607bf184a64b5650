// Stand-in for the user32 calls behind Win32API: Mono has no user32, so no window DC is given
// (the callers then skip their border lines) and SetControlEnabled does what EnableWindow does:
// the window takes no input, which goes to its parent, and Control.Enabled, and so the look, stays.
using System;
using System.Reflection;
using System.Windows.Forms;

public static class Win32API
{
    [Flags]
    public enum DCX : uint
    {
        DCX_WINDOW = 0x1,
        DCX_CACHE = 0x2,
        DCX_LOCKWINDOWUPDATE = 0x400,
    }

    public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, uint flags)
    {
        return IntPtr.Zero;
    }

    public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
    {
        return 0;
    }

    public static void SetControlEnabled(Control control, bool enabled)
    {
        typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethod("EnableWindow", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(null, new object[] { control.Handle, enabled });
    }
}
