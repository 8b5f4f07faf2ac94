/*
 * ASP.NET page for changing a user's password. On load it sets a localized title and registers
 * itself with AjaxPro so client script can call ChangePassword. That method encrypts both
 * passwords, then uses the system-level store when the account number is empty or all zeros;
 * otherwise it resolves a data source name from the account number and changes the password for
 * the user's id there. Any exception goes to the shared exception handler and yields false.
 */
using System;
using System.Data;
using Ufida.T.LANVAVIA.Base;
using System.Web.UI;
using System.Web.SessionState;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using AjaxPro;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.ErrorInfo;


public class CommonPage_Login_Images_ChangePassword : Page, IRequiresSessionState
{
    #region 控件

    protected HtmlHead Head1;
    protected CustomValidator CustomValidator1;
    protected TextBox tbOldPassword;
    protected RequiredFieldValidator rfvNewPassword;
    protected CustomValidator CustomValidator2;
    protected CustomValidator CustomValidator3;
    protected CustomValidator CustomValidator4;
    protected TextBox tbNewPassword;
    protected CompareValidator CompareValidator1;
    protected RequiredFieldValidator rfvConfirmPassword;
    protected TextBox tbConfirmPassword;
    protected HtmlInputButton Button1;
    protected HtmlInputButton Button2;
    protected CommonPage_RefStyleSheet RefStyleSheet1;
    protected HtmlForm form1;

    #endregion

    #region 服务

    /// <summary>
    /// Both services come from the service factory once per page instance and are shared by all
    /// calls on it.
    /// </summary>
    private IUserService UserService = Ufida.T.EAP.Aop.ServiceFactory.getService<IUserService>();
    IAccount account = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();

    #endregion

    #region 属性
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Page.Title = ResourceHelper.GetResourceValue("Login", "Login1029");
            // Without this registration the [AjaxMethod] below could not be called from client
            // script.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CommonPage_Login_Images_ChangePassword));
        }
        catch (Exception ex)
        {
            //设置统一的异常处理页面
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }

    #region AjaxMethod

    [AjaxMethod]
    public bool ChangePassword(string UserName, string OldPassword, string NewPassword, string AccountNum)
    {
        bool flag = true;
        try
        {
            UserManager um = new UserManager();
            //调用加密算法
            um.EncryptPass(ref OldPassword);
            um.EncryptPass(ref NewPassword);
            string DsName = "";
            // Example: "", "0" or "000" all reach the system branch, because removing every '0'
            // leaves "". A null AccountNum throws here and the method returns false.
            if (AccountNum == "" || AccountNum.Replace("0", "") == "")
            {
                DsName = "CALVERIXSystem";
                flag = UserService.ChangeSystemPassWord(UserName, OldPassword, NewPassword);
            }
            else
            {
                AccountManager am = new AccountManager();
                // The round trip through int strips leading zeros: "007" becomes "7" before the
                // lookup. A non-numeric value throws and ends in false.
                int n = Convert.ToInt32(AccountNum);
                DsName = am.GetDsName(Convert.ToString(n));
                UFTable table = UserService.GetUserByName(DsName, UserName, 1);
                // Uses the first matching row's id. If the user is not found, there is no row, the
                // indexer throws, and the result is false.
                flag = UserService.ChangePassWord(DsName, table.DataTable.Rows[0]["id"].ToString(), OldPassword, NewPassword);
            }
        }
        catch (Exception ex)
        {
            flag = false;
            //设置统一的异常处理页面
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
        return flag;

    }

    /// <summary>
    /// Left-pads to three digits: 5 gives "005" and 42 gives "042". Values of 100 or more, and
    /// negatives, come back unchanged.
    /// </summary>
    private string AddZero(int Num)
    {
        string newStr = Num.ToString();
        if (Num >= 0 && Num <= 9)
        {
            newStr = "00" + Num.ToString();
            return newStr;
        }
        else if (Num >= 10 && Num <= 99)
        {
            newStr = "0" + Num.ToString();
            return newStr;
        }
        else
        {
            return newStr;
        }
    }

    #endregion

}
