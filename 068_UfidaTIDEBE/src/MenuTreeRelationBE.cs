/*
 * Applies Utility.ProcessCustomerDevelopFlag to menu-tree relation DTOs on create, update and
 * delete. Each hook first runs its base hook and then applies the flag to this.DTO, so the base
 * hook sees the DTO before the flag is applied.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.BizAccOption;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BE
{
    public class MenuTreeRelationBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.MenuTreeRelationDTO>
    {
        protected override void OnCreating()
        {
            base.OnCreating();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }
        protected override void OnUpdating()
        {
            base.OnUpdating();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }
        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
           
        }
    }
}
