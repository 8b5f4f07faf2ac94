// Stand-in implementation of the AR/AP opening-balance service (IArapOriginalAmount): queries run on the data stand-in; no row rights are
// kept here, so no user is restricted.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.ARAP.Interface
{
    public class ArapOriginalAmountService : IArapOriginalAmount
    {
        public UFTable FindDetailTable(string sql)
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable(sql));
        }

        public string GetAuthArapOriginalAmount()
        {
            return "";
        }
    }
}
