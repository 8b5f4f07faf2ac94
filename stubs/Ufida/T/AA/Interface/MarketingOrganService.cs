// Stand-in for the platform's marketing organisation service (implements Ufida.T.AA.Interface.IMarketingOrganService): the
// organisations are rows of aa_marketingorgan.
using System;
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public class MarketingOrganService : IMarketingOrganService
    {
        public IList FindList(string selectFields, string where)
        {
            return new NewDTOPersister().Search(new Ufida.T.AA.DTO.MarketingOrganDTO(), new OqlCommand { WhereOql = (where ?? "").Replace("MarketingOrganDTO.", "") });
        }

        public Ufida.T.EAP.Domains.DTO FindById(Guid id)
        {
            return new NewDTOPersister().SearchByID(new Ufida.T.AA.DTO.MarketingOrganDTO(), id.ToString());
        }

        /// <summary>The fields named of the organisations (IsEndNode, Code, ...) that the where text selects.</summary>
        public Ufida.T.EAP.Data.UFTable FindTable(string selectFields, string where)
        {
            return new Ufida.T.EAP.Data.UFTable(NewDTOPersister.Table(typeof(Ufida.T.AA.DTO.MarketingOrganDTO), selectFields, where));
        }
    }
}
