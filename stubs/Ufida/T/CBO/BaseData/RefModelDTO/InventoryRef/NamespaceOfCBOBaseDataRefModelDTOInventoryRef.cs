// Stand-in for the platform namespace Ufida.T.CBO.BaseData.RefModelDTO.InventoryRef, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.CBO.BaseData.RefModelDTO.InventoryRef
{
    public static class NamespaceOfCBOBaseDataRefModelDTOInventoryRef
    {
    }
}
