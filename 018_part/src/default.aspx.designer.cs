public partial class FormReport_Default
{
    /// <summary>The list of templates or reports.</summary>
    protected global::Ufida.T.EAP.WebControls.Grid.TongGrid templateList;

    /// <summary>The value and the level of the tree node the user selected.</summary>
    protected global::System.Web.UI.WebControls.HiddenField selectedNodeValue;
    protected global::System.Web.UI.WebControls.HiddenField selectedNodeLevel;
}
