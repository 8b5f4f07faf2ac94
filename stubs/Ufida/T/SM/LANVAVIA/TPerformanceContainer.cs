// Stand-in for the platform's performance-check page base (Ufida.T.SM.LANVAVIA.TPerformanceContainer): the tool page times what the
// web server's work rests on (a round trip to the system database and to the signed-in account set's database, the making of a
// platform service, writing a file in the backup folder) and lists each check with its time in milliseconds and what it found.
using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.LANVAVIA
{
    public class TPerformanceContainer : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UserInfo user = Session["UserInfo"] as UserInfo;
            var table = new Table();
            Check(table, "System database", () => DBSessionFactory.getDBSession().findValue("select version()"));
            Check(table, "Account set database", () => user == null ? "not signed in"
                : user.DataSource + ": " + DBSessionFactory.getDBSession(user.DataSource).findValue("select count(*) from sm_period") + " periods");
            Check(table, "Service", () => Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.IAccount)).GetType().FullName);
            Check(table, "Backup folder", () =>
            {
                string probe = Path.Combine(Ufida.T.EAP.Login.AccountManager.GPath, Guid.NewGuid().ToString("N"));
                File.WriteAllBytes(probe, new byte[1 << 20]);
                File.Delete(probe);
                return Ufida.T.EAP.Login.AccountManager.GPath + ": 1 MB written";
            });
            Form.Controls.Add(table);
        }

        /// <summary>A row: the check, its time (ms), and its result or the error it met.</summary>
        private static void Check(Table table, string name, Func<object> check)
        {
            Stopwatch watch = Stopwatch.StartNew();
            string result;
            try
            {
                result = Convert.ToString(check());
            }
            catch (Exception error)
            {
                result = "failed: " + error.Message;
            }
            var row = new TableRow();
            foreach (string text in new[] { name, watch.ElapsedMilliseconds.ToString(), result })
                row.Cells.Add(new TableCell { Text = HttpUtility.HtmlEncode(text) });
            table.Rows.Add(row);
        }
    }
}
