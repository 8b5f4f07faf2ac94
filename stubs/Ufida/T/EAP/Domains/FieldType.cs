// Stand-in for the platform's DTO property types (Ufida.T.EAP.Domains.FieldType).
namespace Ufida.T.EAP.Domains
{
    public enum FieldType
    {
        String,
        Int,
        Decimal,
        Double,
        Boolean,
        Date,
        DateTime,
        Enum,
        Obj,
        DTO,
        DTOCollection,
        List,
        SubTable
    }
}
