// Stand-in for the platform's operation (toolbar button rights) service interface (Ufida.T.EAP.Privilege.Interface.IOperationService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IOperationService
    {
    }
}
