// Stand-in for the platform's person archive service (implements Ufida.T.AA.Interface.IPersonService): persons are rows of aa_person.
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public class PersonService : IPersonService
    {
        public System.Collections.IList FindList(string where)
        {
            return new NewDTOPersister().Search(new Ufida.T.AA.DTO.PersonDTO(), new OqlCommand { WhereOql = where });
        }
    }
}
