// Stand-in for the platform's user-defined archive service interface (Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService).
namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public interface IUserDefineArticleService
    {
    }
}
