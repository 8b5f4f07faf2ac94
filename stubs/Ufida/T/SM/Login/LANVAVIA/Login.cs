// Stand-in for the platform's sign-in page (login.aspx, where 002's gate sends a user who is not signed in): account, user, password
// and date; signs in through LoginManager and goes on to default.aspx, or says the sign-in was refused.
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ufida.T.SM.Login.LANVAVIA
{
    public class Login : Page
    {
        protected HtmlInputText account;
        protected HtmlInputText userName;
        protected HtmlInputPassword password;
        protected HtmlInputText loginDate;
        protected HtmlGenericControl message;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loginDate.Value = DateTime.Today.ToString("yyyy-MM-dd");
                return;
            }
            DateTime date;
            if (!DateTime.TryParse(loginDate.Value, out date))
                date = DateTime.Today;
            if (new LoginManager().Login(account.Value, userName.Value, password.Value, date))
                Response.Redirect("default.aspx", false);
            else
                message.InnerText = "用户名或密码错误，登录失败。";
        }
    }
}
