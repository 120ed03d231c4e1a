/*
 * Starts a separate server process with dotnet for the tests to connect to, passing it a port, the
 * schema script src/Trade.sql, the database name, user and password, and stops it on Dispose.
 * xUnit creates one per test class that asks for it, so its database is shared by that class's
 * tests. Component builds a database component whose settings point at this server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using PRIRONOR.Common.AgentParams;
using PRIRONOR.Common.Encrypt;

namespace Tests
{
    /// <summary>The SQL Server stand-in (stubs/SqlServerStandIn), started on a free loopback port.</summary>
    public sealed class StandIn : IDisposable
    {
        public const string Database = "Trade", User = "agent", Password = "s3cret";
        public readonly int Port;
        readonly Process process;

        public StandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until the solution file is found; TrimEnd makes
            // GetDirectoryName return the parent instead of the same folder minus its trailing
            // slash.
            while (!File.Exists(Path.Combine(root, "SqlServer.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Directory.GetFiles(Path.Combine(root, "stubs", "SqlServerStandIn", "bin"), "SqlServerStandIn.dll", SearchOption.AllDirectories).First();
            // Binding port 0 lets the OS pick a free loopback port; the listener is stopped so the
            // server process can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet",
                string.Join(" ", "\"" + dll + "\"", Port, "\"" + Path.Combine(root, "src", "Trade.sql") + "\"", Database, User, "\"" + Password + "\""))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // The first line on standard output is taken as the signal that the server is ready;
            // null means the output closed before any line came.
            if (process.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("The SQL Server stand-in did not start.");
        }

        /// <summary>The component as the agent gets it, with user and password stored encrypted.</summary>
        public IDBComponent Component(string password = Password)
        {
            var settings = new SqlServerSettings
            {
                Name = "SqlServer Database Setting", Used = true, Enctypt = true,
                Server = "localhost," + Port, Database = Database
            };
            // User and password are encrypted with the settings' own MD5Key, matching Enctypt set
            // to true; a wrong password here gives a component whose logins fail.
            settings.UserName = EncryptManager.Encrypt(User, settings.MD5Key);
            settings.Password = EncryptManager.Encrypt(password, settings.MD5Key);
            return Plugin.Component(settings);
        }

        public void Dispose()
        {
            // SIGTERM, so that the stand-in deletes its data file as it exits.
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            // kill only sends the signal; this waits for the process itself to finish exiting.
            process.WaitForExit();
        }
    }
}
