// Stand-in for the platform's build information service interface (Ufida.T.SM.Interface.ICompileInfo).
namespace Ufida.T.SM.Interface
{
    public interface ICompileInfo
    {
        CompileInfoDTO GetCompileInfo();
    }
}
