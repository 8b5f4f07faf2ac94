// Stand-in for the platform's message about one row of a list action (Ufida.T.BAP.Web.Base.AjaxAction.ListMessageInfo).
using System;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    public class ListMessageInfo
    {
        public ListMessageInfo(int rowNumber, Exception error)
        {
            RowNumber = rowNumber;
            Message = error.Message;
        }

        public int RowNumber { get; }
        public string Message { get; }
    }
}
