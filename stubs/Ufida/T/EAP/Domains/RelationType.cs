// Stand-in for the platform's kinds of DTO relation (Ufida.T.EAP.Domains.RelationType), by their codes in eap_dtorelation.relationtype:
// Combination is 0, the code that 088's dictionary writes for the relation of a reference property (a tree's parent, an archive's
// class tree), which the wizard's copy of a tree looks for; archive-to-class.
namespace Ufida.T.EAP.Domains
{
    public enum RelationType
    {
        Combination = 0,
        Bse2ClassType = 2
    }
}
