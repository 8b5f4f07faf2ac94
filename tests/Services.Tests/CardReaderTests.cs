/*
 * Runs the member-card HTTP service as a class fixture and drives it through GET queries. A write
 * stores a card code under a password, and a later read with an empty card code returns the stored
 * code only when the password matches. Replies are JSONP text and are compared whole.
 */
using System;
using System.Net;
using Xunit;

namespace Services.Tests
{
    /// <summary>070: the member-card reader service over HTTP, with the RF reader stand-in's card in a file of its own.</summary>
    public class CardReaderTests : IClassFixture<CardReaderTests.Service>
    {
        public class Service : MonoService
        {
            /// <summary>
            /// Port 5332 must match the address that Get calls.
            /// </summary>
            public Service() : base("070_SimpleHttpServer", "SimpleHttpServer.exe", 5332, "MWRF32_CARD", "{0}/card.bin") { }
        }

        private static string Get(string query)
        {
            return new WebClient().DownloadString("http://127.0.0.1:5332/?" + query).Trim();
        }

        [Fact]
        public void WrittenCardReadsBackWithItsPassword()
        {
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000123\"})", Get("optype=write&cardcode=M000123&password=pw1234&cardtype=001"));
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000123\"})", Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
        }

        [Fact]
        public void ReadWithWrongPasswordFailsKeyCheck()
        {
            Get("optype=write&cardcode=M000456&password=pw1234&cardtype=001");
            Assert.Equal("jsonpcallback({status:999,responseText:4})", Get("optype=read&cardcode=&password=zz9999&cardtype=001"));
        }
    }
}
