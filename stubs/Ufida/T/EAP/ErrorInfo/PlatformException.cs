// Stand-in for the platform's own exception (Ufida.T.EAP.ErrorInfo.PlatformException): an error code and a message.
using System;

namespace Ufida.T.EAP.ErrorInfo
{
    [Serializable]
    public class PlatformException : Exception
    {
        public PlatformException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public PlatformException()
        {
        }

        public string ErrorCode { get; set; }
        public string OperatingValue { get; set; }
    }
}
