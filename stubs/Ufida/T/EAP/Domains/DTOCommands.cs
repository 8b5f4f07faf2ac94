// Stand-in for the platform's batch of DTO saves (Ufida.T.EAP.Domains.DTOCommands): the DTOs that
// NewDTOPersister.BatchExcute saves, each by its status.
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    public class DTOCommands : List<DTO>
    {
    }
}
