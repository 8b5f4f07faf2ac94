// Stand-in for the platform namespace Ufida.T.EAP.Dal.SqlServer, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.Dal.SqlServer
{
    internal static class NamespaceNote
    {
    }
}
