// Stand-in for the platform's marker of a voucher page's ajax action (Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionAttribute): "<Name>Action" methods the page's script may run.
using System;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxActionAttribute : System.Attribute
    {
    }
}
