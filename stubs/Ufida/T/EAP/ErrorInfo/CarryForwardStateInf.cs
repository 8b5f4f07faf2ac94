// Stand-in for the platform's progress of a period carry-forward (Ufida.T.EAP.ErrorInfo.CarryForwardStateInf).
using System;

namespace Ufida.T.EAP.ErrorInfo
{
    [Serializable]
    public class CarryForwardStateInf
    {
        public string Message { get; set; }
        public bool Success { get; set; }
        public bool OccurException { get; set; }
    }
}
