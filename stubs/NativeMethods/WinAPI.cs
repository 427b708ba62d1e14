// Stands in for the Windows API wrapper (user32/gdi32/kernel32 calls) that the add-in calls.
// Each member is done with WinForms/Mono's own means: system DPI from Graphics, PostMessage
// and DestroyWindow through Mono's own window functions, RegisterWindowMessage as a name table.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace ObroVik.NativeMethods
{
    public static class WinAPI
    {
        private static readonly Dictionary<string, uint> registeredMessages = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        private static readonly Assembly forms = typeof(Control).Assembly;
        private static MethodInfo postMessage;

        public static int GetSystemDpi()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                return (int)Math.Round(g.DpiX);
        }

        /// <summary>The active form of this application, or zero when none is active.</summary>
        public static IntPtr GetActiveWindow()
        {
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        public static int GetUserDefaultLCID()
        {
            return CultureInfo.InstalledUICulture.LCID;
        }

        /// <summary>
        /// The same name always gives the same number; numbers are taken from the range Windows
        /// keeps for registered messages (0xC000 and up).
        /// </summary>
        public static uint RegisterWindowMessage(string name)
        {
            lock (registeredMessages)
            {
                uint id;
                if (!registeredMessages.TryGetValue(name, out id))
                    registeredMessages.Add(name, id = (uint)(0xC000 + registeredMessages.Count));
                return id;
            }
        }

        /// <summary>
        /// Queues the message for the window's own thread through Mono's internal
        /// XplatUI.PostMessage(IntPtr, Msg, IntPtr, IntPtr); callable from any thread.
        /// </summary>
        public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (postMessage == null)
                postMessage = XplatUI("PostMessage", typeof(IntPtr), forms.GetType("System.Windows.Forms.Msg", true), typeof(IntPtr), typeof(IntPtr));
            Type messageType = postMessage.GetParameters()[1].ParameterType;
            return (bool)postMessage.Invoke(null, new object[] { hWnd, Enum.ToObject(messageType, msg), wParam, lParam });
        }

        /// <summary>
        /// Destroys a window through Mono's internal XplatUI.DestroyWindow(IntPtr). A NativeWindow
        /// must release the handle first: Mono destroys only the handles of controls.
        /// </summary>
        public static bool DestroyWindow(IntPtr hWnd)
        {
            XplatUI("DestroyWindow", typeof(IntPtr)).Invoke(null, new object[] { hWnd });
            return true;
        }

        private static MethodInfo XplatUI(string name, params Type[] parameterTypes)
        {
            return forms.GetType("System.Windows.Forms.XplatUI", true).GetMethod(name,
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
        }
    }
}
