// Stand-in for the purchasing module's arrival service (Ufida.T.PU.Interface.IPurchaseArrival); the parts only ask for it.
namespace Ufida.T.PU.Interface
{
    public interface IPurchaseArrival
    {
    }
}
