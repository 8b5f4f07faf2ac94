// The platform namespace Ufida.T.EAP.Domains.DTO, which the page imports but none of whose types it calls (the DTO base class of the same
// name is in the stand-in assembly).
namespace Ufida.T.EAP.Domains.DTO
{
    internal static class NamespaceNote
    {
    }
}
