/*
 * Exercises the running site's POS sync SOAP service end to end. Each test seeds database rows or
 * a version file, calls methods through Soap and compares the text of the result element. Soap
 * builds the envelope, sends it through Site.Post with a SOAPAction header and parses the reply.
 * The tests share the database and the patch folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace WebParts.Tests
{
    public class POSSyncServiceTests
    {
        /// <summary>
        /// Inserts the parameters as raw XML inside a body element named after the method, and uses
        /// the same namespace and method name for SOAPAction.
        /// </summary>
        private static string Soap(string method, string parameters)
        {
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + method + " xmlns=\"http://www.possync.example/\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
            string answer = Site.Post("POSSyncService.asmx", envelope, "text/xml; charset=utf-8", "SOAPAction", "\"http://www.possync.example/" + method + "\"");
            // The reply must hold exactly one element whose local name is the method name plus
            // "Result", whatever its prefix; Single throws otherwise, for example on a fault
            // reply.
            return XDocument.Parse(answer).Descendants().Single(e => e.Name.LocalName == method + "Result").Value;
        }

        [Fact]
        public void AnswersPingAndIsOnlineAndRefusesAnUnknownKey()
        {
            // Because of "on conflict do nothing", reruns against the same database don't fail on
            // the seeded account row.
            Site.Sql("insert into eap_account (id, code, name) values (@p0, '0917', 'POS account') on conflict do nothing", Guid.NewGuid().ToString());

            Assert.Equal("8080", Soap("Ping", "<port>8080</port>"));
            Assert.Equal("true", Soap("IsOnline", "<accNum>917</accNum>"));
            Assert.Equal("false", Soap("IsOnline", "<accNum>918</accNum>"));
            // A freshly generated key has no registration, so CheckKey answers 0.
            Assert.Equal("0", Soap("CheckKey", "<key>" + Guid.NewGuid() + "</key><posNum>01</posNum><idStore>S1</idStore><accNum>917</accNum>"));
        }

        [Fact]
        public void CheckKeyAcceptsTheKeyRegisteredForTheTerminalOnly()
        {
            string key = Guid.NewGuid().ToString();
            // Registers the key for terminal 01 at store S1 of account 917.
            Site.Sql("insert into re_poskey (poskey, accnum, idstore, posnum) values (@p0, 917, 'S1', '01')", key);

            Assert.Equal("1", Soap("CheckKey", "<key>" + key + "</key><posNum>01</posNum><idStore>S1</idStore><accNum>917</accNum>"));
            // The same key presented by terminal 02 is refused, so the match includes posNum.
            Assert.Equal("0", Soap("CheckKey", "<key>" + key + "</key><posNum>02</posNum><idStore>S1</idStore><accNum>917</accNum>"));
            Assert.Equal("1", Soap("CheckKeyStatus", "<key>" + key + "</key><idStore>S1</idStore><accNum>917</accNum>"));
        }

        [Fact]
        public void CheckUpdateOffersAPatchOfAHigherVersionOnly()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries to the first directory containing site/bin. Trimming
            // the trailing slash makes GetDirectoryName move up a level rather than only drop the
            // slash.
            while (!Directory.Exists(Path.Combine(dir, "site", "bin")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string patch = Path.Combine(dir, "site", "components", "POS", "Patch"), ini = Path.Combine(patch, "version.ini");
            Directory.CreateDirectory(patch);
            try
            {
                File.WriteAllText(ini, "10.0.0.1\r\n");

                Assert.Equal("1", Soap("CheckUpdate", "<POSVersion>9.5.0.1</POSVersion>"));
                Assert.Equal("0", Soap("CheckUpdate", "<POSVersion>10.0.0.1</POSVersion>"));
            }
            finally
            {
                // Only the version file is removed; the Patch directory stays.
                File.Delete(ini);
            }
        }
    }
}
