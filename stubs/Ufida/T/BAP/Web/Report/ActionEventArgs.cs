// Stand-in for the platform's report toolbar action (Ufida.T.BAP.Web.Report.ActionEventArgs): the action the user chose.
using System;

namespace Ufida.T.BAP.Web.Report
{
    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
    }
}
