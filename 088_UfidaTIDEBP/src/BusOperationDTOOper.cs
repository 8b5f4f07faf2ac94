/*
 * Creates business-operation records for a menu by copying template records chosen by the menu's
 * request type. CreateByDtoInfo drives the run. It loads the menu and the templates into fields,
 * validates the inputs, and stops for any type other than report, base info or voucher. It then
 * clones each template, rewrites the clones' IDs, codes and links to the menu and DTO, and saves
 * each clone through the main service. The lists are appended to and never cleared, so a second
 * call on the same instance adds to the entries from the first run.
 */
using Ufida.T.EAP.MetaInfo;
using System.Collections.Generic;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using System;
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 元数据业务DTO操作
    /// </summary>
    public class BusOperationDTOOper
    {
        /// <summary>
        /// Set by the constructor; its Name becomes SourceKey on every cloned child row.
        /// </summary>
        DTOObjDTO _dtoInfo = null;
        string _menuCode = string.Empty;
        string _menuType = RequestSourceType.BaseInfo;
        string _archtypecode = string.Empty;
        /// <summary>
        /// Loaded by InitMenuDtoVariable; its Code, Name and ID are copied onto every clone, which
        /// is why CheckBefore rejects a null value.
        /// </summary>
        MenuInfoDTO _menuDto = null;
        /// <summary>
        /// Template main records fetched by code; they are read only as the source for cloning.
        /// </summary>
        List<BusOperationMainDTO> _busMainTemplateDtoLst =new List<BusOperationMainDTO>();
        /// <summary>
        /// Clones built from the templates; NewBusMainDtoLst exposes them after CreateByDtoInfo.
        /// </summary>
        List<BusOperationMainDTO> _newBusMainDtoLst = new List<BusOperationMainDTO>();
                 
        public BusOperationDTOOper(string menuCode, string menuType, DTOObjDTO dtoInfo, string archTypeCode)
        {
            this._menuCode = menuCode;
            this._menuType = menuType;
            this._dtoInfo = dtoInfo;
            this._archtypecode = archTypeCode;
        }

        /// <summary>
        /// 根据DTO信息创建
        /// </summary>
        public void CreateByDtoInfo()
        {
            // Loading runs before validation, so an empty menu code still reaches the menu query
            // as code='' before CheckBefore rejects it; CheckBefore also needs _menuDto to be
            // loaded first.
            InitVariables();
            CheckBefore();

            // Unknown menu types return here with nothing created; for them GetTemplateNames also
            // yields no names.
            if (!IsCreateBusOperation())
                return;

            // Cloning, rewriting and saving must run in this order: the rewrite works on the
            // clones, and the save sends the rewritten values.
            InitnewBusMainDtoLstVariable();
            ModifyNewBusMainDtoLst();
            SaveBusOperationMainDTO();
        }

        private void CheckBefore()
        {
            if (string.IsNullOrEmpty(this._menuCode))
                throw new Exception("_menuCode为空");
            if (string.IsNullOrEmpty(this._menuType))
                throw new Exception("_menuType为空");
            if (this._dtoInfo == null)
                throw new Exception("_dtoInfo为空");
            if (this._menuDto == null)
                throw new Exception("根据menuCode：" + this._menuCode + "找不到MenuDto");
        }

        private bool IsCreateBusOperation()
        {
            if (this._menuType != RequestSourceType.Report
                        && this._menuType != RequestSourceType.BaseInfo
                        && this._menuType != RequestSourceType.Voucher)
            {
                return false;
            }
            return true;
        }
        
        #region  初始化Variables

        private void InitVariables()
        {
            InitMenuDtoVariable();
            InitOperationMainTemplateDtoVariable();
        }

        private void InitMenuDtoVariable()
        {
            int recordCount = 0;
            IIDEMenuService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService; 
            // Takes the first menu whose code equals _menuCode; recordCount is only a required ref
            // argument and is not read afterwards.
            _menuDto = service.FindFirst(ref recordCount, new MenuInfoDTO(), "code='" + SqlText(this._menuCode) + "'");

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one SQL string literal, e.g. ab'c
        /// becomes ab''c; null passes through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void InitOperationMainTemplateDtoVariable()
        {
            int recordCount = 0;
            List<string> templateNames = GetTemplateNames();
            IBusOperationMainService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
            // One lookup per template name, appended in the order GetTemplateNames returns, so the
            // clones keep that order too.
            foreach (string code in templateNames)
            {
                _busMainTemplateDtoLst.Add(
                    service.FindFirst(ref recordCount, new BusOperationMainDTO(), "code='" + code + "'"));
            }
        }

        private List<string> GetTemplateNames()
        {
            List<string> templateNames = new List<string>();
            // Example: base info with archive type EDITLIST gives one template, other base info
            // gives two (card and list), voucher gives two, report gives one, and any other type
            // gives none.
            switch (this._menuType)
            {
                case RequestSourceType.BaseInfo:
                    if (this._archtypecode == RequestSourceType.EDITLIST)
                    {
                        templateNames.Add("baseInfoEditList");
                    }
                    else
                    {
                        templateNames.Add("baseInfoCardView");
                        templateNames.Add("baseInfoListView");
                    }
                    break;
                case RequestSourceType.Voucher:
                    templateNames.Add("voucherView");
                    templateNames.Add("voucherListView");
                    break;
                case RequestSourceType.Report:
                    templateNames.Add("reportview");
                    break;
            }
            return templateNames;
        }

        #endregion

        public List<BusOperationMainDTO> NewBusMainDtoLst
        {
            get { return _newBusMainDtoLst; }
        }
        #region 初始化newBusDtoLst中的元素，根据dtoInfo计算

        private void InitnewBusMainDtoLstVariable()
        {
            BusOperationMainDTO newBusMainDto;
            foreach (BusOperationMainDTO dto in this._busMainTemplateDtoLst)
            {

                // The clone, not the stored template, is the object that receives new IDs and menu
                // values below.
                newBusMainDto = dto.Clone() as BusOperationMainDTO;
                this._newBusMainDtoLst.Add(newBusMainDto);
            }
      
        }

        private void ModifyNewBusMainDtoLst()
        {
            foreach (BusOperationMainDTO mainDto in this._newBusMainDtoLst)
            {
                // The main record must get its new ID first, because ModifyNewBusDto copies
                // mainDto.ID into each child's Idbusoperationmain.
                ModifyNewBusMainDto(mainDto);
                ModifyNewBusDto(mainDto);
            }

        }
        private void ModifyNewBusMainDto(BusOperationMainDTO mainDto)
        {
            // Marked New with a fresh ID so saving creates a separate record from the template's;
            // code, name and menu link come from the loaded menu.
            mainDto.Status = DTOStatus.New;
            mainDto.ID = ObjectID.NewObjectID();
            mainDto.Code = this._menuDto.Code;
            mainDto.Name = this._menuDto.Name;
            mainDto.IdMenu = this._menuDto.ID;
        }

        private void ModifyNewBusDto(BusOperationMainDTO mainDto)
        {
            // IDs are rewritten before the loop, so each child's parent link already points at a
            // new ID.
            ModifyNewBusDto_IdAndParentId(mainDto);

            foreach (BusOperationDTO dto in mainDto.BusOperationDTOs)
            {           
                dto.Status = DTOStatus.New;
                dto.Idbusoperationmain = mainDto.ID;
                dto.SourceKey = this._dtoInfo.Name;
                dto.Code = this._menuDto.Code;
                switch (this._menuType)
                {
                    case RequestSourceType.BaseInfo:
                        ModifyNewBusDto_Archive(dto);
                        break;
                    case RequestSourceType.Voucher:
                        ModifyNewBusDto_Voucher(dto);
                        break;
                    case RequestSourceType.Report:
                        ModifyNewBusDto_Report(dto);
                        break;
                }
               
            }
        }

        /// <summary>
        /// 重新生成Id,和ParentId属性
        /// </summary>
        /// <param name="mainDto"></param>
        private void ModifyNewBusDto_IdAndParentId(BusOperationMainDTO mainDto)
        {
            // Maps each old parent ID string to the new ID given to that parent row.
            Dictionary<string, Object> dic = new Dictionary<string, Object>();

            // First pass: collect each distinct, non-empty ParentID as a key with no new value
            // yet.
            foreach (BusOperationDTO m in mainDto.BusOperationDTOs)
            {
                if (m.ParentID == null)
                    continue;
                if (string.IsNullOrEmpty(m.ParentID.ToString()))
                    continue;
                if (dic.ContainsKey(m.ParentID.ToString()))
                    continue;
                dic.Add(m.ParentID.ToString(), null);
                
            }
            // Second pass: give every row a fresh ID and, when its old ID is a known parent key,
            // store the new ID under that key.
            foreach (BusOperationDTO m in mainDto.BusOperationDTOs)
            {

                string oldId = m.ID.ToString();
                Guid newId = ObjectID.NewObjectID();
                if (dic.ContainsKey(oldId))
                {
                    dic[oldId] = newId;

                }
                m.ID = newId;
            }

            // Third pass: replace each parent reference with the mapped new ID. Example: rows A
            // (id a) and B (parent a) get new IDs x and y, the map holds a→x, so B's ParentID
            // becomes x. A parent key with no matching row keeps its null value, so that child's
            // ParentID becomes null.
            foreach (BusOperationDTO m in mainDto.BusOperationDTOs)
            {
                if (m.ParentID != null && !string.IsNullOrEmpty(m.ParentID.ToString()))
                    m.ParentID = dic[m.ParentID.ToString()];
            }
        }

        private void ModifyNewBusDto_Archive(BusOperationDTO dto)
        {

        }
        private void ModifyNewBusDto_Voucher(BusOperationDTO dto)
        {

        }
        private void ModifyNewBusDto_Report(BusOperationDTO dto)
        {

        }
        #endregion
        #region 保存MainDto和BusOperationDTOs
        /// <summary>
        /// Creates each rewritten main record through the main service, in list order.
        /// </summary>
        private void SaveBusOperationMainDTO()
        {
            IBusOperationMainService mainService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
            foreach (BusOperationMainDTO mainDto in this._newBusMainDtoLst)
            {
                mainService.Create(mainDto);
            }           
        }
        /// <summary>
        /// Creates every child row of every clone through the child service, one call per row.
        /// </summary>
        private void SaveBusOperationDTOs()
        {
            IBusOperationService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationService)) as IBusOperationService;
            foreach (BusOperationMainDTO mainDto in this._newBusMainDtoLst)
            {
                foreach (BusOperationDTO dto in mainDto.BusOperationDTOs)
                {
                    service.Create(dto);
                }
            }
        }
        #endregion

    }

}
