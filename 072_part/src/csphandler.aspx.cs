/// <summary>
/// ASP.NET page that adds no logic to its base class but, via IRequiresSessionState, gets
/// read-write session state.
/// </summary>
public class CSPHandler : global::Ufida.T.EAP.GZQ.LANVAVIA.CSPHandlerPageBase, global::System.Web.SessionState.IRequiresSessionState {
    protected void Page_Load(object sender, global::System.EventArgs e) {
    }
}
