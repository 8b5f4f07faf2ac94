/*
 * Lists users in a grid and lets the browser invite them by mobile number through AjaxPro calls.
 * On first load the grid columns are built, but no rows are bound; rows arrive later through
 * AjaxGetDataSource, which returns the base class's data source. Client scripts named in the grid
 * setup handle row clicks, mobile edits and the per-row invite link. AjaxCheckBeforeInvite reports
 * mobiles already bound to other users, and AjaxSendInvitation checks the connection, sends,
 * records a statistic by send type and returns the failed keys.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ufida.T.EAP.GZQ.LANVAVIA;
using AjaxPro;
using Ufida.T.EAP.WebControls.Grid;
using Smart.Web.UI.WebControls;
using System.Collections.Generic;
using Ufida.T.EAP.GZQ.DTO;
using Ufida.T.EAP.Privilege.DTO;

public class SendInvitation : SendInvitationPageBase, System.Web.SessionState.IRequiresSessionState
{
    protected TongGrid gridInvitation;
    protected HtmlForm form2;

    #region property
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected new System.Web.HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }
    #endregion

    #region event

    protected void Page_Load(object sender, EventArgs e)
    {
        // Ajax registration runs on every request, including postbacks, while grid setup and the
        // page-open statistic run only on the first load.
        Utility.RegisterTypeForAjax(typeof(SendInvitation));
        if (!this.IsPostBack)
        {
            this.InitTongGrid();
            StatisticHelper.RecordPageOpen("00580028581000");
        }
    }

    #region private method
    private void InitTongGrid()
    {
        // Clearing first means a repeated call rebuilds the column set instead of appending
        // duplicate columns.
        gridInvitation.Columns.Clear();

        gridInvitation.RowHeaderVisible = true;
        var clmID = new TongColumn("ID", "序号");
        clmID.Visible = false;
        gridInvitation.Columns.Add(clmID);
        this.gridInvitation.ShowRowCheckBox = true;

        //用户账号
        var clmUserAccount = new TongColumn("useraccount", "用户账号");
        clmUserAccount.ReadOnly = true;
        clmUserAccount.Width = Unit.Pixel(175);
        clmUserAccount.HorizontalAlign = HorizontalAlign.Center;
        this.gridInvitation.Columns.Add(clmUserAccount);

        //用户姓名
        var clmUserName = new TongColumn("username", "用户姓名");
        clmUserName.ReadOnly = true;
        clmUserName.Width = Unit.Pixel(175);
        clmUserName.HorizontalAlign = HorizontalAlign.Center;
        this.gridInvitation.Columns.Add(clmUserName);

        //所属用户组
        var clmUserGroup = new TongColumn("usergroup", "所属用户组");
        clmUserGroup.ReadOnly = true;
        clmUserGroup.Width = Unit.Pixel(175);
        clmUserGroup.HorizontalAlign = HorizontalAlign.Center;
        this.gridInvitation.Columns.Add(clmUserGroup);

        // Unlike the read-only columns above, this TextBoxColumn sets no ReadOnly flag, and edits
        // in the grid are reported to the client handler onMobileChanged assigned below.
        var mobileColumn = new TextBoxColumn("usermobile", "手机号");
        mobileColumn.Format = "Mobile";
        mobileColumn.Width = Unit.Pixel(180);
        mobileColumn.UserPrompt = "错误提示语";
        mobileColumn.HorizontalAlign = HorizontalAlign.Center;
        gridInvitation.Columns.Add(mobileColumn);

        // Each row shows the link text 邀请 in the flag column, and a click calls the client
        // function singleInvite.
        var OpereteColumn = new LinkColumn("flag", "状态");
        OpereteColumn.LinkText = "邀请";
        OpereteColumn.OnClientClick = "singleInvite";
        OpereteColumn.Width = Unit.Pixel(150);
        gridInvitation.Columns.Add(OpereteColumn);

        //用户Id
        TongColumn clmUserId = new TongColumn("userid", "用户Id");
        clmUserId.Visible = false;
        clmUserId.ReadOnly = true;
        clmUserId.Width = Unit.Pixel(0);
        clmUserId.HorizontalAlign = HorizontalAlign.Center;
        this.gridInvitation.Columns.Add(clmUserId);
        
        gridInvitation.OnValueChange = "onMobileChanged";
        gridInvitation.OnRowClick = "rowClick";
        // OnRowSelect is set as a raw HTML attribute rather than through a grid property like the
        // two handlers above.
        gridInvitation.Attributes.Add("OnRowSelect", "onRowSelect");
        gridInvitation.Width = Unit.Pixel(950);
    }
    #endregion

    #endregion

    #region Ajax methods

    [AjaxMethod]
    public DataTable AjaxGetDataSource()
    {
        return this.GetDataSource();
    }

    [AjaxMethod]
    public string AjaxSendInvitation(List<UserDTO> users, int sendType)
    {
        // The connection check runs before any sending, so with no connection nothing is sent and
        // the exception message goes back to the Ajax caller.
        if (!this.CheckConnection())
        {
            throw new Exception("当前网络连接不可用，请检查网络连接设置!");
        }

        Dictionary<string, string> failList = this.SendInvitation(users);

        // Only send types 0 and 1 record an action statistic; any other value still sends but
        // records nothing.
        if (sendType == 0)
        {
            StatisticHelper.RecordAction("00580028580001");
        }
        else if (sendType == 1)
        {
            StatisticHelper.RecordAction("00580028580002");
        }
        // Each failed key is prefixed with a comma, so keys "a" and "b" give ",a,b"; an empty
        // string means every invitation succeeded.
        string result = "";
        foreach (string key in failList.Keys)
        {
            result = result + "," + key;
        }
        return result;
    }

    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string AjaxCheckBeforeInvite(List<UserDTO> users)
    {
        // An empty string here and at the end means no conflicting mobile was found.
        if (users == null || users.Count == 0)
            return string.Empty;

        var telList = this.GetUserMobiles(users);
        var relations = this.GetUserRelationDTOsByMobiles(telList);
        if (relations == null || relations.Count == 0)
            return string.Empty;
        var result = "";
        foreach (var r in relations)
        {
            if (r.CSPUserObj == null || string.IsNullOrEmpty(r.CSPUserObj.CSPUserName))
                continue;
            foreach (var u in users)
            {
                // A conflict needs the user's mobile to equal the bound name and the relation to
                // belong to a different user; user 5 against a relation for user "7" reports,
                // against "5" it is skipped.
                if (!u.Mobile.Equals(r.CSPUserObj.CSPUserName)
                    || u.ID.ToString().Equals(r.TUserId, StringComparison.CurrentCultureIgnoreCase))
                    continue;
                var outUser = this.GetUserDTO(r.TUserId);
                // An unconfirmed binding reports the number as taken; any other state reports that
                // the colleague already accepted an invitation with it. Messages are appended with
                // no separator.
                if (r.BindState == CSPUserBindSate.UnConfirmed)
                {
                    result += string.Format("手机号:{0}已被{1}使用,请使用其他手机号", r.CSPUserObj.CSPUserName, outUser == null ? "其他同事" : "同事:" + outUser.Code);
                }
                else
                {
                    result += string.Format("{0}已经使用手机号:{1}接受邀请短信，请使用其他手机号;或者修改{0}的手机号并重新邀请后,{2}才可以使用此手机号", outUser == null ? "其他同事" : outUser.Code, u.Mobile, u.Name);
                }
            }
        }
        return result;

    }

    #endregion
}
