// The key service as the portal pages call it (ServiceFactory.getService(typeof(IDogWrapper))): HardEncService implements it.
using System;

namespace Ufida.T.SM.Login.Interface
{
    public interface IDogWrapper
    {
        string GetMyDogIDString();

        string GetMyDogBarcodeString();

        /// <summary>服务期限；没有期限时为 DateTime.MaxValue</summary>
        DateTime MyServiceTime();

        int MyServiceType();
    }
}
