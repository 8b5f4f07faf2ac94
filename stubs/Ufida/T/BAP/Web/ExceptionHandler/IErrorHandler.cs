// Stand-in for the platform's page error handler contract (Ufida.T.BAP.Web.ExceptionHandler.IErrorHandler).
using System;

namespace Ufida.T.BAP.Web.ExceptionHandler
{
    public interface IErrorHandler
    {
        void handler(Exception e);
    }
}
