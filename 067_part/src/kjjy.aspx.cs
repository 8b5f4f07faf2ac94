/*
 * Each page load logs a page-open statistic and registers the page for AjaxPro, so client script
 * can call the button-click method, which logs an action statistic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class KJJY : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without this registration, client script cannot call the AjaxMethod below.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(KJJY));
        Ufida.T.EAP.GZQ.LANVAVIA.StatisticHelper.RecordPageOpen("00580029001003");
    }
    /// <summary>
    /// The attribute grants this call read-only session access.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public void AjaxRecordBtnClickAction()
    {
        Ufida.T.EAP.GZQ.LANVAVIA.StatisticHelper.RecordAction("00580028590003");
    }
}
