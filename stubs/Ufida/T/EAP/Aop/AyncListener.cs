// Stand-in for the platform's listener of asynchronous service calls (Ufida.T.EAP.Aop.AyncListener).
namespace Ufida.T.EAP.Aop
{
    public interface AyncListener
    {
        /// <summary>A call ended: whether it succeeded, its result (or the exception) and the method called.</summary>
        void notify(bool success, object returnObj, string method);
    }
}
