/*
 * Drives the SQL Server settings page as a user would, filling its text boxes and checkbox by
 * control name. One test saves, reloads and checks the file on disk and that a component built
 * from it counts as used; the other clicks the test button against the shared StandIn server and
 * reads the message box it opens.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using MTCommonAgent.ReceiveTradeTask.Interface.SettingComponent;
using Xunit;

namespace Tests
{
    public class SettingsTests : IClassFixture<StandIn>
    {
        readonly StandIn server;

        public SettingsTests(StandIn server)
        {
            this.server = server;
        }

        static readonly string[] Boxes = { "txtSqlDataSource", "txtSqlDatabase", "txtSqlUser", "txtSqlPassword" };

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SavedSettingsLoadBackAndAreUsed(bool encrypt)
        {
            string file = Path.GetTempFileName();
            // The temp file is deleted so the page saves to a path that does not exist yet.
            File.Delete(file);
            ReceiveTradeSettings page = Plugin.Page(file);
            // The padding spaces are expected to be trimmed: the reloaded boxes must hold the
            // values without them.
            foreach (string box in Boxes)
                page.Controls[box].Text = " " + box + "-value ";
            ((CheckBox)page.Controls["chkEncrypt"]).Checked = encrypt;
            page.SaveSettings();

            ReceiveTradeSettings loaded = Plugin.Page(file);
            loaded.LoadSettings();

            Assert.Equal(Boxes.Select(b => b + "-value"), Boxes.Select(b => loaded.Controls[b].Text));
            Assert.Equal(encrypt, ((CheckBox)loaded.Controls["chkEncrypt"]).Checked);
            string text = File.ReadAllText(file);
            // With encryption on, neither user nor password may appear as plain text in the file;
            // with it off, both must.
            Assert.Equal(!encrypt, text.Contains("txtSqlUser-value"));
            Assert.Equal(!encrypt, text.Contains("txtSqlPassword-value"));
            Assert.True(Plugin.Component(file).Used);
        }

        [Theory]
        [InlineData(StandIn.Password, "ConnectionOK")]
        [InlineData("wrong", "ConnectionFailed")]
        public void TestButtonSaysWhetherTheServerTookTheLogin(string password, string message)
        {
            ReceiveTradeSettings page = Plugin.Page(Path.GetTempFileName());
            string[] values = { "localhost," + server.Port, StandIn.Database, StandIn.User, password };
            for (int i = 0; i < Boxes.Length; i++)
                page.Controls[Boxes[i]].Text = values[i];
            Form window = new Form();
            window.Controls.Add(page);
            window.Show();
            List<string> shown = new List<string>();
            // The click blocks in a modal message box, whose message loop still fires this Windows
            // Forms timer every 100 ms on the UI thread.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The message box is modal: read what it says, then close it.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != window).ToList())
                {
                    // The message is sought among every non-public string instance field of each
                    // other open form; if no box opens, shown stays empty and the assertion fails.
                    shown.AddRange(box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
                    box.Close();
                }
            };
            timer.Start();

            ((Button)page.Controls["btnTest"]).PerformClick();
            timer.Stop();
            window.Close();

            // The expected text comes from the plug-in's own resources, looked up by the key named
            // in the test data.
            var resources = new ResourceManager("MTCommonAgent.ReceiveTradeTask.SqlServer.Properties.Resources", page.GetType().Assembly);
            Assert.Contains(resources.GetString(message), shown);
        }
    }
}
