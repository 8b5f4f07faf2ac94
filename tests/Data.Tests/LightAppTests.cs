/*
 * Tests the mobile light-app endpoint end to end. Rows are written straight to the database with
 * positional parameters, and package files are laid out in a temporary folder. The request goes
 * through Http.Send with an authInfo token built the way a mobile client builds it. Each JSON
 * answer is parsed to check the package picked, the not-found code for an unknown enterprise, and
 * the message given when the token and the query name different enterprises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.NetJoin.BE;
using Ufida.T.EAP.NetJoin.Utility;
using Xunit;

namespace Data.Tests
{
    public class LightAppTests
    {
        internal static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            session.executeNonQuery(sql);
        }

        /// <summary>The authInfo a mobile app sends: base64 of "md5(json),json".</summary>
        internal static Dictionary<string, string> Auth(string orgId)
        {
            string json = "{\"appkey\":\"app1\",\"orgId\":\"" + orgId + "\"}";
            string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(TSecurity.EndMD5(json) + "," + json));
            return new Dictionary<string, string> { { "authInfo", token } };
        }

        [Fact]
        public void MobileClientGetsTheNewestPackageAtOrBelowItsServerVersion()
        {
            // GUID-based codes keep this run's rows and folder apart from those of any other run,
            // and the finally block deletes exactly these.
            string org = "org" + Guid.NewGuid().ToString("N"), product = "pv" + Guid.NewGuid().ToString("N"), productId = Guid.NewGuid().ToString();
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), org)).FullName;
            try
            {
                // The project row gives the enterprise version 12.3 and points at the product by
                // its code; the product row below carries the same code.
                Sql("insert into aa_project(code,name,melrilinversion,melrilinversionno,productversion) values(@p0,'Org','12.3',@p1,@p2)", org, "12.3", product);
                Sql("insert into eap_userdefinearticledto_0001(id,code,name) values(@p0,@p1,'product')", productId, product);
                // Packages for 12.2, 12.3 and 12.4 carry client numbers 5, 7 and 9; the newest one
                // at or below 12.3 is number 7, which the asserts expect.
                foreach (var package in new[] { new { Server = "12.2", No = 5 }, new { Server = "12.3", No = 7 }, new { Server = "12.4", No = 9 } })
                {
                    string apk = Path.Combine(dir, "app" + package.No + ".apk"), ipa = Path.Combine(dir, "app" + package.No + ".ipa");
                    File.WriteAllText(apk, "");
                    File.WriteAllText(ipa, "");
                    // accpath joins the Android and iOS files with a semicolon; the answer's URLs
                    // keep only each file's name, under the configured light-app host.
                    Sql("insert into eap_userdefinearticledto_0002(id,idclass,code,name,clientno,accpath,applicationtype) values(@p0,@p1,@p2,'app',@p3,@p4,'')",
                        Guid.NewGuid().ToString(), productId, package.Server, package.No, apk + ";" + ipa);
                }

                var answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(
                    Http.Send("/TPCloud/lightappurl", Auth(org), "orgId=" + org + "&versionno=1"));
                string host = ConfigManager.GetInstance().GetConfig().LightAppHost;
                Assert.Equal("TPCL200", answer["Code"]);
                var data = (Dictionary<string, object>)answer["Data"];
                Assert.Equal("http://" + host + "/lightappsource/android/app7.apk", data["AndroidUrl"]);
                Assert.Equal("http://" + host + "/lightappsource/ios/app7.ipa", data["IOSUrl"]);
                Assert.Equal(7, data["Versionno"]);

                // The token and the orgId agree here but name no project row, so the endpoint
                // answers TPCL404 with version -1.
                answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(
                    Http.Send("/TPCloud/lightappurl", Auth("no" + org), "orgId=no" + org + "&versionno=1"));
                Assert.Equal("TPCL404", answer["Code"]);
                Assert.Equal(-1, ((Dictionary<string, object>)answer["Data"])["Versionno"]);
            }
            finally
            {
                // Packages go before the product their idclass points at, then the project row,
                // then the folder together with its files.
                Sql("delete from eap_userdefinearticledto_0002 where idclass=@p0", productId);
                Sql("delete from eap_userdefinearticledto_0001 where id=@p0", productId);
                Sql("delete from aa_project where code=@p0", org);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TokenOfOneEnterpriseIsRefusedForAnother()
        {
            string org = "org" + Guid.NewGuid().ToString("N");
            var answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(
                Http.Send("/TPCloud/lightappurl", Auth(org), "orgId=no" + org + "&versionno=1"));
            Assert.Equal("Enterprise Not Exist!", answer["Message"]);
        }
    }
}
