// Stand-in for the platform namespace Ufida.T.GL.BankEntry.DTO, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.GL.BankEntry.DTO
{
    internal static class NamespaceNote
    {
    }
}
