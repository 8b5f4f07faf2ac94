/*
 * Checks that ServiceFactory resolves IPackageService to PackageService through both its Type and
 * generic overloads, and returns an implementation of INetJoinChannel when asked with a session
 * argument.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Package.BP;
using Ufida.T.EAP.Package.Interface;
using Ufida.T.EAP.NetJoin.Interface;
using Xunit;

namespace Foundation.Tests
{
    public class ServiceFactoryTests
    {
        [Fact]
        public void HandsOutThePartsOwnImplementationElseTheStandIns()
        {
            Assert.IsType<PackageService>(ServiceFactory.getService(typeof(IPackageService)));
            Assert.IsType<PackageService>(ServiceFactory.getService<IPackageService>());
            Assert.NotNull(ServiceFactory.getService(typeof(INetJoinChannel), "session"));
        }
    }
}
