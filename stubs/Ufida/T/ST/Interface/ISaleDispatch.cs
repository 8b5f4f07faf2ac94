// Stand-in for the stock module's sale-out service (Ufida.T.ST.Interface.ISaleDispatch); the parts only ask for it.
namespace Ufida.T.ST.Interface
{
    public interface ISaleDispatch
    {
        Ufida.T.EAP.Data.UFTable FindTable(string selectFields, string whereOql);
    }
}
