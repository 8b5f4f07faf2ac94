/*
 * Drives the POS sync web service over SOAP 1.1, from a terminal's registration through to a sale.
 * Soap wraps the parameters in an envelope for the method, posts it with the SOAPAction header,
 * and returns the text of the method's Result element, or the whole response when there is none,
 * so error text can be searched directly. The single test resets its store, member and retail rows
 * and then runs registration, base-data sync, an upload, a lookup and a stored-value payment in
 * that order, each step relying on the ones before.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>001 POSSyncService.asmx over SOAP with a key of the test's own: the terminal's registration, the base data it takes,
    /// the retail document it uploads and finds again, and a sale that pays with a member's stored value and earns points.</summary>
    public class POSSyncDataTests
    {
        private static string Soap(string method, string parameters)
        {
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + method + " xmlns=\"http://www.possync.example/\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
            string answer = Site.Post("POSSyncService.asmx", envelope, "text/xml; charset=utf-8", "SOAPAction", "\"http://www.possync.example/" + method + "\"");
            // SingleOrDefault throws when the response holds more than one element of that name.
            XElement result = XDocument.Parse(answer).Descendants().SingleOrDefault(e => e.Name.LocalName == method + "Result");
            return result == null ? answer : result.Value;
        }

        [Fact]
        public void TerminalRegistersSyncsAndSells()
        {
            // store and terminal are XML fragments reused in most calls; terminal carries the
            // test's own key and account number 913.
            string key = Guid.NewGuid().ToString(), store = "<idStore>tst-13pos</idStore>", terminal = "<key>" + key + "</key><accNum>913</accNum>";
            // The member starts with a stored value of 100 and a ts above the latestTS of the
            // first sync, so that sync includes it.
            Site.Sql("insert into eap_account (id, code, name) values (@p0, '0913', 'POS 13') on conflict do nothing; delete from re_poskey where idstore = 'tst-13pos';"
                + " delete from aa_member where id = 'tst-13pm'; delete from re_retail where id = 'tst-13rt'; delete from re_retail_b where idretaildto = 'tst-13rt';"
                + " insert into aa_member (id, code, name, cardcode, memberstate, balancestorage, ts) values ('tst-13pm', 'T13PM', 'Pat', 'T13CARD', 'C6CBFF38-386C-475C-ACAB-B60764F550DB', '100', '639000000000000000')",
                Guid.NewGuid().ToString());

            // Registering the key for the store and then terminal 01 both answer "1"; a second
            // terminal 02 gets "0", and a sync as 02 is later refused as not registered.
            Assert.Equal("1", Soap("RegAQDStore", "<AQD>" + key + "</AQD><accNum>913</accNum>" + store + "<isDelExist>true</isDelExist>"));
            Assert.Equal("1", Soap("RegisterPOSNum", terminal + store + "<posNum>01</posNum>"));
            Assert.Equal("0", Soap("RegisterPOSNum", terminal + store + "<posNum>02</posNum>"));
            JObject data = JObject.Parse(Soap("SyncBaseData", "<latestTS>638000000000000000</latestTS><posNum>01</posNum><accnum>913</accnum><key>" + key + "</key>" + store));
            Assert.Contains(data["aa_member"], m => (string)m["code"] == "T13PM");
            // A second sync from the TS the first one returned must no longer include the member.
            Assert.DoesNotContain(JObject.Parse(Soap("SyncBaseData", "<latestTS>" + data["TS"] + "</latestTS><posNum>01</posNum><accnum>913</accnum><key>" + key + "</key>" + store))["aa_member"],
                m => (string)m["code"] == "T13PM");
            Assert.Contains("not registered", Soap("SyncBaseData", "<latestTS></latestTS><posNum>02</posNum><accnum>913</accnum><key>" + key + "</key>" + store));

            // The upload is the JSON of one retail document and its line, UTF-8 encoded and then
            // Base64; the test expects "2" back for these two rows.
            string upload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"re_retail\":[{\"id\":\"tst-13rt\",\"code\":\"T13RT\"}],\"re_retail_b\":[{\"id\":\"tst-13rb\",\"idretaildto\":\"tst-13rt\",\"quantity\":2,\"amount\":30}]}"));
            Assert.Equal("2", Soap("SyncBusiData", "<busiData>" + upload + "</busiData>" + terminal + "<posNum>01</posNum>" + store + "<version>1</version>"));
            // Looking up code T13RT returns the uploaded line with its amount of 30.
            Assert.Equal(30m, (decimal)JArray.Parse(Soap("QueryRetailVoucher", terminal + "<posNum>01</posNum>" + store + "<retailCode>T13RT</retailCode>"))[0]["lines"][0]["amount"]);

            // BeforeSave pays 40 from the member's stored value and returns a key, which AfterSave
            // then confirms.
            string sale = Soap("BeforeSave", terminal + store + "<idMember>tst-13pm</idMember><integral>0</integral><createdate>2026-03-15</createdate><voucherCode>T13RT</voucherCode><type>0</type>"
                + "<idVoucher>tst-13rt</idVoucher><idStorageMembers><string>tst-13pm</string></idStorageMembers><storageAmounts><decimal>40</decimal></storageAmounts>");
            Assert.Equal("1", Soap("AfterSave", terminal + store + "<storagekey>" + sale + "</storagekey>"));
            Assert.Equal("1", Soap("SaveMemberIntegral", terminal + store + "<idMember>tst-13pm</idMember><integral>12</integral><createdate>2026-03-15</createdate><voucherCode>T13RT</voucherCode><type>0</type>"));
            JObject member = JObject.Parse(Soap("getCardInfo", "<accNum>913</accNum><key>T13CARD</key>"));
            // The card shows 100 - 40 = 60 of stored value and the 12 points saved.
            Assert.Equal(60m, decimal.Parse((string)member["balancestorage"]));
            Assert.Equal(12m, (decimal)member["balanceintegral"]);
            // A payment of 70 is more than the 60 left, so BeforeSave refuses it with a message
            // the test matches.
            Assert.Contains("less than 70", Soap("BeforeSave", terminal + store + "<idMember>tst-13pm</idMember><integral>0</integral><type>0</type>"
                + "<idStorageMembers><string>tst-13pm</string></idStorageMembers><storageAmounts><decimal>70</decimal></storageAmounts>"));
        }
    }
}
