// Stand-in for the platform's Windows-service monitor interface (Ufida.T.SM.Interface.IServiceMonitor).
namespace Ufida.T.SM.Interface
{
    public interface IServiceMonitor
    {
        void StartServic(string serviceName);
    }
}
