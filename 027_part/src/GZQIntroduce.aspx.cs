/*
 * Serves a page that tells the browser whether the current user has joined the public platform,
 * and gives it script to start joining. Page_Load makes the class callable through AjaxPro and
 * writes the join flag into a client array. The Ajax method logs an action, then builds a pop-up
 * script for the registration page or adapts the client script it was given. It returns that
 * script with a fresh join flag. Both paths rely on IsJoined, which reads the account set and user
 * relation objects from the base page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using Ufida.T.EAP.GZQ.LANVAVIA;
using Ufida.T.EAP.GZQ.DTO;
using AjaxPro;

/// <summary>
/// 开通公众平台介绍页
/// </summary>
public partial class GZQIntroduce : CSPPageBase,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registering the type lets client script call AjaxGetIsJoinedAndJSStr.
        Utility.RegisterTypeForAjax(typeof(GZQIntroduce));
        // Emits a one-element JS array isJoined holding the string '1' or '0'.
        ClientScript.RegisterArrayDeclaration("isJoined", "'" + (this.IsJoined() ? "1" : "0") + "'");

        //记录页面访问
        StatisticHelper.RecordPageOpen("00580029001001");
    }

    //获取是否已开通公众平台和开通公众平台的客户端脚本
    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string[] AjaxGetIsJoinedAndJSStr(string absoluteUrl)
    {
        //记录关键操作
        if (UserRelationObj != null && UserRelationObj.BindState == CSPUserBindSate.UnBind)
            StatisticHelper.RecordAction("00580028590004");
        else
            StatisticHelper.RecordAction("00580028590001");

        string jsStr = "";

        CSPUrlManager clientUrl = new CSPUrlManager(absoluteUrl);
        //客户端脚本
        string[] jsStrArray = clientUrl.GetClientScript("CSPApp");
        // GetClientScript returns a flag at index 0 and script at index 1.
        if (jsStrArray[0] == "0")   // 需要在弹出窗口打开显示完整页面
        {
            //需要打开注册企业帐户页面
            string registerOrgPageRedirectUrl = clientUrl.GetRegOrgPageRedirectUrl();  // URL
            // The pop-up takes the available screen less 95 px of height and 15 px of width, with
            // browser bars shown.
            jsStr = @"var param= 'top=0,left=0,height='+(screen.availHeight - 95) +',width=' + (screen.availWidth - 15)" +
                "+',toolbar=yes,menubar=yes,scrollbars=yes,location=yes,status=yes,resizable=yes';";
            // The session key is set only when the redirect goes through CSPHandler.aspx.
            if (registerOrgPageRedirectUrl.Contains("CSPHandler.aspx"))
                Session["fromGZQIntroduce"] = "";                 
            jsStr += "window.open('" + registerOrgPageRedirectUrl + @"','',param);";
        }
        else
        {
            // 客户端 JS 脚本
            jsStr = jsStrArray[1].Replace("Talert(", "top.Talert(").Replace("clickok", "top.clickok");
        }

        // The join flag is recomputed here rather than taken from page load.
        return new string[] { this.IsJoined() ? "1" : "0", jsStr };
    }

    //判断是否开通公众平台
    private bool IsJoined()
    {
        //判断帐套是否已绑定
        CSPOrgRelationDTO orgRelationObj = this.OrgRelationObj;
        // A forbidden or frozen account set counts as not joined, whatever the user's state.
        if (orgRelationObj.BindState == CSPOrgBindState.Forbidden || orgRelationObj.BindState == CSPOrgBindState.Freezed) 
            return false;
        
        //检测当前用户公众平台开通情况
        CSPUserRelationDTO userRalationObj = UserRelationObj;
        // Only an ACCEPT user binding counts as joined, and a null user relation gives false.
        if (userRalationObj != null && userRalationObj.BindState == CSPUserBindSate.ACCEPT) 
            return true;
        else return false;
    }
}
