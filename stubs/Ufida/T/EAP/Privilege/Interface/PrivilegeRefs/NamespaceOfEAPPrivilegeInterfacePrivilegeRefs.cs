// Stand-in for the platform namespace Ufida.T.EAP.Privilege.Interface.PrivilegeRefs, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.Privilege.Interface.PrivilegeRefs
{
    public static class NamespaceOfEAPPrivilegeInterfacePrivilegeRefs
    {
    }
}
