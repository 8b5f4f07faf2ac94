// Stand-in for the stock module's purchase receipt service (Ufida.T.ST.Interface.IPurchaseReceive); the parts only ask for it.
namespace Ufida.T.ST.Interface
{
    public interface IPurchaseReceive
    {
    }
}
