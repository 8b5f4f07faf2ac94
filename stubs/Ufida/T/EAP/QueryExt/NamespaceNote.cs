// Stand-in for the platform namespace Ufida.T.EAP.QueryExt, which the IDE parts (059/068/088/090) import but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.QueryExt
{
    internal static class NamespaceNote
    {
    }
}
