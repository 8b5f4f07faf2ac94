/*
 * Guards records that tie a menu to a view type. Create and update run Validate and
 * Utility.ProcessCustomerDevelopFlag, then reject the DTO when another record already has the same
 * idmenu and viewType pair; all of this happens before the base hook. Delete applies the flag only
 * after the base hook.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.BusinessApplication.DTOSetting;
using Ufida.T.BAP.BusinessApplication.BizAccOption;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
namespace Ufida.T.IDE.BE
{
    public class BusOperationMainBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.BusOperationMainDTO>
    {
        protected override void Validate()
        {
            base.Validate();
            Utility.ProcessCustomerDevelopFlag(this.DTO);

        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);                    
        }


        protected override void OnCreating()
        {
            Validate();
            
            var optionService = ServiceFactory.getService<IAccountOptionService>();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            OqlCommand cm = new OqlCommand();
            cm.OPathStr = "idmenu,viewType";
            // OPathStr names both fields so they are checked as one pair; a true result means a
            // match exists and raises the BusinessException saying menu and view type must be
            // unique.
            bool ishas = new NewDTOPersister().CheckUnqueForCreate(this.DTO, cm);
            if (ishas ==true) throw new BusinessException("", new Exception("所属菜单、视图类型必须唯一！"));


            base.OnCreating();
        }

        protected override void OnUpdating()
        {
            Validate();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            OqlCommand cm = new OqlCommand();
            cm.OPathStr = "idmenu,viewType";
            // CheckUnqueForUpdate is the update-time form of the same pair check.
            bool ishas = new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cm);
            if (ishas == true) throw new BusinessException("", new Exception("所属菜单、视图类型必须唯一！"));
            base.OnUpdating();
        }
       
    }
}
