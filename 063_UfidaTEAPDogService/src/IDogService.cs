// The key service's interface (Ufida.T.EAP.Dog.Interface) that HardEncService implements; nothing calls through it.
namespace Ufida.T.EAP.Dog.Interface
{
    public interface IDogService
    {
    }
}
