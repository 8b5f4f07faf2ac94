/*
 * Integration tests of the member-card HTTP service, run as a separate mono-service process on
 * port 5332. The card it reads and writes is kept in card.bin inside the service's folder. The
 * fixture starts one process for all tests of CardReaderTests, and Get sends each query to it as a
 * GET. Both classes share the "card reader" collection, so xUnit does not run them in parallel and
 * they do not hold port 5332 at the same time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Services.Tests
{
    /// <summary>070: the member-card reader service over HTTP, with the RF reader stand-in's card in a file of its own.</summary>
    [Collection("card reader")]
    public class CardReaderTests : IClassFixture<CardReaderTests.Service>
    {
        public class Service : MonoService
        {
            /// <summary>
            /// Besides the part folder, executable and port, there is one environment pair:
            /// MWRF32_CARD is set to card.bin inside Folder, because MonoService formats {0} with
            /// that folder.
            /// </summary>
            public Service() : base("070_SimpleHttpServer", "SimpleHttpServer.exe", 5332, "MWRF32_CARD", "{0}/card.bin") { }
        }

        private readonly Service service;

        public CardReaderTests(Service service)
        {
            this.service = service;
        }

        /// <summary>
        /// Each call uses a new WebClient on the fixed loopback port. The body is trimmed so that
        /// trailing line breaks do not affect the comparison.
        /// </summary>
        internal static string Get(string query)
        {
            return new WebClient().DownloadString("http://127.0.0.1:5332/?" + query).Trim();
        }

        [Fact]
        public void WrittenCardReadsBackWithItsPassword()
        {
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000123\"})", Get("optype=write&cardcode=M000123&password=pw1234&cardtype=001"));
            // The read sends an empty cardcode and must return the code written before, given the
            // same password.
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000123\"})", Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
        }

        [Fact]
        public void CodeFillingAllThreeBlocksReadsBack()
        {
            string code = "M00000000000000000000000000000000000000000000048";
            // The longest code tested; the write's own answer is not checked, only that the read
            // returns the code unchanged.
            Get("optype=write&cardcode=" + code + "&password=pw1234&cardtype=001");
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"" + code + "\"})", Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
        }

        [Fact]
        public void ShorterCodeFillingOneBlockReadsBackAlone()
        {
            Get("optype=write&cardcode=M0000000000000000000000000000032&password=pw1234&cardtype=001");
            // A longer code is written first, then a shorter one. The read must return only the
            // shorter code, with nothing of the longer one left after it.
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000000000000016\"})", Get("optype=write&cardcode=M000000000000016&password=pw1234&cardtype=001"));
            Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000000000000016\"})", Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
        }

        [Fact]
        public void ReadWithWrongPasswordFailsKeyCheck()
        {
            Get("optype=write&cardcode=M000456&password=pw1234&cardtype=001");
            // A wrong password gives status 999 with responseText 4 and no card code.
            Assert.Equal("jsonpcallback({status:999,responseText:4})", Get("optype=read&cardcode=&password=zz9999&cardtype=001"));
        }

        [Fact]
        public void ReadWithNoCardFailsCardStep()
        {
            // a card file the reader cannot read: no card on the reader
            File.WriteAllText(service.Folder + "/card.bin", "");
            try
            {
                Assert.Equal("jsonpcallback({status:999,responseText:2})", Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
            }
            finally
            {
                // Removes the empty card file, so later tests do not find it.
                File.Delete(service.Folder + "/card.bin");
            }
        }
    }

    /// <summary>070 stopped and started again, as the service manager does, on the same port as CardReaderTests.</summary>
    [Collection("card reader")]
    public class CardReaderStopTests
    {
        [Fact]
        public void StopFreesThePortWhileAClientIsConnectedAndStartServesAgain()
        {
            // Starts a second instance on 5332. Its pid is taken from the lock file that
            // mono-service writes in its folder.
            var stopped = new CardReaderTests.Service();
            // a client (a browser's connection) that connected and has not sent its request yet
            var client = new TcpClient("127.0.0.1", 5332);
            try
            {
                // The process is killed directly rather than through Dispose, while the client
                // connection above is still open.
                Process.Start("kill", File.ReadAllText(stopped.Folder + "/lock").Trim()).WaitForExit();
                // Polls /proc up to 50 times at 200 ms, about 10 seconds, until nothing listens on
                // the port.
                for (int i = 0; i < 50 && MonoService.Listens(5332); i++)
                    Thread.Sleep(200);
                Assert.False(MonoService.Listens(5332));
                // A new process on the same port must then serve a write and a read while the
                // first client is still connected.
                using (new CardReaderTests.Service())
                {
                    CardReaderTests.Get("optype=write&cardcode=M000789&password=pw1234&cardtype=001");
                    Assert.Equal("jsonpcallback({status:200,responseText:0,reponseCardCode:\"M000789\"})", CardReaderTests.Get("optype=read&cardcode=&password=pw1234&cardtype=001"));
                }
            }
            finally
            {
                client.Close();
                // The pid is already gone, so Dispose skips the kill, waits until the process no
                // longer shows in /proc, and deletes the folder.
                stopped.Dispose();
            }
        }
    }
}
