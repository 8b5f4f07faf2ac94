// Stand-in for the platform namespace Ufida.T.EAP.Messaging.Sender, which 050 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Messaging.Sender
{
    internal static class NamespaceNote
    {
    }
}
