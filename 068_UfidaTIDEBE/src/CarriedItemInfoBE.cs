/*
 * Binds the CarriedItemInfo report DTO to BusinessEntityTemplate; the Create override adds nothing
 * before calling the base Create.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.IDE.BE
{
    public class CarriedItemInfoBE : BusinessEntityTemplate<Ufida.T.EAP.Report.DTO.CarriedItemInfo>
    {
        public override Ufida.T.EAP.Report.DTO.CarriedItemInfo Create(Ufida.T.EAP.Report.DTO.CarriedItemInfo dto)
        {
           
            return base.Create(dto);
        }
    }
}
