// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.DynamicQuery, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.DataStruct.DynamicQuery
{
    internal static class NamespaceNote
    {
    }
}
