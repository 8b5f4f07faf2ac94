// Stand-in for the platform's print-count contract (Ufida.T.BAP.Base.IPrintCount<T>); the IDE services call none of its members.
namespace Ufida.T.BAP.Base
{
    public interface IPrintCount<T>
    {
    }
}
