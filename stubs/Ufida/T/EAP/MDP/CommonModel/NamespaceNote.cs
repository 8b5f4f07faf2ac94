// Stand-in for the platform namespace Ufida.T.EAP.MDP.CommonModel, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.MDP.CommonModel
{
    internal static class NamespaceNote
    {
    }
}
