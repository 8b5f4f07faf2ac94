// Stand-in for the platform namespace Ufida.T.AA.FI.DTO, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.AA.FI.DTO
{
    internal static class NamespaceNote
    {
    }
}
