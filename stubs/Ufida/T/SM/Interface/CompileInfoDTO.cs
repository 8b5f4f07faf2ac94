// Stand-in for the platform's build information (Ufida.T.SM.Interface.CompileInfoDTO): the product version.
using System;

namespace Ufida.T.SM.Interface
{
    [Serializable]
    public class CompileInfoDTO
    {
        public string ProductVersion { get; set; }
    }
}
