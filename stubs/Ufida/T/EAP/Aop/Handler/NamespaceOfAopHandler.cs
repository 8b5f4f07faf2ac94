// Stand-in for the platform namespace Ufida.T.EAP.Aop.Handler, which 095 imports without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.Aop.Handler
{
    public static class NamespaceOfAopHandler
    {
    }
}
