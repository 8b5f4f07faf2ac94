// Stand-in for the platform's menu service contract (Ufida.T.EAP.Interface.IMenuService); 089 takes one and calls none of its members.
namespace Ufida.T.EAP.Interface
{
    public interface IMenuService
    {
    }
}
