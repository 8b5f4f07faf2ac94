// Stand-in for the platform's function-lock exception (Ufida.T.EAP.Mutex.Interface.MutexException).
using System;

namespace Ufida.T.EAP.Mutex.Interface
{
    [Serializable]
    public class MutexException : Exception
    {
        public MutexException(MutexMsg mutexMsg) : base(mutexMsg.MutexMessage())
        {
            MutexMsg = mutexMsg;
        }

        public MutexMsg MutexMsg { get; private set; }

        /// <summary>The text telling who holds which function.</summary>
        public string MutexMessage { get { return Message; } }
    }
}
