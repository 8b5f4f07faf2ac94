// The controls of UserCard.aspx that the page's code uses (what the page's designer file declares).
public partial class SM_Privilege_UserCard
{
    /// <summary>The container the user card (voucher "User") is built in.</summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl card;
}
