// Stand-in for the purchasing module's invoice service (Ufida.T.PU.Interface.IPurchaseInvoice); the parts only ask for it.
namespace Ufida.T.PU.Interface
{
    public interface IPurchaseInvoice
    {
    }
}
