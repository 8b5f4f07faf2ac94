// Stand-in for AjaxPro's HttpSessionStateRequirement: which session state an [AjaxMethod] asks for.
namespace AjaxPro
{
    public enum HttpSessionStateRequirement
    {
        None,
        Read,
        ReadWrite
    }
}
