// Stand-in for the platform's function-lock message (the MutexMsg of Ufida.T.EAP.Mutex.Interface.MutexException): who holds which function.
using System;

namespace Ufida.T.EAP.Mutex.Interface
{
    [Serializable]
    public class MutexMsg
    {
        public string FunctionTag { get; set; }

        public string HeldFunction { get; set; }

        public string HeldBy { get; set; }

        public string MutexMessage()
        {
            return string.Format("功能[{0}]与用户[{1}]正在使用的功能[{2}]互斥，请稍后再试。", FunctionTag, HeldBy, HeldFunction);
        }
    }
}
