// Stand-in implementation of the platform's partner archive service (Ufida.T.AA.Interface.IPartnerService): the partners of aa_partner.
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public class PartnerService : IPartnerService
    {
        /// <summary>The partner of that id, null when there is none.</summary>
        public PartnerDTO FindById(object id)
        {
            return new NewDTOPersister().SearchByID(new PartnerDTO(), System.Convert.ToString(id)) as PartnerDTO;
        }
    }
}
