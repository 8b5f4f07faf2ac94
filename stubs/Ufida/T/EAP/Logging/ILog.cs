// Stand-in for the platform's logger (Ufida.T.EAP.Logging.ILog).
using System;

namespace Ufida.T.EAP.Logging
{
    public interface ILog
    {
        void Warn(object message);
        void Error(object message);
    }
}
