using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace ObroVik.MSO
{
    public enum ADXStartMode { smFirstStart, smNormal }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    /// <summary>
    /// The base of an add-in module: it holds the host application and the module's components
    /// (ribbon controls), and raises the initialize, startup-complete and finalize events when the
    /// host calls the matching Raise method.
    /// </summary>
    public class ADXAddinModule : Component
    {
        private readonly Container container = new Container();
        private readonly object hostApplication;
        private readonly ADXStartMode startMode;

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinFinalize;

        /// <summary>
        /// The first module of this type that starts for the current user starts in
        /// smFirstStart; the mark is kept in the user's registry.
        /// </summary>
        public ADXAddinModule(object hostApplication)
        {
            this.hostApplication = hostApplication;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ObroVik\AddinModules"))
            {
                startMode = key.GetValue(GetType().FullName) == null ? ADXStartMode.smFirstStart : ADXStartMode.smNormal;
                key.SetValue(GetType().FullName, 1);
            }
        }

        public object HostApplication { get { return hostApplication; } }

        public ADXStartMode StartMode { get { return startMode; } }

        /// <summary>The host's main window, set by the host.</summary>
        public IntPtr NativeWindowHandle { get; set; }

        public IContainer GetContainer()
        {
            return container;
        }

        public void RaiseAddinInitialize()
        {
            if (AddinInitialize != null) AddinInitialize(this, EventArgs.Empty);
        }

        public void RaiseAddinStartupComplete()
        {
            if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty);
        }

        public void RaiseAddinFinalize()
        {
            if (AddinFinalize != null) AddinFinalize(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) container.Dispose();
            base.Dispose(disposing);
        }
    }
}
