// Stand-in for the supply-chain web helpers (Ufida.T.LANVAVIA.UA.SCMHelper): the title a sales-invoice link shows.
namespace Ufida.T.LANVAVIA.UA
{
    public static class SCMHelper
    {
        /// <summary>The code of the sales invoice with that id (SA_SaleInvoice), the title of its page; empty when there is none.</summary>
        public static string getSaleOrderTitle(string id)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("id", id ?? string.Empty);
            object code = session.findValue("select code from sa_saleinvoice where id=@id");
            return code == null || code == System.DBNull.Value ? string.Empty : code.ToString();
        }
    }
}
