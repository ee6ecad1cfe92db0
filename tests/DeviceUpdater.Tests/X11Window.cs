using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DeviceUpdater.Tests
{
    /// <summary>The top-level windows of the X display (DISPLAY), and their close as the window
    /// manager sends it when the user clicks a window's close button (WM_DELETE_WINDOW).</summary>
    internal static class X11Window
    {
        private const string X11 = "libX11.so.6";

        [DllImport(X11)] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport(X11)] private static extern int XCloseDisplay(IntPtr display);
        [DllImport(X11)] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport(X11)] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport(X11)] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport(X11)] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport(X11)] private static extern int XFree(IntPtr data);
        [DllImport(X11)] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref ClientMessage message);

        /// <summary>An XClientMessageEvent in the size of an XEvent.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct ClientMessage
        {
            public int Type;
            public IntPtr Serial;
            public int SendEvent;
            public IntPtr Display;
            public IntPtr Window;
            public IntPtr MessageType;
            public int Format;
            public IntPtr Protocol;
            public IntPtr Time;
        }

        /// <summary>The top-level windows whose title starts with the given text.</summary>
        public static List<IntPtr> Titled(string title)
        {
            List<IntPtr> found = new List<IntPtr>();
            IntPtr display = XOpenDisplay(IntPtr.Zero), root, parent, children, name;
            int count;
            XQueryTree(display, XDefaultRootWindow(display), out root, out parent, out children, out count);
            for (int i = 0; i < count; i++)
            {
                IntPtr window = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                if (XFetchName(display, window, out name) != 0 && name != IntPtr.Zero)
                {
                    if (Marshal.PtrToStringAnsi(name).StartsWith(title))
                        found.Add(window);
                    XFree(name);
                }
            }
            if (children != IntPtr.Zero)
                XFree(children);
            XCloseDisplay(display);
            return found;
        }

        public static void Close(IntPtr window)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            ClientMessage message = new ClientMessage
            {
                Type = 33,   // ClientMessage
                Window = window,
                MessageType = XInternAtom(display, "WM_PROTOCOLS", false),
                Format = 32,
                Protocol = XInternAtom(display, "WM_DELETE_WINDOW", false),
            };
            XSendEvent(display, window, false, IntPtr.Zero, ref message);
            XCloseDisplay(display);
        }
    }
}
