// Stand-in for the platform's shared retail archive service (Ufida.T.AA.DR.Interface.ICommon).
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Interface
{
    public interface ICommon
    {
        /// <summary>Fills the reference properties (code, name) of the DTOs from the ids they hold.</summary>
        void SyncReferenceProperty(IList<Ufida.T.EAP.Domains.DTO> dtos);
    }
}
