/*
 * Drives the registration of a customer server through /TPCloud/host and the lookup through
 * /TPCloud/serverurl. Both calls go through Http.Send against an aa_project row made for this
 * test. The test first checks that a right key registers and that valid tokens get the URL back.
 * It then clears the stored host and shows that a wrong key stores nothing and a forged token is
 * refused.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.NetJoin.Utility;
using Xunit;

namespace Data.Tests
{
    public class HostTests
    {
        [Fact]
        public void CustomerServerRegistersAndClientGetsItsUrl()
        {
            // A Guid suffix keeps the org code unique, so runs never clash with each other or with
            // real rows.
            string org = "org" + Guid.NewGuid().ToString("N");
            LightAppTests.Sql("insert into aa_project(code,name,port) values(@p0,'Org','8081')", org);
            try
            {
                // authInfo carries the MD5 digest of the registration key, and tplusserver names
                // the org row to register.
                var register = new Dictionary<string, string> { { "authInfo", TSecurity.EndMD5("HOST_REGISTER_SECRET_PLACEHOLDER") }, { "tplusserver", org } };
                Assert.Equal("true", Http.Send("/TPCloud/host", register));
                Assert.Equal("http://127.0.0.1:8081", Http.Send("/TPCloud/serverurl", LightAppTests.Auth(org)));
                // a site reached by a host name holding the word host still answers the other addresses
                Assert.Equal("http://127.0.0.1:8081", Http.Send("/TPCloud/serverurl", LightAppTests.Auth(org), null, "localhost"));

                // a wrong key: the registration is ignored, and the URL asked with a forged token is refused
                LightAppTests.Sql("update aa_project set host=null where code=@p0", org);
                register["authInfo"] = TSecurity.EndMD5("another secret");
                // An empty answer, not "true", means the registration was turned down.
                Assert.Equal("", Http.Send("/TPCloud/host", register));
                string json = "{\"appkey\":\"app1\",\"orgId\":\"" + org + "\"}";
                // The digest before the comma is of "x", not of the JSON, so it cannot match the
                // payload.
                var forged = new Dictionary<string, string> { { "authInfo", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(TSecurity.EndMD5("x") + "," + json)) } };
                Assert.Equal("{\"code\":\"T10108\",\"data\":\"\",\"messages\":\"Authentication Error \"}", Http.Send("/TPCloud/serverurl", forged));
                // The host was cleared above, and the refused registration did not set it again,
                // so even a valid token gets this error code.
                Assert.Contains("T10108", Http.Send("/TPCloud/serverurl", LightAppTests.Auth(org)));
            }
            finally
            {
                // Runs even when an assertion fails, so no test row is left behind.
                LightAppTests.Sql("delete from aa_project where code=@p0", org);
            }
        }
    }
}
