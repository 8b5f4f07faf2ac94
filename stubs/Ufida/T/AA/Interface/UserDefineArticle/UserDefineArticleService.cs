// Stand-in for the platform's archive lookup (implements Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService): an entry of
// an archive DTO type (found by its name among the platform's DTO types) read through the persister stand-in.
using System;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public class UserDefineArticleService : IUserDefineArticleService
    {
        public Ufida.T.EAP.Domains.DTO GetInstanceById(string dtoName, object id)
        {
            Type type = typeof(UserDefineArticleService).Assembly.GetTypes().FirstOrDefault(t => t.Name == dtoName && typeof(Ufida.T.EAP.Domains.DTO).IsAssignableFrom(t));
            if (type == null || id == null)
                return null;
            return new NewDTOPersister().SearchByID((Ufida.T.EAP.Domains.DTO)Activator.CreateInstance(type), id.ToString());
        }

        /// <summary>Deletes the entry through the persister stand-in.</summary>
        public void Delete(string dtoName, Ufida.T.EAP.Domains.DTO dto)
        {
            new NewDTOPersister().Delete(dto);
        }
    }
}
