/*
 * Starts the publishing service under mono-service on port 20611 and calls it through the
 * platform's remote channel. After Dispose, it checks that nothing accepts connections on that
 * port.
 */
using System;
using System.Net.Sockets;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.NetJoin.Interface;
using Xunit;

namespace Services.Tests
{
    /// <summary>095: the publishing service hosts the platform's remote services on its port.</summary>
    public class PublishServiceTests
    {
        [Fact]
        public void ServesRemoteCallsOnItsPortAndStops()
        {
            // {0} in UFIDAT_DATAHTTP becomes the service's own folder, so each run's reply holds a
            // value that is unique to it.
            var service = new MonoService("095_UfidaTSMPublishService", "Ufida.T.SM.PublishService.exe", 20611,
                "UFIDAT_UPGRADE_PORT", "20611", "UFIDAT_DATAHTTP", "http://127.0.0.1:8080/{0}");
            try
            {
                var channel = (INetJoinChannel)ServiceFactory.getService(typeof(INetJoinChannel), new CallParas("127.0.0.1:20611"));
                // the answer is the service process's own setting
                Assert.Equal("http://127.0.0.1:8080/" + service.Folder, channel.GetConfig().DataHttp);
            }
            finally
            {
                service.Dispose();
            }
            // Once the service is disposed, connecting must be refused.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 20611));
        }
    }
}
