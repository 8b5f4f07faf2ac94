// Stand-in for the platform namespace Ufida.T.SM.DataMigrateImport, which 064 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.SM.DataMigrateImport
{
    internal static class NamespaceNote
    {
    }
}
