/*
 * Deletes the metadata attached to one menu, with each kind of metadata switched on or off by a
 * boolean flag on the posted CreateNewDTO. The constructor resolves a chain of records: the menu
 * by code, its view sets by menu ID, the voucher named by the view-set item "templateName", and
 * the data entity named by that voucher's DtoName. Each step is skipped when the previous one
 * found nothing. DeleteMD then tests the flags in a fixed order and calls the matching helper.
 * Each helper returns quietly when its target is absent. Search and column-set targets are located
 * at delete time from view-set item values. Names are placed in SQL where-strings through
 * EscapeSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    public class DeleteMetaData
    {
        /// <summary>
        /// 元数据界面采集的DTO
        /// </summary>
        private CreateNewDTO _dto = null;

        /// <summary>
        /// 菜单Id
        /// </summary>
        private string _menuCode = string.Empty;

        /// <summary>
        /// 菜单DTO
        /// </summary>
        private MenuInfoDTO _menuDto = null;

        /// <summary>
        /// 菜单的ViewSet
        /// </summary>
        private System.Collections.IList _vsDtoLst = null;

        /// <summary>
        /// 单据名称
        /// </summary>
        private VoucherInfo _vouInfo = null;

        /// <summary>
        /// 数据实体
        /// </summary>
        private DTOObjDTO _entityDto = null;

        /// <summary>
        /// 构造函数：传递菜单Id和数据界面值对象DTO
        /// </summary>
        /// <param name="menuCode"></param>
        public DeleteMetaData(string menuCode, CreateNewDTO dto)
        {
            _menuCode = menuCode;
            _dto = dto;
            // All lookups happen here, at construction, so DeleteMD works on records captured
            // before any deletion starts.
            Init();
        }

        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 引用数据库服务，获取具体信息：其中包括数据实体，查询方案，默认单据
        /// </summary>
        private void Init()
        {
            //获取菜单
            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // The count is passed by reference as the services require, and its value is not used
            // afterwards.
            int count = 0;
            _menuDto = menuService.FindFirst(ref count, new MenuInfoDTO(), " Code='" + EscapeSql(_menuCode) + "'", 0);
            //获取菜单对应的界面设置值（若没有菜单情况，不能获取界面设置值）
            if (_menuDto != null)
            {
                IViewSetService iViewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
                // This is reached only when a menu was found. Otherwise _vsDtoLst stays null, and
                // every view-set based lookup below returns empty.
                _vsDtoLst = iViewSetService.FindListWithLevel("*", " IDMenu='" + _menuDto.ID + "'", 3);

            }
            //获取单据相关信息
            string vouTemplateName = GetViewSetItemValue("templateName");
            // Without a templateName item no voucher is loaded, and therefore no data entity is
            // loaded either.
            if (!string.IsNullOrEmpty(vouTemplateName))
            {
                IVoucherService iVouService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                _vouInfo = iVouService.FindFirst(ref count, new VoucherInfo(), "Name='" + EscapeSql(vouTemplateName) + "'", 0) as VoucherInfo;
            }

            if (_vouInfo != null)
            {
                //获取数据实体,默认情况下要获取数据实体
                IDTOObjService dtoService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
                _entityDto = dtoService.FindFirst(ref count, new DTOObjDTO(), "Name='" + EscapeSql(_vouInfo.DtoName) + "'", 0) as DTOObjDTO;
            }
        }

        /// <summary>
        /// 获取界面值中的元数据参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetViewSetItemValue(string key)
        {
            // Returns the first item whose name matches the key, ignoring letter case, scanning
            // view sets and their items in list order. If several items share a name, only the
            // first value counts. It returns empty when nothing matches.
            if (_vsDtoLst == null || _vsDtoLst.Count == 0)
                return string.Empty;
            foreach (ViewSetDTO vsDto in _vsDtoLst)
            {
                foreach (ViewSetItemDTO vsItemDto in vsDto.ViewSetItemDTOs)
                {
                    if (vsItemDto.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return vsItemDto.ParameterValue;
                    }
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// 获取界面值中满足特定参数的一组值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private List<string> GetViewSetItemValues(string key)
        {
            // Collects every distinct matching value in the order found. For example, items with
            // values "A", "B", "A" yield ["A", "B"].
            List<string> lstValue = new List<string>();
            if (_vsDtoLst == null || _vsDtoLst.Count == 0)
                return lstValue;
            foreach (ViewSetDTO vsDto in _vsDtoLst)
            {
                foreach (ViewSetItemDTO vsItemDto in vsDto.ViewSetItemDTOs)
                {
                    if (vsItemDto.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase) && !lstValue.Contains(vsItemDto.ParameterValue))
                    {
                        lstValue.Add(vsItemDto.ParameterValue);
                    }
                }
            }
            return lstValue;
        }


        /// <summary>
        /// 获取DTO的属性,获取DTO属性，用于判断该属性是否需要删除操作
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool GetPropertyValue(string propertyName)
        {
            // The declared field wins and the dynamic field is the fallback. A missing flag means
            // false. A non-boolean value makes the cast below throw.
            object fieldValue = null;
            if (_dto.GetFieldValue(propertyName) != null)
                fieldValue = _dto.GetFieldValue(propertyName);
            else
                fieldValue = _dto.GetDynamicFieldValue(propertyName);
            if (fieldValue == null)
                return false;
            return (bool)fieldValue;
        }

        /// <summary>
        /// 删除菜单DTO
        /// </summary>
        private void DeleteMenuDto()
        {
            if (_menuDto == null)
                return;
            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            menuService.Delete(_menuDto);
        }

        /// <summary>
        /// 删除查询方案Dto
        /// </summary>
        private void DeleteSearchDto()
        {
            // For each distinct search name, the search info is deleted first and then every
            // search plan with that name. When no search info is found, the plans for that name
            // are left untouched.
            List<string> searchNameLst = GetViewSetItemValues("searchName");
            foreach (string searchName in searchNameLst)
            {
                ISearchInfoService searchService = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
                ISearchPlanInfoService searchPlanService = ServiceFactory.getService(typeof(ISearchPlanInfoService)) as ISearchPlanInfoService;
                int count = 0;
                SearchInfoAA searchDTO = searchService.FindFirst(ref count, new SearchInfoAA(), "Name='" + EscapeSql(searchName) + "'", 0);
                if (searchDTO == null)
                    continue;
                searchService.Delete(searchDTO);
                System.Collections.IList searchPlanLst = searchPlanService.FindList("*", " searchName='" + EscapeSql(searchName) + "'");
                if (searchPlanLst == null || searchPlanLst.Count == 0)
                    continue;
                foreach (SearchPlanInfoAA spDto in searchPlanLst)
                {
                    searchPlanService.Delete(spDto);
                }
            }
        }


        /// <summary>
        /// 删除数据实体
        /// </summary>
        private void DeleteEntityDto()
        {
            if (_entityDto == null)
                return;
            IDTOObjService dtoObjService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            dtoObjService.Delete(_entityDto);
        }

        /// <summary>
        /// 删除列表方案
        /// </summary>
        private void DeleteColumnSetDto()
        {
            // Only the first columnsetName value is used, and only the first solution with that
            // name is deleted.
            string columnSetName = GetViewSetItemValue("columnsetName");
            if (string.IsNullOrEmpty(columnSetName))
                return;
            IColumnSetSolutionService columnSetService = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
            int count = 0;
            ColumnSetSolutionDTO columnSetDto = columnSetService.FindFirst(ref count, new ColumnSetSolutionDTO(), "Name='" + EscapeSql(columnSetName) + "'", 0);
            if (columnSetDto == null)
                return;
            columnSetService.Delete(columnSetDto);
        }

        /// <summary>
        /// 删除单据DTO
        /// </summary>
        private void DeleteVoucherDto()
        {
            if (_vouInfo == null)
                return;
            IVoucherService vouService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            vouService.Delete(_vouInfo);
        }

        /// <summary>
        /// 删除界面设置
        /// </summary>
        private void DeleteViewSetDto()
        {
            if (_vsDtoLst == null || _vsDtoLst.Count == 0)
                return;
            IViewSetService vsService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            // Deletes every view set loaded for the menu at construction.
            foreach (ViewSetDTO vsDto in _vsDtoLst)
                vsService.Delete(vsDto);
        }


        /// <summary>
        /// 删除授权定义
        /// </summary>
        private void DeletePrivilegeDto()
        {
            if (_menuDto == null)
                return;
            IMenuTreeRelationService mtrService = ServiceFactory.getService(typeof(IMenuTreeRelationService)) as IMenuTreeRelationService;
            int count = 0;
            // Matches the relation by menu code and deletes only the first relation found.
            MenuTreeRelationDTO mtrDto = mtrService.FindFirst(ref count, new MenuTreeRelationDTO(), " MenuCode='" + EscapeSql(_menuDto.Code) + "'", 2);
            if (mtrDto == null)
                return;

            mtrService.Delete(mtrDto);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        private void DeleteToolBarDto()
        {
            if (_menuDto == null)
                return;
            IBusOperationMainService bomService = ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
            // Deletes every business operation row for the menu whose ViewType is one of the two
            // listed IDs. Rows with any other view type are kept.
            System.Collections.IList bomLst = bomService.FindList("*", " idMenu='" + _menuDto.ID + "' and ViewType in ('10CBC494-559A-4C38-97E9-CC8523FB906A','E9E4A568-D220-4860-819F-A467337C0EF2')");
            if (bomLst == null || bomLst.Count == 0)
                return;
            foreach (BusOperationMainDTO bomDto in bomLst)
            {
                bomService.Delete(bomDto);
            }
        }

        /// <summary>
        /// 逐一删除元数据
        /// </summary>
        public void DeleteMD()
        {
            // The menu may be deleted first because later helpers use the menu, view sets, voucher
            // and entity already cached in memory, not fresh queries by menu code. Only the search
            // and column-set helpers query again, by names taken from the cached view sets.
            if (GetPropertyValue("MenuMD"))
            {
                DeleteMenuDto();
            }
            if (GetPropertyValue("ToolBarMD"))
            {
                DeleteToolBarDto();
            }
            if (GetPropertyValue("EntityMD"))
            {
                DeleteEntityDto();
            }
            if (GetPropertyValue("VoucherMD"))
            {
                DeleteVoucherDto();
            }
            if (GetPropertyValue("ViewSetMD"))
            {
                DeleteViewSetDto();
            }
            if (GetPropertyValue("SearchMD"))
            {
                DeleteSearchDto();
            }
            if (GetPropertyValue("ColumnSetMD"))
            {
                DeleteColumnSetDto();
            }
            if (GetPropertyValue("RefSetMD"))
            {
            }
            if (GetPropertyValue("AuthMD"))
            {
                DeletePrivilegeDto();
            }
        }
    }
}
