// Stand-in for the platform namespace Ufida.T.BAP.Web.Base.Event, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.BAP.Web.Base.Event
{
    public static class NamespaceOfBAPWebBaseEvent
    {
    }
}
