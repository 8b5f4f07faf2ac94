/*
 * Adds, updates and deletes voucher head fields and detail-table columns, and repeats each change
 * in two dependent stores: the voucher's search items and its column set. Each call builds a
 * VoucherCUDContext. It resolves the voucher, its menu, the menu's view sets, the search and
 * column-set names, the main DTO and the name of the detail DTO's link back to it, and throws if a
 * required piece is missing. A VoucherCUD subclass then writes the field or column through its own
 * service and mirrors the change using names from that context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Kernal;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using Ufida.T.EAP.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.IDE.Impl;
using Ufida.T.Rbac.BE;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// Every method builds a fresh context per call, so nothing is cached between calls; the return
    /// value is always true, and any failure surfaces as an exception from the context or the
    /// operation.
    /// </summary>
    public class ArchBP : IArchService
    {
        /// <summary>
        /// The context must resolve for voucherId, or its constructor throws before anything is
        /// written.
        /// </summary>
        public bool AddVoucherHeadField(string voucherId, LabelControlInfo fieldInfo)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            VoucherCUD oper = new VoucherCUDHeadField(ctx, fieldInfo);
            oper.Add();
            return true;
        }

        public bool UpdateVoucherHeadField(string voucherId, LabelControlInfo fieldInfo)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            VoucherCUD oper = new VoucherCUDHeadField(ctx, fieldInfo);
            oper.Update();
            return true;
        }

        /// <summary>
        /// Only the id is passed; the head-field operation loads the stored field for this id and
        /// voucher before deleting it.
        /// </summary>
        public bool DeleteVoucherHeadField(string voucherId, string fieldId)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            VoucherCUD oper = new VoucherCUDHeadField(ctx, fieldId);
            oper.Delete();
            return true;
        }

        public bool AddVoucherDetailField(string voucherId, string tableId, TableColumnInfo columnInfo)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            // The caller's column object is stamped with the voucher and table ids before it is
            // created, overwriting any values already set on it.
            columnInfo.VoucherID = voucherId;
            columnInfo.TableID = tableId;
            VoucherCUD oper = new VoucherCUDDetailField(ctx, columnInfo);
            oper.Add();
            return true;
        }

        public bool UpdateVoucherDetailField(string voucherId, string tableId, TableColumnInfo columnInfo)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            columnInfo.VoucherID = voucherId;
            columnInfo.TableID = tableId;
            VoucherCUD oper = new VoucherCUDDetailField(ctx, columnInfo);
            oper.Update();
            return true;
        }

        /// <summary>
        /// tableId is passed on, but the column is looked up by columnId alone when the operation
        /// is built.
        /// </summary>
        public bool DeleteVoucherDetailField(string voucherId, string tableId, string columnId)
        {
            VoucherCUDContext ctx = new VoucherCUDContext(voucherId);
            VoucherCUDDetailField oper = new VoucherCUDDetailField(ctx, tableId, columnId);
            oper.Delete();
            return true;
        }
    }

    #region ErrInfo

    /// <summary>
    /// 保存VoucherCud时操作内容及上下文内容
    /// </summary>
    public class VoucherCUDContext
    {

        #region 构造及属性
        #region voucherId
        public string VoucherId
        {
            get { return _voucherId; }
        }
        private string _voucherId = null;
        #endregion

        #region vInfo
        public VoucherInfo VInfo
        {
            get { return _vInfo; }
        }
        private VoucherInfo _vInfo = null;
        #endregion

        #region memuInfo
        public MenuInfoDTO MenuInfo
        {
            get { return _menuInfo; }
        }
        private MenuInfoDTO _menuInfo = null;
        #endregion

        #region vsDtoList
        public IList VsDtoList
        {
            get { return _vsDtoList; }
        }
        private IList _vsDtoList = null;
        #endregion

        #region objDTO
        public DTOObjDTO ObjDTO
        {
            get { return _objDTO; }
        }
        private DTOObjDTO _objDTO = null;
        #endregion

        #region searchName
        /// <summary>
        /// Empty until Init reads it from a view set item; Init throws if it is still empty, so a
        /// constructed context never has it empty.
        /// </summary>
        public string SearchName
        {
            get { return _searchName; }
        }
        private string _searchName = string.Empty;
        #endregion

        #region columnsetName
        /// <summary>
        /// Same rule as SearchName: filled by Init from a view set item and never empty once
        /// construction succeeds.
        /// </summary>
        public string ColumnSetName
        {
            get { return _columnSetName; }
        }
        private string _columnSetName = string.Empty;
        #endregion

        #region DetailDtoName
        /// <summary>
        /// DtoName of the master table chosen in Init; stays empty when the voucher has no table of
        /// type Table.
        /// </summary>
        public string DetailDtoName
        {
            get { return _detailDtoName; }
        }
        private string _detailDtoName = string.Empty;
        #endregion

        #region RelationMainName
        public string RelationMainName
        {
            get { return _relationMainName; }
        }
        /// <summary>
        /// Name of the DTO-typed property on the detail DTO that points back at the main DTO; stays
        /// empty when none is found and is then passed empty to the head-field column-set calls.
        /// </summary>
        private string _relationMainName = string.Empty;
        #endregion

        #region Constructs
        /// <summary>
        /// Loads the voucher by id and fails fast when it does not exist, before Init queries menus
        /// and view sets.
        /// </summary>
        public VoucherCUDContext(string voucherId)
        {
            _voucherId = voucherId;
            _vInfo = GetVoucherInfoById(_voucherId);
            if (_vInfo == null)
                throw new Exception("根据voucherId：" + _voucherId + "没有找到对应的VoucherInfo");
            Init();
        }

        /// <summary>
        /// Uses the given voucher without a lookup; VoucherId stays null with this constructor.
        /// </summary>
        public VoucherCUDContext(VoucherInfo vInfo)
        {
            _vInfo = vInfo;
            Init();
        }
        #endregion
        #endregion

        #region 初始化
        /// <summary>
        /// The order matters: the menu must be found before its view sets can be queried, those
        /// sets supply the search and column-set names, and the main DTO must be loaded before
        /// detail properties can be matched against its ID.
        /// </summary>
        private void Init()
        {
            _menuInfo = FindMenuDTOByVoucherID();
            if (_menuInfo == null)
                throw new Exception("根据voucherId：" + _voucherId + "没有找到对应的MenuInfoDto");
            //从菜单中找出模块显示栏目对应的的viewset
            _vsDtoList = GetViewSetDtoList("IDMenu='" + _menuInfo.ID + "'");

            // Every view set of the menu is scanned and a later match overwrites an earlier one,
            // so the last matching set supplies the value. One module id yields the search name;
            // either of two others yields the column-set name.
            foreach (ViewSetDTO setDto in _vsDtoList)
            {
                if ((setDto.IDViewModule).ToString().Equals("1647DD4E-E4D2-4B19-874D-2E853619E9A0", StringComparison.CurrentCultureIgnoreCase))
                {
                    _searchName = FindViewSetItemValue(setDto, "searchName");
                }

                if ((setDto.IDViewModule).ToString().Equals("2996A66C-92FB-42DE-96A6-0FCD3639FAA2", StringComparison.CurrentCultureIgnoreCase)
                    || (setDto.IDViewModule).ToString().Equals("302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D", StringComparison.CurrentCultureIgnoreCase))
                {
                    _columnSetName = FindViewSetItemValue(setDto, "columnSetName");
                }
            }

            if (string.IsNullOrEmpty(SearchName))
                throw new Exception("从eap_viewset中没有找到SearchName关键字对应的值");

            if (string.IsNullOrEmpty(ColumnSetName))
                throw new Exception("从eap_viewset中没有找到columnset关键字对应的值");

            _objDTO = GetDTOObj(_vInfo.DtoName);
            //主表名称
            if (_vInfo.Tables != null && _vInfo.Tables.Count > 0)
            {
                // Picks the Table-type table with the smallest TabIndex and ignores other table
                // types. Example: tables with TabIndex 3 and 1 give the one with 1.
                TableInfo masterTable = null;
                foreach (TableInfo tabInfo in _vInfo.Tables)
                {
                    if (!tabInfo.TableType.Equals("Table", StringComparison.CurrentCultureIgnoreCase))
                        continue;
                    if (masterTable == null)
                    {
                        masterTable = tabInfo;
                    }
                    else
                    {
                        // Strict comparison, so on equal TabIndex the earlier table in the list is
                        // kept.
                        if (masterTable.TabIndex > tabInfo.TabIndex)
                        {
                            masterTable = tabInfo;
                        }
                    }
                }
                if (masterTable != null)
                    _detailDtoName = masterTable.DtoName;
            }

            // Searches the detail DTO's DTO-typed properties for one whose target id equals the
            // main DTO's ID; only the first such property is used.
            if (!string.IsNullOrEmpty(_detailDtoName))
            {
                DTOObjDTO detailDtoObj = GetDTOObj(_detailDtoName);
                foreach (DTOPropertyDTO propDto in detailDtoObj.DTOPropertyDTOs)
                {
                    if (!propDto.Type.Equals("DTO", StringComparison.CurrentCultureIgnoreCase))
                        continue;
                    if (propDto.IdToDTO.Equals(_objDTO.ID))
                    {
                        _relationMainName = propDto.Name;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// 从voucherStyle得到VirwStyle的Id值
        /// (VoucherStyle)2 =&gt; VirwStyle:3A776A05-C253-4AFE-94D2-600F33D38FB9 [新模块 单据显示]
        /// (VoucherStyle)1 =&gt; VirwStyle:B6D7170F-03BA-4F94-8E2D-CA861B8D7673 [查询模块 模块显示栏目]
        /// </summary>
        /// <param name="voucherStyle">单据风格</param>
        /// <returns>VirwStyleId</returns>
        private string GetModuleIdByVoucherStyle(int voucherStyle)
        {
            // Styles 2 and 6 share one module id, and 1 and 5 share another; any other style
            // throws, which also aborts context construction.
            if (voucherStyle == 2 || voucherStyle == 6)
                return "3A776A05-C253-4AFE-94D2-600F33D38FB9";
            else if (voucherStyle == 1 || voucherStyle == 5)
                return "B6D7170F-03BA-4F94-8E2D-CA861B8D7673";
            else
                throw new Exception("voucherStyle");
        }

        /// <summary>
        /// 根据VoucherId找到对应的MenuInfoDTO
        /// </summary>
        /// <returns>MenuInfoDTO</returns>
        private MenuInfoDTO FindMenuDTOByVoucherID()
        {
            string virwStyleId = GetModuleIdByVoucherStyle(_vInfo.VoucherStyle);
            IList viewSetDtoList = GetViewSetDtoList("IDViewModule='" + virwStyleId + "'");
            string voucherName = _vInfo.Name;
            bool hasGet = false;
            // First pass: a view set item whose parameter code matches the fixed id and whose
            // value equals the voucher name, ignoring case, gives the menu of that set.
            foreach (ViewSetDTO setDto in viewSetDtoList)
            {
                if (hasGet)
                {
                    break;
                }

                foreach (ViewSetItemDTO itemDto in setDto.ViewSetItemDTOs)
                {
                    //参数编码对应，参数值也对应，才是该调整
                    if (itemDto.ParameterCode.Id.ToUpper() == "2459037C-69CC-40EA-8C36-91D3CCA74E78" && string.Compare(voucherName, itemDto.ParameterValue, true) == 0)
                    {
                        // If the set's menu id does not load a menu, the search continues with
                        // later items and sets.
                        if (setDto.IDMenu != null)
                        {
                            MenuInfoDTO menuDto = GetMenuInfoDtoById(setDto.IDMenu.ToString());
                            if (menuDto != null)
                                return menuDto;
                        }
                        else
                        {
                            // A match with no menu id stops both loops and goes straight to the
                            // name fallback.
                            hasGet = true;
                            break;
                        }
                    }
                }
            }
            // Fallback: the first menu whose name equals the voucher name; null if there is none,
            // which makes Init throw.
            IList menuInfoList = GetMenuInfoDtoList("name='" + EscapeQuote(voucherName) + "'");
            if (menuInfoList.Count > 0)
            {
                return menuInfoList[0] as MenuInfoDTO;
            }
            else
                return null;
        }

        /// <summary>
        /// 根据ID找对应的menuDto
        /// </summary>
        /// <param name="id">主键ID</param>
        /// <returns>MenuInfoDTO</returns>
        private MenuInfoDTO GetMenuInfoDtoById(string id)
        {
            // Services are resolved through ServiceFactory on each call rather than held in
            // fields.
            IIDEMenuService menuSvc = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            return menuSvc.FindById(id);
        }

        /// <summary>
        /// 根据WhereSql语句找到IList对应的menuDto
        /// </summary>
        /// <param name="whereSql">Where语句</param>
        /// <returns>IList</returns>
        private IList GetMenuInfoDtoList(string whereSql)
        {
            IIDEMenuService menuSvc = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            return menuSvc.FindList("", whereSql);
        }

        /// <summary>
        /// 根据单据Id获取单据详细内容
        /// </summary>
        /// <param name="id">单据主键</param>
        /// <returns>VoucherInfo</returns>
        private VoucherInfo GetVoucherInfoById(string id)
        {
            IVoucherService vouSvc = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            return vouSvc.FindById(id);
        }

        /// <summary>
        /// 根据where条件获得ViewSetDtoList
        /// </summary>
        /// <param name="whereOql">where条件语句</param>
        /// <returns>IList</returns>
        private IList GetViewSetDtoList(string whereOql)
        {
            IViewSetService vssvc = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            return vssvc.FindListWithLevel("*", whereOql, 2);
        }

        /// <summary>
        /// 在集合中匹配值 
        /// </summary>
        /// <param name="dto">ViewSetDTO</param>
        /// <param name="paramCode">参数名称</param>
        /// <returns>ViewSetDTO的参数值</returns>
        private string FindViewSetItemValue(ViewSetDTO dto, string paramCode)
        {
            // Matches on the item's Name, ignoring case, and returns the first hit. A missing item
            // throws here, so Init's empty checks only catch an item that exists with an empty
            // value.
            foreach (ViewSetItemDTO item in dto.ViewSetItemDTOs)
            {
                if (item.Name.Equals(paramCode, StringComparison.CurrentCultureIgnoreCase))
                    return item.ParameterValue;
            }
            throw new Exception("在ViewSetDto：" + dto.ID + "中没有指定的关键字：" + paramCode + " 对应的值");
        }

        /// <summary>
        /// 获取dtoinfo信息
        /// </summary>
        /// <param name="dtoName">对象名称</param>
        /// <returns>对象信息</returns>
        private DTOObjDTO GetDTOObj(string dtoName)
        {
            IDTOObjService dtoSvc = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            // The count that FindFirst fills through the ref argument is not used.
            int m = 0;
            return dtoSvc.FindFirst(ref m, new DTOObjDTO(), "name='" + EscapeQuote(dtoName) + "'", FindOption.FIND_LEVEL3);
        }

        /// <summary>
        /// 转义条件语句中的单引号
        /// </summary>
        /// <param name="value">条件值</param>
        /// <returns>转义后的值</returns>
        internal static string EscapeQuote(string value)
        {
            // Doubles single quotes so a value can sit inside the quoted conditions built above:
            // a'b becomes a''b, and null becomes an empty string.
            return (value ?? string.Empty).Replace("'", "''");
        }
        #endregion
    }

    #region VoucherCUD
    /// <summary>
    /// Base for one change to a voucher field. Subclasses write the field through their own
    /// service, then mirror the change into the search items and column set named by the shared
    /// context. Callers build the context first, then call one of Add, Update or Delete.
    /// </summary>
    internal abstract class VoucherCUD
    {
        #region Fileds
        protected VoucherCUDContext _ctx = null;


        /// <summary>
        /// Both services are resolved once per instance, at construction.
        /// </summary>
        protected IColumnSetService columnSetSvc = ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
        protected ISearchInfoService searchSvc = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
        #endregion

        #region Constructs
        public VoucherCUD(VoucherCUDContext ctx)
        {
            _ctx = ctx;
        }
        #endregion

        #region Abstract Method
        public abstract void Add();
        public abstract void Update();
        public abstract void Delete();
        #endregion
    }
    #endregion

    #region VoucherCUDHeadField
    /// <summary>
    /// Handles head fields; its search calls pass false for the flag that detail columns pass as
    /// true.
    /// </summary>
    internal class VoucherCUDHeadField : VoucherCUD
    {
        #region Fileds
        private LabelControlInfo _fieldInfo = null;

        private IVoucherFieldService fieldSvc = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
        #endregion
        public VoucherCUDHeadField(VoucherCUDContext ctx, LabelControlInfo fieldInfo)
            : base(ctx)
        {
            _fieldInfo = fieldInfo;
        }

        /// <summary>
        /// Loads the stored field by id, limited to the context's voucher, so Delete works from the
        /// saved field name.
        /// </summary>
        public VoucherCUDHeadField(VoucherCUDContext ctx, string fieldId)
            : base(ctx)
        {
            _fieldInfo = null;
            fieldSvc = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
            int count = 0;
            string whereSql = "Id='" + VoucherCUDContext.EscapeQuote(fieldId) + "' and VoucherId='" + VoucherCUDContext.EscapeQuote(_ctx.VoucherId) + "'";
            _fieldInfo = fieldSvc.FindFirst(ref count, new LabelControlInfo(), whereSql, FindOption.FIND_SELF);
        }

        /// <summary>
        /// Field record first, then a search item under the field name, then the column-set entry
        /// under the relation name.
        /// </summary>
        public override void Add()
        {
            fieldSvc.Create(_fieldInfo);
            searchSvc.InsertVoucherSearchItem(_ctx.SearchName, _ctx.ObjDTO, _fieldInfo.FieldName, false, _ctx.VInfo.Name);
            columnSetSvc.AddColumnSetInfo(_ctx.ColumnSetName, _ctx.RelationMainName, _fieldInfo);
        }

        public override void Update()
        {
            // When FieldName changed, the stored version is read before the update, because its
            // old name is needed to remove the old search item before inserting one under the new
            // name.
            LabelControlInfo oldFieldInfo = _fieldInfo.ChangedProperty.Contains("FieldName") ? new VoucherFieldBP().FindById(_fieldInfo.ID) : null;
            fieldSvc.Update(_fieldInfo);
            if (_fieldInfo.ChangedProperty.Contains("FieldName"))
            {
                searchSvc.DeleteSearchItem(_ctx.SearchName, _ctx.ObjDTO, oldFieldInfo.FieldName, false, _ctx.VInfo.Name);
                searchSvc.InsertVoucherSearchItem(_ctx.SearchName, _ctx.ObjDTO, _fieldInfo.FieldName, false, _ctx.VInfo.Name);
            }
            else
            {
                // Name unchanged: the existing search item stays and only its title is set from
                // the field's Title.
                searchSvc.UpdateSearchItemTitle(_ctx.SearchName, _ctx.ObjDTO, _fieldInfo.FieldName, false, _fieldInfo.Title, _ctx.VInfo.Name);
            }

            columnSetSvc.UpdateColumnSetInfo(_ctx.ColumnSetName, _ctx.RelationMainName, _fieldInfo);
        }

        public override void Delete()
        {
            fieldSvc.Delete(_fieldInfo);
            searchSvc.DeleteSearchItem(_ctx.SearchName, _ctx.ObjDTO, _fieldInfo.FieldName, false, _ctx.VInfo.Name);
            columnSetSvc.DeleteColumnSetInfo(_ctx.ColumnSetName, _ctx.RelationMainName, _fieldInfo);
        }
    }
    #endregion

    #region VoucherCUDDetailField
    /// <summary>
    /// Detail-column counterpart of the head-field class: same three-step flow, with the search
    /// flag true and column-set calls that take no relation name.
    /// </summary>
    internal class VoucherCUDDetailField : VoucherCUD
    {
        #region Fileds
        private TableColumnInfo _columnInfo = null;

        private IVoucherTableColumnService voucherTableColumnSvc = ServiceFactory.getService(typeof(IVoucherTableColumnService)) as IVoucherTableColumnService;
        #endregion

        public VoucherCUDDetailField(VoucherCUDContext ctx, TableColumnInfo columnInfo)
            : base(ctx)
        {
            _columnInfo = columnInfo;
        }

        /// <summary>
        /// Loads the column by columnId only; tableId is not used in the lookup.
        /// </summary>
        public VoucherCUDDetailField(VoucherCUDContext ctx, string tableId, string columnId)
            : base(ctx)
        {
            _columnInfo = voucherTableColumnSvc.FindById(columnId);
        }

        public override void Add()
        {
            voucherTableColumnSvc.Create(_columnInfo);
            searchSvc.InsertVoucherSearchItem(_ctx.SearchName, _ctx.ObjDTO, _columnInfo.FieldName, true, _ctx.VInfo.Name);
            columnSetSvc.AddColumnSetInfo(_ctx.ColumnSetName, _columnInfo);
        }

        public override void Update()
        {
            // Same old-name capture as the head-field Update, read through VoucherTableColumnBP
            // before the update is saved.
            TableColumnInfo oldColumnInfo = _columnInfo.ChangedProperty.Contains("FieldName") ? new VoucherTableColumnBP().FindById(_columnInfo.ID) : null;
            voucherTableColumnSvc.Update(_columnInfo);
            if (_columnInfo.ChangedProperty.Contains("FieldName"))
            {
                searchSvc.DeleteSearchItem(_ctx.SearchName, _ctx.ObjDTO, oldColumnInfo.FieldName, true, _ctx.VInfo.Name);
                searchSvc.InsertVoucherSearchItem(_ctx.SearchName, _ctx.ObjDTO, _columnInfo.FieldName, true, _ctx.VInfo.Name);
            }
            else
            {
                searchSvc.UpdateSearchItemTitle(_ctx.SearchName, _ctx.ObjDTO, _columnInfo.FieldName, true, _columnInfo.Title, _ctx.VInfo.Name);
            }
            columnSetSvc.UpdateColumnSetInfo(_ctx.ColumnSetName, _columnInfo);
        }


        public override void Delete()
        {
            voucherTableColumnSvc.Delete(_columnInfo);
            searchSvc.DeleteSearchItem(_ctx.SearchName, _ctx.ObjDTO, _columnInfo.FieldName, true, _ctx.VInfo.Name);
            columnSetSvc.DeleteColumnSetInfo(_ctx.ColumnSetName, _columnInfo);
        }
    }
    #endregion

    #endregion
}
