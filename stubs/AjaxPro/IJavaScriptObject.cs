// Stand-in for AjaxPro's IJavaScriptObject: a JSON value as the ajaxpro handler received it; Value is its JSON text.
namespace AjaxPro
{
    public interface IJavaScriptObject
    {
        string Value { get; }
    }
}
