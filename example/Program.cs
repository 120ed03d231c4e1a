// Does the agent's part: loads the plug-in through MEF from this program's folder and runs its jobs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using MTCommonAgent.ReceiveTradeTask.Interface;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using MTCommonAgent.ReceiveTradeTask.Interface.SettingComponent;
using MTStdDataExchange.Entity;

static class Program
{
    /// <summary>
    /// Printed to standard error, with exit code 2, whenever the arguments match none of the four
    /// forms.
    /// </summary>
    const string Usage = @"usage: Example settings CONFIG
       Example save CONFIG SCALES TRADES
       Example output CONFIG SCALES [SCALEID]
       Example delete CONFIG SCALES [SCALEID]";

    /// <summary>
    /// Built once, when Program is first used. The catalog scans only this program's base folder
    /// and only the file name given as its search pattern, so the plug-in assembly must sit beside
    /// the executable.
    /// </summary>
    static readonly CompositionContainer Container = new CompositionContainer(
        new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "MTCommonAgent.ReceiveTradeTask.SqlServer.dll"));

    static T Export<T>(string key, object value)
    {
        // Single throws unless exactly one export of T carries a metadata value under key equal to
        // value, so a second matching export would stop the program.
        return Container.GetExports<T, IDictionary<string, object>>().Single(e => Equals(e.Metadata[key], value)).Value;
    }

    static T Read<T>(string file)
    {
        // The file must hold XML whose root matches T, such as an array of scale entries; the
        // stream is closed even when deserializing throws.
        using (FileStream stream = File.OpenRead(file))
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
    }

    static void Print<T>(T value)
    {
        new XmlSerializer(typeof(T)).Serialize(Console.Out, value);
        Console.WriteLine();
    }

    static void Result(string what, bool ok, ReceiveTradeException exception)
    {
        Console.WriteLine(what + ": " + (ok ? "OK" : "failed, " + exception.Message + (exception.InnerException == null ? "" : ": " + exception.InnerException.Message)));
    }

    /// <summary>
    /// The settings command shows a Windows Forms window, which needs a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length >= 2 && args[0] == "settings")
        {
            ShowSettings(args[1]);
            return 0;
        }
        // Exit code 2 for malformed calls: output and delete need CONFIG and SCALES, and save also
        // needs TRADES.
        if (args.Length < 3 || !new[] { "save", "output", "delete" }.Contains(args[0]) || (args[0] == "save" && args.Length < 4))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        IDBComponent component = Export<IDBComponent>("ModuleType", "SqlServer");
        component.Init(args[1]);
        // Exit code 1 when the config does not enable the component; this is checked before any
        // scales file is read.
        if (!component.Used)
        {
            Console.WriteLine(args[1] + " does not set the SqlServer database up for use.");
            return 1;
        }
        MTStdScaleInfo[] scales = Read<MTStdScaleInfo[]>(args[2]);
        ReceiveTradeException exception;
        if (args[0] == "save")
        {
            // Each trade is paired with the scale whose ScaleID equals its ScaleNo, and First
            // throws if none does. A failed save only prints its line, so the exit code stays 0.
            foreach (MT_CMD_A046 trade in Read<MT_CMD_A046[]>(args[3]))
                Result("save ticket " + trade.TicketNo, component.SaveData(scales.First(s => s.ScaleID == trade.ScaleNo), trade, out exception), exception);
            return 0;
        }
        MTStdScaleInfo scale = args.Length > 3 ? scales.First(s => s.ScaleID == int.Parse(args[3])) : null;
        MT_CMD_Data<MT_CMD_A046> trades = null;
        Dictionary<string, MT_CMD_Data<MT_CMD_A046>> byDevice = null;
        // Only the out argument of the overload that runs is filled: trades for one scale,
        // byDevice for the whole list. The other stays null.
        bool ok = scale != null
            ? component.OutputData(scale, out trades, out exception)
            : component.OutputData(scales.ToList(), out byDevice, out exception);
        // A delete whose output read fails stops here with exit 1, so nothing is deleted.
        if (args[0] == "output" || !ok)
        {
            Result("output", ok, exception);
            if (trades != null)
                Print(trades);
            foreach (var device in byDevice ?? new Dictionary<string, MT_CMD_Data<MT_CMD_A046>>())
            {
                Console.WriteLine("device " + device.Key + ":");
                Print(device.Value);
            }
            return ok ? 0 : 1;
        }
        ok = scale != null
            ? component.DeleteData(scale, trades, out exception)
            : component.DeleteData(byDevice.Values.ToList(), out exception);
        Result("delete", ok, exception);
        return ok ? 0 : 1;
    }

    static void ShowSettings(string config)
    {
        ReceiveTradeSettings page = Export<ReceiveTradeSettings>("ModuleName", "SqlServer Database Setting");
        page.ConfigFile = config;
        page.LoadSettings();
        Button save = new Button { Text = "Save", Dock = DockStyle.Bottom };
        save.Click += (s, e) => page.SaveSettings();
        // The height adds the button's, so the docked page keeps its own size above the button.
        Form window = new Form { Text = page.PreviousMenu + " - " + page.MenuName, ClientSize = new Size(page.Width, page.Height + save.Height) };
        page.Dock = DockStyle.Fill;
        window.Controls.Add(page);
        window.Controls.Add(save);
        Application.Run(window);
    }
}
