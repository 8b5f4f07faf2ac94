// Stand-in for a namespace System.Page.Zeaho that 088's CreateProcess.cs imports and no library serves; none of its types is used: it holds no public type.
namespace System.Page.Zeaho
{
    internal static class NamespaceNote
    {
    }
}
