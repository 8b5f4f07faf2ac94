// Stand-in for the platform's exception for a lost session (Ufida.T.EAP.ErrorInfo.SessionException): the user must sign in again.
using System;

namespace Ufida.T.EAP.ErrorInfo
{
    [Serializable]
    public class SessionException : Exception
    {
        public SessionException() : base("Session expired, sign in again.")
        {
        }

        public SessionException(string message) : base(message)
        {
        }
    }
}
