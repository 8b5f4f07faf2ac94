// Stand-in for the platform namespace Ufida.T.SM.TaskProcess.DTO.ZT, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.SM.TaskProcess.DTO.ZT
{
    internal static class NamespaceNote
    {
    }
}
