// Stand-in for the platform's import log (Ufida.T.EAP.DTS.DTO.OperateLogs): how many rows went in, and the message of each that failed.
using System.Collections.Generic;

namespace Ufida.T.EAP.DTS.DTO
{
    public class OperateLogs
    {
        public int SuccessCount { get; set; }
        public List<string> Errors { get; } = new List<string>();
    }
}
