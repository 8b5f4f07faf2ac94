// Stand-in for the platform namespace Ufida.T.EAP.MetaData (029 imports it, none of its types called; it differs from Ufida.T.EAP.Metadata only
// in case, so its note is kept in that folder): it holds no public type.
namespace Ufida.T.EAP.MetaData
{
    internal static class NamespaceNote
    {
    }
}
