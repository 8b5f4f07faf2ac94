// Stand-in for the platform's sign-in page (login.aspx, where 002's gate sends a user who is not signed in): a POST of account, userName,
// password and loginDate signs in through LoginManager and goes on to default.aspx, or says the sign-in was refused.
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ufida.T.SM.Login.LANVAVIA
{
    public class Login : Page
    {
        protected HtmlInputText loginDate;
        protected HtmlGenericControl message;

        protected void Page_Load(object sender, EventArgs e)
        {
            loginDate.Value = DateTime.Today.ToString("yyyy-MM-dd");
            if (Request.HttpMethod != "POST")
                return;
            DateTime date;
            if (!DateTime.TryParse(Request.Form["loginDate"], out date))
                date = DateTime.Today;
            if (new LoginManager().Login(Request.Form["account"], Request.Form["userName"], Request.Form["password"], date))
                Response.Redirect("default.aspx", false);
            else
                message.InnerText = "用户名或密码错误，登录失败。";
        }
    }
}
