// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.Base.UserProfile, which 037 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.LANVAVIA.Base.UserProfile
{
    internal static class NamespaceNote
    {
    }
}
