// Stand-in for the platform's listener of asynchronous service calls (Ufida.T.EAP.Aop.AyncListener).
namespace Ufida.T.EAP.Aop
{
    public interface AyncListener
    {
    }
}
