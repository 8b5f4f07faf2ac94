// Stand-in for the platform's origin flag of a metadata row (Ufida.T.EAP.MetaInfo.TFlag): Default (1) marks the product's own rows.
namespace Ufida.T.EAP.MetaInfo
{
    public enum TFlag
    {
        Default = 1
    }
}
