// Stand-in for the namespace of the platform's retail DTOs (Ufida.T.RE.DTO), which 001's POSSyncService imports but none
// of whose types it calls: it holds no public type.
namespace Ufida.T.RE.DTO
{
    internal static class NamespaceNote
    {
    }
}
