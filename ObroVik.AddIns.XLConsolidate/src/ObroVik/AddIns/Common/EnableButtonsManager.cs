using System.Collections.Generic;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// Passes the enabled state that ExcelButtonEnabledStateHandler works out from the main
    /// module's Excel events on to every module added.
    /// </summary>
    public static class EnableButtonsManager
    {
        private static readonly List<IModule> modules = new List<IModule>();
        private static ExcelButtonEnabledStateHandler handler;

        /// <summary>Starts over with the given main module and no modules; an earlier main module's
        /// events no longer reach them.</summary>
        public static void InitializeManager(IMainModule mainModule)
        {
            modules.Clear();
            handler = new ExcelButtonEnabledStateHandler(mainModule.GetEvents());
            handler.EnabledChanged += (sender, enabled) =>
            {
                if (sender != handler) return;
                foreach (IModule module in modules.ToArray()) module.EnableButtons(enabled);
            };
        }

        public static void Add(IModule module)
        {
            if (!modules.Contains(module)) modules.Add(module);
        }
    }
}
