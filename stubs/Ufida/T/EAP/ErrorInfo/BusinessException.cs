// Stand-in for the platform's business-rule exception (Ufida.T.EAP.ErrorInfo.BusinessException): a resource code and the object it is about;
// one made with no message of its own tells that of the exception it wraps (the rules' BusinessException("", new Exception(text))).
using System;

namespace Ufida.T.EAP.ErrorInfo
{
    [Serializable]
    public class BusinessException : Exception
    {
        public BusinessException(string errorCode, string operatingValue, string message) : base(message)
        {
            ErrorCode = errorCode;
            OperatingValue = operatingValue;
        }

        public BusinessException()
        {
        }

        public BusinessException(string message) : base(message)
        {
        }

        public BusinessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public override string Message
        {
            get { return string.IsNullOrEmpty(base.Message) && InnerException != null ? InnerException.Message : base.Message; }
        }

        public string ErrorCode { get; set; }

        public string OperatingValue { get; set; }
    }
}
