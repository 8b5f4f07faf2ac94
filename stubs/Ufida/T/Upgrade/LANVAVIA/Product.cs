// Stand-in for the platform's product of an installation (Ufida.T.Upgrade.LANVAVIA.Product): which edition an account set belongs to.
namespace Ufida.T.Upgrade.LANVAVIA
{
    public enum Product
    {
        None,
        CGT,
        GMT,
        YWT,
        CWTPOP,
        CWTPro,
        YYTForControl
    }
}
