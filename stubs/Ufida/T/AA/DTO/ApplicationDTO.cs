// Stand-in for the app-store application DTO of the platform's archives module (Ufida.T.AA.DTO.ApplicationDTO):
// its fields (idproduct, productversion, InstallType, publishstatus, Topic, ...) are read by name.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ApplicationDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
