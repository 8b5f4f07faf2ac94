// Stand-in for the platform's user-defined archive import/export service interface (Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleIOService).
namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public interface IUserDefineArticleIOService
    {
        bool IsUserDefineArticleUsed();
    }
}
