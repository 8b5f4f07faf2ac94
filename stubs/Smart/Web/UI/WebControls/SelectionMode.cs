// Stand-in for the third-party grid's row selection mode (Smart.Web.UI.WebControls.SelectionMode).
namespace Smart.Web.UI.WebControls
{
    public enum SelectionMode
    {
        SingleRowSelect,
        MultiRowSelect
    }
}
