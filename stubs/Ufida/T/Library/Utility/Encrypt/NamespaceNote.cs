// Stand-in for the platform namespace Ufida.T.Library.Utility.Encrypt, which 054 VersionUpgrade imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.Library.Utility.Encrypt
{
    internal static class NamespaceNote
    {
    }
}
