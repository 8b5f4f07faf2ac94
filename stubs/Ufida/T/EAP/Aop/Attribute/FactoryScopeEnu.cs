// Stand-in for the platform's component scope (Ufida.T.EAP.Aop.Attribute.FactoryScopeEnu): shared or a new instance each time.
namespace Ufida.T.EAP.Aop.Attribute
{
    public enum FactoryScopeEnu
    {
        Share,
        NoShare
    }
}
