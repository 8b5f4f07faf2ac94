// Stand-in implementation of the shared retail archive service (ICommon): a reference of a DTO that holds only the id of an archive
// (a DTO of a type the persister keeps) is filled from that archive's row (its code, name, ...).
using System.Collections.Generic;
using System.Reflection;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.Interface
{
    public class CommonService : ICommon
    {
        public void SyncReferenceProperty(IList<Ufida.T.EAP.Domains.DTO> dtos)
        {
            foreach (Ufida.T.EAP.Domains.DTO dto in dtos)
                foreach (PropertyInfo property in dto.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    Ufida.T.EAP.Domains.DTO reference = property.CanWrite && typeof(Ufida.T.EAP.Domains.DTO).IsAssignableFrom(property.PropertyType) ? property.GetValue(dto, null) as Ufida.T.EAP.Domains.DTO : null;
                    if (reference != null && reference.ID != null && DTOTables.TableOfName(property.PropertyType.Name) != null)
                        property.SetValue(dto, NewDTOPersister.FindById(property.PropertyType, reference.ID, 1), null);
                }
        }
    }
}
