/*
 * Thin wrapper around IIDEMenuService, resolved once per instance when the field initializes. It
 * offers lookup by where-clause or by ID, listing, creation and deletion of menu DTOs.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    public class MenuInfoDTOOperator
    {
        private IIDEMenuService svc = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
        public MenuInfoDTO GetMenuInfoDto(string whereSql)
        {
            int count = 0;
            // whereSql is passed through as it is, so callers must quote and escape any values
            // they embed, as BaseCreateOperate does with EscapeSql.
            MenuInfoDTO obj = svc.FindFirst(ref count, new MenuInfoDTO(), whereSql, 0);
            return obj;
        }

        public MenuInfoDTO GetMenuInfoDtoById(object id)
        {
            return svc.FindById(id);
        }

        public void CreateMenuInfo(MenuInfoDTO dto)
        {
            IAccountOptionService aos = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // When the account option AllowCustomerDevelop is true, TFlag is set to 0 before
            // saving. Otherwise the DTO keeps the TFlag it already had.
            bool allowCustomerDevelop = (bool)aos.GetAccValue(typeof(bool), "AllowCustomerDevelop");
            if (allowCustomerDevelop)
                dto.TFlag = 0;
            svc.Create(dto);
        }

        public System.Collections.IList FindMenuInfoDtoList(string whereSql)
        {
            return svc.FindList("", whereSql);
        }

        public void DeleteMenuInfo(MenuInfoDTO dto)
        {
            svc.Delete(dto);
        }
    }
}
