// Stand-in for the platform's business entity contract (Ufida.T.BAP.BusinessApplication.IBusinessEntity), the type
// under which entities are registered.
namespace Ufida.T.BAP.BusinessApplication
{
    public interface IBusinessEntity
    {
    }
}
