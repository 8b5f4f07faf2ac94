/*
 * Serves the page: on load it enables AjaxPro calls and emits a script flag for the account bind
 * state, and the Ajax method checks the connection, records an action by bind state, and returns
 * the URL from GetPageUrl with its resubmit flag.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.GZQ.LANVAVIA;
using Ufida.T.EAP.GZQ.DTO;
using AjaxPro;

/// <summary>
/// 说明：百度市场页面
/// 创建日期：2012年10月08日
/// </summary>
public class BaiduMarketIntroduce : BaiduMarketAppPageBase, IRequiresSessionState
{
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        Utility.RegisterTypeForAjax(typeof(BaiduMarketIntroduce));
        // isBindCSPAcc becomes a script array holding the quoted string '1' or '0'.
        ClientScript.RegisterArrayDeclaration("isBindCSPAcc", "'" + (IsBindCSPUserAcc() ? "1" : "0") + "'");

        StatisticHelper.RecordPageOpen("00580029001002");
    }

    [AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public Tuple<string, bool> AjaxGetPageUrl(string rootUrl)
    {
        if (!CheckConnection())
        {
            throw new Exception(GetErrorMsg("ConnectionError"));
        }
        string ReVal = string.Empty;

        CSPUserRelationDTO userRelation = UserRelationObj;
        // A null relation falls to the else branch, like any non-default bind state.
        if (userRelation != null && userRelation.BindState == default(CSPUserBindSate))
        {
            StatisticHelper.RecordAction("00580028590005");
        }
        else
        {
            StatisticHelper.RecordAction("00580028590002");
        }

        bool IsReSubmitURL = false;

        ReVal = GetPageUrl(rootUrl, ref IsReSubmitURL);

        // The session key is set only when the URL targets CSPHandler.aspx.
        if (ReVal.Contains("CSPHandler.aspx"))
        {
            Session["fromBaiduMarketIntroduce"] = "";
        }

        return Tuple.Create<string, bool>(ReVal,IsReSubmitURL);
    }
}
