/*
 * Runs callbacks later on the thread that owns a hidden native window. PostCallback stores the
 * callback under a numeric ID and starts a thread that sleeps for the delay and then posts a
 * registered window message carrying that ID. WndProc, running on the window's thread, looks up
 * the ID, runs the callback and drops the entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ObroVik.NativeMethods;

namespace ObroVik.AddIns.XLConsolidate
{
    class AsyncProc
    {
        internal string Name { get; private set; }
        internal AsyncHandler Action { get; private set; }
        internal object Param { get; private set; }
        internal int ID { get; private set; }

        internal AsyncProc(string name, AsyncHandler action, object param, int id)
        {
            Name = name;
            ID = id;
            Action = action;
            Param = param;
        }
    }
    class AsyncDispatcher : NativeWindow
    {
        private List<AsyncProc> asyncCallBacks;
        private uint messageID;
        private System.IntPtr thisHandle = System.IntPtr.Zero;
        /// <summary>
        /// IDs start at 1 and wrap back to 1 at int.MaxValue, so every posted ID fits the WParam
        /// that is read with ToInt32.
        /// </summary>
        private int procID = 1;
        internal AsyncDispatcher()
        {
            CreateParams cp = new CreateParams { Caption = string.Empty };
            CreateHandle(cp);
            // The handle is copied to a field so worker threads post to it without touching the
            // NativeWindow object.
            thisHandle = this.Handle;
            asyncCallBacks = new List<AsyncProc>();
            messageID = WinAPI.RegisterWindowMessage("WM_CWWASYNCCOMMAND");
        }
        internal void Dispose()
        {
            // Released before it is destroyed: Mono's DestroyHandle takes any handle for a control's.
            System.IntPtr handle = Handle; ReleaseHandle(); WinAPI.DestroyWindow(handle);
        }
        private void ExecuteCallback(int id)
        {
            // An ID without an entry, such as one that has already run, is ignored.
            AsyncProc item = asyncCallBacks.FirstOrDefault(ap => ap.ID == id);
            if (item != null)
            {
                item.Action(item.Param);
                asyncCallBacks.Remove(item);
            }
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == (int)messageID)
            {
                ExecuteCallback(m.WParam.ToInt32());
            }
        }
        internal void PostCallback(AsyncHandler callback, object param, int delay) { PostCallback(string.Empty, callback, param, delay); }
        internal void PostCallback(string name, AsyncHandler callback, object param, int delay)
        {
            // The entry is added before the thread starts, so it already exists when the message
            // arrives.
            asyncCallBacks.Add(new AsyncProc(name, callback, param, procID));
            new Thread(new ParameterizedThreadStart(p =>
            {
                Thread.Sleep(delay);
                int _procID = (int)p;
                WinAPI.PostMessage(thisHandle, (int)messageID, new System.IntPtr(_procID), System.IntPtr.Zero);

            })).Start(procID);
            procID++;
            if (procID >= int.MaxValue)
                procID = 1;
        }
    }
    
}
