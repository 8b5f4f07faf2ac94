// Stand-in for the platform's user-defined archive service interface (Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService).
namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public interface IUserDefineArticleService
    {
        /// <summary>The archive entry of that DTO type (by name) and id; null when there is none.</summary>
        Ufida.T.EAP.Domains.DTO GetInstanceById(string dtoName, object id);
        void Delete(string dtoName, Ufida.T.EAP.Domains.DTO dto);
    }
}
