// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.Message, which 050 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.DataStruct.Message
{
    internal static class NamespaceNote
    {
    }
}
