// Stand-in for the platform namespace Ufida.T.SM.IVUap.Temp, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SM.IVUap.Temp
{
    public static class NamespaceOfSMIVUapTemp
    {
    }
}
