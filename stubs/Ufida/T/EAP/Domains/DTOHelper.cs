// Stand-in for the platform's DTO metadata helper (Ufida.T.EAP.Domains.DTOHelper): the dictionary code of a relation type.
namespace Ufida.T.EAP.Domains
{
    public static class DTOHelper
    {
        public static int getDictRelationTypeByType(RelationType type)
        {
            return (int)type;
        }
    }
}
