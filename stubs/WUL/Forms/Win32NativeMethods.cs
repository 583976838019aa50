// Stand-in for the user32/kernel32 declarations of the maker's WUL library. There is no Win32 on
// Linux/Mono, so each call answers plainly: window queries report "nothing", window changes are no-ops,
// and MoveFileEx is done with managed file calls.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WUL.Forms
{
    [Flags]
    public enum MoveFileFlags : uint
    {
        MOVEFILE_REPLACE_EXISTING = 0x1,
        MOVEFILE_DELAY_UNTIL_REBOOT = 0x4
    }

    public static class Win32NativeMethods
    {
        public const int WM_PAINT = 0x000F;
        public const int WM_ERASEBKGND = 0x0014;
        public const int GWL_HWNDPARENT = -8;
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const int GCL_STYLE = -26;
        public const int WS_EX_TOOLWINDOW = 0x80;
        public const int SWP_NOSIZE = 0x1;
        public const int SWP_NOMOVE = 0x2;
        public const int SWP_HIDEWINDOW = 0x80;

        public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Always reports the window as not minimized, whereas Win32 returns true for a minimized
        /// window.
        /// </summary>
        public static bool IsIconic(HandleRef hWnd)
        {
            return false;
        }

        /// <summary>
        /// This and the next two calls report success but change no window, where Win32 would show,
        /// activate or reposition it.
        /// </summary>
        public static bool ShowWindowAsync(HandleRef hWnd, int nCmdShow)
        {
            return true;
        }

        public static bool SetForegroundWindow(HandleRef hWnd)
        {
            return true;
        }

        public static bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags)
        {
            return true;
        }

        public static IntPtr GetParent(HandleRef hWnd)
        {
            return IntPtr.Zero;
        }

        public static IntPtr SetParent(HandleRef hWndChild, HandleRef hWndNewParent)
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetWindowLong32(HandleRef hWnd, int nIndex)
        {
            return IntPtr.Zero;
        }

        public static IntPtr SetWindowLong32(HandleRef hWnd, int nIndex, int dwNewLong)
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetClassLong(HandleRef hWnd, int nIndex)
        {
            return IntPtr.Zero;
        }

        public static IntPtr SetClassLong(HandleRef hWnd, int nIndex, IntPtr dwNewLong)
        {
            return IntPtr.Zero;
        }

        /// <summary>Moves, replaces or deletes (newFileName null) a file. A move "until reboot" cannot be
        /// scheduled here, so it is left undone.</summary>
        public static bool MoveFileEx(string existingFileName, string newFileName, uint flags)
        {
            MoveFileFlags f = (MoveFileFlags)flags;
            if ((f & MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT) != 0)
            {
                return true;
            }
            try
            {
                // Deletes at once even without the reboot flag, while Win32 accepts a null new
                // name only together with that flag.
                if (newFileName == null)
                {
                    File.Delete(existingFileName);
                    return true;
                }
                if (File.Exists(newFileName) && (f & MoveFileFlags.MOVEFILE_REPLACE_EXISTING) != 0)
                {
                    File.Delete(newFileName);
                }
                File.Move(existingFileName, newFileName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
