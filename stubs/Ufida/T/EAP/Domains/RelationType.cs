// Stand-in for the platform's kinds of DTO relation (Ufida.T.EAP.Domains.RelationType): master-detail and archive-to-class.
namespace Ufida.T.EAP.Domains
{
    public enum RelationType
    {
        Combination = 1,
        Bse2ClassType = 2
    }
}
