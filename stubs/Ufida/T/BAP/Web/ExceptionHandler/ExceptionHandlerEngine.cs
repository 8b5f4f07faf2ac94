// Stand-in for the platform's page exception display (Ufida.T.BAP.Web.ExceptionHandler.ExceptionHandlerEngine): the page shows the
// exception's message, as Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory's handler does.
using System;
using System.Web.UI;

namespace Ufida.T.BAP.Web.ExceptionHandler
{
    public static class ExceptionHandlerEngine
    {
        public static void RenderPageMessage(Exception ex, Page page)
        {
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(page);
        }

        /// <summary>The message a page shows for the exception.</summary>
        public static string GetMessage(Exception ex)
        {
            return ex.Message;
        }
    }
}
