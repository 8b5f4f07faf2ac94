using System;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Login.Interface;
using Xunit;

namespace Dongle.Tests
{
    public class DogWrapperTests
    {
        [Fact]
        public void WithNoKeyPresentThePortalGetsNoKeyIdentity()
        {
            IDogWrapper dog = ServiceFactory.getService(typeof(IDogWrapper)) as IDogWrapper;
            Assert.Equal("", dog.GetMyDogIDString());
            Assert.Equal("", dog.GetMyDogBarcodeString());
            // The service term and type are kept under the hidden string table's keys, which give nothing here.
            Assert.Throws<ArgumentNullException>(() => dog.MyServiceType());
            Assert.Throws<ArgumentNullException>(() => dog.MyServiceTime());
        }
    }
}
