// Stand-in for the platform's archive lookup (implements Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService): an entry of
// an archive DTO type (found by its name among the platform's DTO types) read, made and saved through the persister stand-in.
using System;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public class UserDefineArticleService : IUserDefineArticleService
    {
        public Ufida.T.EAP.Domains.DTO GetInstanceById(string dtoName, object id)
        {
            Ufida.T.EAP.Domains.DTO dto = GetInstance(dtoName);
            return dto == null || id == null ? null : new NewDTOPersister().SearchByID(dto, id.ToString());
        }

        /// <summary>Deletes the entry through the persister stand-in.</summary>
        public void Delete(string dtoName, Ufida.T.EAP.Domains.DTO dto)
        {
            new NewDTOPersister().Delete(dto);
        }

        public Ufida.T.EAP.Domains.DTO GetInstance(string dtoName)
        {
            Type type = typeof(UserDefineArticleService).Assembly.GetTypes().FirstOrDefault(t => t.Name == dtoName && typeof(Ufida.T.EAP.Domains.DTO).IsAssignableFrom(t));
            if (type == null)
                return null;
            var dto = (Ufida.T.EAP.Domains.DTO)Activator.CreateInstance(type);
            dto.ID = Guid.NewGuid().ToString();
            dto.Status = DTOStatus.New;
            return dto;
        }

        public void Save(string dtoName, Ufida.T.EAP.Domains.DTO dto)
        {
            if (dto.Status == DTOStatus.New)
                new NewDTOPersister().Create(dto);
            else
                new NewDTOPersister().Update(dto);
        }
    }
}
