// Stand-in for the platform's currency archive service (implements Ufida.T.AA.Interface.ICurrencyService): the currencies of AA_Currency.
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public class CurrencyService : ICurrencyService
    {
        public IList FindList(string whereOql)
        {
            return new NewDTOPersister().Search(new CurrencyDTO(), new OqlCommand { WhereOql = whereOql });
        }

        /// <summary>The currency of that id (AA_Currency), null when there is none.</summary>
        public CurrencyDTO FindById(object id)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@id", System.Convert.ToString(id));
            System.Data.DataTable rows = session.findDataTable("select id, code, name from aa_currency where cast(id as varchar) = @id");
            return rows.Rows.Count == 0 ? null : new CurrencyDTO { ID = rows.Rows[0]["id"], Code = rows.Rows[0]["code"] as string, Name = rows.Rows[0]["name"] as string };
        }
    }
}
