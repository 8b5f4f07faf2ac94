// Stand-in for the platform's user-defined archive service interface (Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService).
namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public interface IUserDefineArticleService
    {
        /// <summary>The archive entry of that DTO type (by name) and id; null when there is none.</summary>
        Ufida.T.EAP.Domains.DTO GetInstanceById(string dtoName, object id);
        void Delete(string dtoName, Ufida.T.EAP.Domains.DTO dto);
        /// <summary>A new entry of that DTO type (by name), with a new id; null when there is no such type.</summary>
        Ufida.T.EAP.Domains.DTO GetInstance(string dtoName);
        /// <summary>Saves the entry by its status (New inserts, else updates).</summary>
        void Save(string dtoName, Ufida.T.EAP.Domains.DTO dto);
    }
}
