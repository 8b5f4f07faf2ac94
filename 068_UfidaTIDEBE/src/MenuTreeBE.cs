/*
 * Applies Utility.ProcessCustomerDevelopFlag to menu-tree DTOs on create, update and delete. In
 * each hook the base hook runs first and the flag is applied to this.DTO afterward, so the base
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
    public class MenuTreeBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.MenuTreeDTO>
    {
        
        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }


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
    }
}
