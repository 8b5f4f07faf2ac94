// Stand-in for the platform namespace Ufida.T.SCM.Base.Entity, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.SCM.Base.Entity
{
    public static class NamespaceOfSCMBaseEntity
    {
    }
}
