using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using PRIRONOR.Common.AgentParams;
using PRIRONOR.Framework.Configuration;

namespace Tests
{
    /// <summary>The plug-in as the agent sees it: its MEF exports over the plug-in's assembly.</summary>
    static class Plugin
    {
        public static readonly CompositionContainer Container =
            new CompositionContainer(new AssemblyCatalog(typeof(MTCommonAgent.ReceiveTradeTask.SqlServer.SqlServer).Assembly));

        public static T Export<T>(string key, object value)
        {
            return Container.GetExports<T, IDictionary<string, object>>()
                .Single(e => Equals(e.Metadata[key], value)).Value;
        }

        public static IDBComponent Component(SqlServerSettings settings)
        {
            string file = Path.GetTempFileName();
            ConfigManager.WriteConfig(file, settings);
            IDBComponent component = new CompositionContainer(Container.Catalog)
                .GetExports<IDBComponent, IDictionary<string, object>>()
                .Single(e => (string)e.Metadata["ModuleType"] == "SqlServer").Value;
            component.Init(file);
            return component;
        }
    }
}
