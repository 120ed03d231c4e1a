/*
 * Loads the plug-in's exports through MEF from the assembly that holds the SqlServer type and
 * hands them out configured: a database component initialised from a settings file, or a settings
 * page pointed at one. Component(settings) writes the settings to a fresh temp file first, so both
 * paths end in Init reading a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using MTCommonAgent.ReceiveTradeTask.Interface.SettingComponent;
using PRIRONOR.Common.AgentParams;
using PRIRONOR.Framework.Configuration;

namespace Tests
{
    /// <summary>The plug-in as the agent sees it: its MEF exports over the plug-in's assembly.</summary>
    static class Plugin
    {
        static readonly AssemblyCatalog Catalog = new AssemblyCatalog(typeof(MTCommonAgent.ReceiveTradeTask.SqlServer.SqlServer).Assembly);

        /// <summary>A new instance of the one export of T whose metadata fits.</summary>
        static T Export<T>(Func<IDictionary<string, object>, bool> fits)
        {
            // A new container per call yields a fresh instance each time; Single throws when no
            // export or more than one fits the metadata.
            return new CompositionContainer(Catalog).GetExports<T, IDictionary<string, object>>()
                .Single(e => fits(e.Metadata)).Value;
        }

        public static IDBComponent Component(SqlServerSettings settings)
        {
            string file = Path.GetTempFileName();
            ConfigManager.WriteConfig(file, settings);
            return Component(file);
        }

        public static IDBComponent Component(string file)
        {
            IDBComponent component = Export<IDBComponent>(m => (string)m["ModuleType"] == "SqlServer");
            component.Init(file);
            return component;
        }

        public static ReceiveTradeSettings Page(string file)
        {
            // The page is picked by both module name and menu order; its file is set but not
            // loaded, so callers call LoadSettings or SaveSettings themselves.
            ReceiveTradeSettings page = Export<ReceiveTradeSettings>(m =>
                (string)m["ModuleName"] == "SqlServer Database Setting" && (int)m["MenuOrder"] == 101);
            page.ConfigFile = file;
            return page;
        }
    }
}
