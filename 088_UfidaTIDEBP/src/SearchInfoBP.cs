/*
 * Builds and maintains search schemes: a scheme object (SearchInfoAA) holding search items, one
 * control-settings row per item, and its search plans, all derived from DTO metadata and saved
 * through the base entity class. CreateByDtoInfo and CreateReportSearch fill a new scheme in a
 * fixed order: CreateSearchinfo, then CreateVoucherSearchItem or CreateReportSearchItem, then
 * CreateSearchPland. Create then maps type and style names to codes, pairs items with control rows
 * by position and packs each control's boolean options into the shared Status field. Update does
 * the same work for edited schemes, and CopySearchInfroAA copies a scheme and rewrites its DTO and
 * table paths. The remaining public methods delete, retitle or insert single items through the
 * search services, and Status and isFromReport are instance state shared by every call on one
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
namespace Ufida.T.IDE.BP
{
    public class SearchInfoBP
        : BusinessEntityBpBase<SearchInfoBE, SearchInfoAA>
        , ISearchInfoService
    {
        /// <summary>
        /// Resolved once per instance from the service factory; the as-cast leaves the field null
        /// if the factory returns some other type. Used by GetDtoByID and to look up a head DTO by
        /// name inside the item builders.
        /// </summary>
        IDTOObjService objService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        /// <summary>
        /// Search-info service used only for GetVoucherDetailDto, which turns a detail table name
        /// and a main DTO id into the path prefix of detail items.
        /// </summary>
        ISearchInfoService searchservice = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
        /// <summary>
        /// Item service used for GetVoucherDetailDto, which maps a DTO name and voucher name to a
        /// table name, and for GetIsExistSearchItem before a direct insert.
        /// </summary>
        ISearchItemService itemservice = ServiceFactory.getService(typeof(ISearchItemService)) as ISearchItemService;
        /// <summary>
        /// Query service used to copy a scheme by name, to load a scheme or an item by field name,
        /// and to save a retitled item.
        /// </summary>
        ISearchService Queryserver = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;

        /// <summary>
        /// Scratch bit set shared by GetStatus, FlagValueSet and Update: GetStatus resets it to 0
        /// and rebuilds it for one control row, so it must be read before the next row is
        /// processed.
        /// </summary>
        private int status;
        /// <summary>
        /// 控件状态综合
        /// </summary>
        public int Status
        {
            set { status = value; }
            get { return status; }
        }

        /// <summary>
        /// Only CreateReportSearch sets this to true, and nothing in this class sets it back, so
        /// every later build on the same instance also aliases head DTOs it looks up by name.
        /// </summary>
        private bool isFromReport = false;

        /// <summary>
        /// Canonical column names of the derived table in FindTableByParent;
        /// BuildParentTableColumns accepts only these, or "*".
        /// </summary>
        private static readonly string[] parentTableColumns = { "ID", "Name", "title", "EndGrade" };

        /// <summary>
        /// Turns a comma-separated column list into one that names only known columns. Each part is
        /// trimmed, a leading "t." is dropped in any case, and the name is replaced by its
        /// canonical spelling; for example " t.name, ENDGRADE" becomes "Name,EndGrade". Null or
        /// empty input selects "*", while an empty part such as the middle of "ID,,Name" matches
        /// nothing and throws ArgumentException.
        /// </summary>
        private static string BuildParentTableColumns(string selectedFields)
        {
            if (string.IsNullOrEmpty(selectedFields))
                return "*";
            List<string> columns = new List<string>();
            foreach (string part in selectedFields.Split(','))
            {
                string column = part.Trim();
                if (column.StartsWith("t.", StringComparison.OrdinalIgnoreCase))
                    column = column.Substring(2);
                // Array.Find returns the matching list entry, so the output always uses the list's
                // spelling, and returns null when no entry matches, which the next check turns
                // into an exception.
                string match = column == "*" ? "*" : Array.Find(parentTableColumns, c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
                if (match == null)
                    throw new ArgumentException("Unknown column: " + column, "selectedFields");
                columns.Add(match);
            }
            return string.Join(",", columns.ToArray());
        }

        /// <summary>
        /// Selects the requested columns from a fixed four-row table whose IDs '1' to '4' match the
        /// SearchType codes used by Create; every row has EndGrade 1. A parentCode of "4" returns
        /// only the row with ID 4, and a null or empty parentCode returns all four rows.
        /// </summary>
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string strWhere = "";
            DBSession sess = DBSessionFactory.getDBSession();
            // An empty parentCode gives the always-true filter " 1=1 "; otherwise each single
            // quote in the code is doubled, so a code such as a'b is compared as the literal text
            // a'b rather than ending the string early.
            if (string.IsNullOrEmpty(parentCode))
                strWhere = " 1=1 ";
            else
                strWhere = "id='" + parentCode.Replace("'", "''") + "'";
            string strSql = " select {0} from ( select '1' as ID,'1' as Name ,'基础档案' as title,1 EndGrade union select '2','2','单据',1"
              + "union select '3','3','选单列表',1 union select '4','4','报表',1) t "
              + "where {1}";
            // string.Format puts the checked column list into {0} and the filter into {1} before
            // the session from DBSessionFactory runs the query.
            return sess.findTable(string.Format(strSql, BuildParentTableColumns(selectedFields), strWhere));

        }
        /// <summary>
        /// 创建新搜索方案
        /// </summary>
        /// <param name="dto"></param>
        public override void Create(SearchInfoAA dto)
        {   
            // Maps the four type names to codes 1 to 4. Any other name, including null (a C#
            // string switch sends null to default), becomes code 1 and the name is reset to the
            // first type name, so name and code always agree afterwards.
            switch (dto.Searchtypename)
            {
                case "基础档案":
                    dto.SearchType = 1;
                    break;
                case "单据":
                    dto.SearchType = 2;
                    break;
                case "选单列表":
                    dto.SearchType = 3;
                    break;
                case "报表":
                    dto.SearchType = 4;
                    break;
                default:
                    dto.SearchType = 1;
                    dto.Searchtypename = "基础档案";
                    break;
            }

            // An item posted without its control row gets a new one, of the item's control type.
            while (dto.SearchItemCtrlInfoAAs.Count < dto.SearchItemAAs.Count)
                dto.SearchItemCtrlInfoAAs.Add(new SearchItemCtrlInfoAA { ID = Guid.NewGuid(), ControlType = dto.SearchItemAAs[dto.SearchItemCtrlInfoAAs.Count].ControlType });
            // Prefix styles are normalised only for a new scheme or when the first control row is
            // Modified; on that second path the first row is read, so a scheme that is not New
            // needs at least one control row here.
            if (dto.Status == DTOStatus.New || dto.SearchItemCtrlInfoAAs[0].Status == DTOStatus.Modified)
            {
                foreach (SearchItemCtrlInfoAA detailDTOCtrl in dto.SearchItemCtrlInfoAAs)
                {

                    // Maps the three style names to 0, 1 and 2; an unknown or null name is
                    // rewritten to the single-select name with code 2. Voucher-search rows built
                    // without a style name therefore end up with style 2.
                    switch (detailDTOCtrl.PrefixCheckCtrlStylename)
                    {
                        case "无选择框":
                            detailDTOCtrl.PrefixCheckCtrlStyle = 0;
                            break;
                        case "复选":
                            detailDTOCtrl.PrefixCheckCtrlStyle = 1;
                            break;
                        case "单选":
                            detailDTOCtrl.PrefixCheckCtrlStyle = 2;
                            break;
                        default:
                            detailDTOCtrl.PrefixCheckCtrlStylename = "单选";
                            detailDTOCtrl.PrefixCheckCtrlStyle = 2;
                            break;
                    }       
                }
            }
            // Items and control rows are paired by position: item i belongs to control row i.
            int count = 0;
            // Item i takes control row i's ID, which works because the loop above made the control
            // list at least as long as the item list.
            foreach (SearchItemAA item in dto.SearchItemAAs)
            {
                item.IdSearchInfo = dto.ID;
                item.Idcontorlinfo = dto.SearchItemCtrlInfoAAs[count].ID;
                item.SearchId = dto.ID;
                count++;
            }
            
            count = 0;
            // Control row i is linked back to item i, so there must be no more control rows than
            // items or the index into SearchItemAAs goes out of range.
            foreach (SearchItemCtrlInfoAA detailDTOCtrl in dto.SearchItemCtrlInfoAAs)
            {
                detailDTOCtrl.IdSearchInfo = dto.ID;
                detailDTOCtrl.ItemId = dto.SearchItemAAs[count].ID;
                GetStatus(detailDTOCtrl);
                // Every control row is marked New whatever its previous status, so the base class
                // treats them all as rows to insert together with the scheme.
                detailDTOCtrl.Status = DTOStatus.New;
                count++;
            }
            // Called only after type codes, style codes and item/control links are set, so the
            // base class receives a fully linked scheme.
            base.Create(dto);
        }

        /// <summary>
        /// Rebuilds Status for one control row: it starts from 0 and sets or clears one StateType
        /// flag per boolean field read by name. Convert.ToBoolean turns a null field value into
        /// false, so a missing value leaves that flag clear.
        /// </summary>
        private void GetStatus(SearchItemCtrlInfoAA detailDTOCtrl)
        {
            Status = 0;
            FlagValueSet(StateType.稳定多选, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("RefMultiMode")));
            FlagValueSet(StateType.采用SQL语句参照, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("CanSQL")));
            FlagValueSet(StateType.屏蔽包含停用, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("HideIncludeStop")));
            FlagValueSet(StateType.连续选择, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("RefContinuumSelect")));
            FlagValueSet(StateType.显示空行, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("ShowEmptyRow")));
            FlagValueSet(StateType.树形, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("RefCategoryTree")));
            FlagValueSet(StateType.百分比, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("Percent")));
            FlagValueSet(StateType.条件值只读, Convert.ToBoolean(detailDTOCtrl.GetFieldValue("FilterReadOnly")));
        }


        /// <summary>
        /// 获取控件的应用值
        /// </summary>
        /// <param name="type">指定控件状态</param>
        /// <param name="Status">控件综合状态</param>
        /// <returns></returns>
        public bool FlagValueGet(StateType type, int Status)
        {
            // Tests a flag with a bitwise AND against the Status argument, which hides the
            // property of the same name. For a flag worth 4 and Status 6, 4 & 6 = 4 gives true;
            // with Status 3, 4 & 3 = 0 gives false.
            return ((int)type & Status) != 0 ? true : false;
        }
        /// <summary>
        /// Sets a flag with OR and clears it by subtraction, but only after FlagValueGet says it is
        /// set. For a flag worth 4 and Status 6, clearing gives 2, and clearing again leaves 2
        /// instead of going to -2.
        /// </summary>
        public void FlagValueSet(StateType type, bool value)
        {
            if (value)
            {
                Status |= (int)type;
            }
            else
            {
                if (FlagValueGet(type,Status))
                {
                    Status -= (int)type;
                }
            }
        }
        /// <summary>
        /// 更新查询方案
        /// </summary>
        /// <param name="dto"></param>
        public override void Update(SearchInfoAA dto)
        {
            // Same name-to-code mapping as Create, including the reset of unknown names to code 1.
            switch (dto.Searchtypename)
            {
                case "基础档案":
                    dto.SearchType = 1;
                    break;
                case "单据":
                    dto.SearchType = 2;
                    break;
                case "选单列表":
                    dto.SearchType = 3;
                    break;
                case "报表":
                    dto.SearchType = 4;
                    break;
                default:
                    dto.SearchType = 1;
                    dto.Searchtypename = "基础档案";
                    break;
            }
            // Every item is stamped with the scheme ID, including items the caller added without
            // one.
            foreach (SearchItemAA item in dto.SearchItemAAs)
            {
                item.IdSearchInfo = dto.ID;
            }
            // An item added without its control row gets a new one, of the item's control type, as in Create;
            // a new item gets its id here, so that its control row can name it.
            while (dto.SearchItemCtrlInfoAAs.Count < dto.SearchItemAAs.Count)
            {
                SearchItemAA added = dto.SearchItemAAs[dto.SearchItemCtrlInfoAAs.Count];
                if (added.ID == null)
                    added.ID = Guid.NewGuid();
                dto.SearchItemCtrlInfoAAs.Add(new SearchItemCtrlInfoAA { ID = Guid.NewGuid(), ControlType = added.ControlType });
            }
            int count = 0;
            // Each control row gets the scheme ID, its packed flags in Status1, a link to its item
            // if it has none, and a normalised prefix style. GetStatus must run just before Status
            // is copied, because the shared field holds the last row's flags.
            foreach (SearchItemCtrlInfoAA detailDTOCtrl in dto.SearchItemCtrlInfoAAs)
            {
                detailDTOCtrl.IdSearchInfo = dto.ID;
                this.GetStatus(detailDTOCtrl);
                // For example, a row whose only true option is Percent gets Status1 equal to the
                // numeric value of that one flag, since GetStatus started from 0.
                detailDTOCtrl.Status1 = Status;
                // Only rows without an item link are paired by position; rows that already name an
                // item keep that link even if the item list was reordered.
                if (detailDTOCtrl.ItemId==null)
                {
                    detailDTOCtrl.ItemId = dto.SearchItemAAs[count].ID;
                }                
                count++;
                switch (detailDTOCtrl.PrefixCheckCtrlStylename)
                {
                    case "无选择框":
                        detailDTOCtrl.PrefixCheckCtrlStyle = 0;
                        break;
                    case "复选":
                        detailDTOCtrl.PrefixCheckCtrlStyle = 1;
                        break;
                    case "单选":
                        detailDTOCtrl.PrefixCheckCtrlStyle = 2;
                        break;
                    default:
                        detailDTOCtrl.PrefixCheckCtrlStylename = "单选";
                        detailDTOCtrl.PrefixCheckCtrlStyle = 2;
                        break;
                        
                }
            }
            // The base class saves the scheme with whatever row statuses the caller set; this
            // method does not change them.
            base.Update(dto);
        }

        public System.Collections.IList FindExportList()
        {
            // Both filter arguments to the entity's FindList are empty strings.
            return base.Be.FindList("", "");
        }


        /// <summary>
        /// Builds and creates a full scheme from a DTO's dynamic fields. The "menutype" field picks
        /// the type: "1" gives 1, "2" gives 2, "3" gives report type 4, and anything else,
        /// including null, gives type 1 with a short type name.
        /// </summary>
        public SearchInfoAA CreateByDtoInfo(DTOObjDTO dto)
        {
            SearchInfoAA aa = new SearchInfoAA();
            int searchtype;
            string typename;
            string menugroup = dto.GetDynamicFieldValue("menutype") as string;
            if (string.Compare(menugroup, "1", true) == 0)
            {
                searchtype = 1;
                typename = "基础档案";
            }
            else if (string.Compare(menugroup, "2", true) == 0)
            {
                searchtype = 2;
                typename = "单据";
            }
            else if (string.Compare(menugroup, "3", true) == 0)
            {
                searchtype = 4;
                typename = "报表";
            }
            else
            {
                // The short name here matches none of Create's cases, so Create's default resets
                // it: for example menutype "7" ends as type 1 with the first full type name.
                searchtype = 1;
                typename = "档案";
            }
            aa.SearchType = searchtype;
            aa.Searchtypename = typename;
            CreateSearchinfo(aa, dto,string.Empty);
            // Report schemes build items from the alias-based report builder; every other type
            // uses the voucher builder, which can swap to the first detail DTO.
            if (aa.SearchType==4)
            {
                CreateReportSearchItem(aa, dto,string.Empty);
            }
            else
            {
                CreateVoucherSearchItem(aa, dto,string.Empty);
            }
            // Plans are built after the items because CreatePlandItem references the first items
            // already in the scheme, and Create runs last to link and normalise everything.
            CreateSearchPland(aa, dto,string.Empty);
            this.Create(aa);
            return aa;

        }

        /// <summary>
        /// 复制搜索方案
        /// </summary>
        /// <param name="OldSearchName"></param>
        /// <param name="NewSearchName"></param>
        public void CopySearch(string OldSearchName, string NewSearchName)
        {
            // Copies the stored scheme named OldSearchName to a new scheme named NewSearchName
            // through the query service.
            Queryserver.CopySearchInfo(OldSearchName, NewSearchName);
        }

        /// <summary>
        /// Copies a scheme under the new main DTO's "menucode" name, reloads the copy, and rewrites
        /// every item path from the old DTO, table and detail prefix to the new ones. Returns the
        /// new scheme name; a missing "menucode" value throws on ToString.
        /// </summary>
        public string CopySearchInfroAA(string OldSearchName, DTOObjDTO NewMainDTO, DTOObjDTO OldMainDTO, string newVchName, string oldVchName)
        {
            string searchname = NewMainDTO.GetDynamicFieldValue("menucode").ToString();
            
            Queryserver.CopySearchInfo(OldSearchName, NewMainDTO.GetDynamicFieldValue("menucode").ToString());
            // The copy is read back by name, so the copy above must have been saved under exactly
            // this name.
            SearchInfoAA aa = base.Be.GetSearchinfoByName(searchname);
            aa.Code = searchname;
            aa.Title = searchname;
            // The scheme and its changed items and controls are marked Modified before
            // base.Update is called.
            aa.Status = DTOStatus.Modified;
            IList<SearchItemAA> searchItemAAs = aa.SearchItemAAs;
            IList<SearchItemCtrlInfoAA> searchctrl = aa.SearchItemCtrlInfoAAs;
            // The table name comes from the item service and the detail prefix from the search
            // service, for both the new and the old DTO, so old and new paths can be swapped item
            // by item.
            string tablename = itemservice.GetVoucherDetailDto(NewMainDTO.Name, newVchName);
            string detailsearchstr = searchservice.GetVoucherDetailDto(tablename, NewMainDTO.ID.ToString());

            string oldtablename = itemservice.GetVoucherDetailDto(OldMainDTO.Name, oldVchName);
            string olddetailsearchstr = this.searchservice.GetVoucherDetailDto(oldtablename, OldMainDTO.ID.ToString());

            // Control row i is read with the same index as item i, so the copied scheme must keep
            // items and control rows paired by position.
            for (int i = 0; i < searchItemAAs.Count; i++)
            {
                // The test needs the old table name followed by a dot, but Replace then swaps
                // every occurrence in the string. With old name "Sale" and new name "Buy",
                // "SaleDetail.Sale.code" becomes "BuyDetail.Buy.code".
                if (searchItemAAs[i].FieldName.IndexOf(oldtablename + ".") > -1)
                {
                    // FieldName is replaced first. Name is then derived from the FieldName that
                    // has already been updated, so both end up with the same text. ColumnName is
                    // renamed from its own value.
                    searchItemAAs[i].FieldName = searchItemAAs[i].FieldName.Replace(oldtablename, tablename);
                    searchItemAAs[i].Name = searchItemAAs[i].FieldName.Replace(oldtablename, tablename);
                    searchItemAAs[i].ColumnName =Convert.ToString(searchItemAAs[i].ColumnName).Replace(oldtablename, tablename);
                }
                if (searchItemAAs[i].FieldName.IndexOf(olddetailsearchstr + ".") > -1)
                {
                    searchItemAAs[i].FieldName = searchItemAAs[i].FieldName.Replace(olddetailsearchstr, detailsearchstr);
                    searchItemAAs[i].Name = searchItemAAs[i].FieldName.Replace(olddetailsearchstr, detailsearchstr);
                    // Column names were built with dots turned into underscores, so the detail
                    // prefixes are converted the same way before replacing: a prefix "A.B" is
                    // searched as "A_B".
                    searchItemAAs[i].ColumnName = Convert.ToString(searchItemAAs[i].ColumnName).Replace(olddetailsearchstr.Replace(".", "_"), detailsearchstr.Replace(".", "_"));
                }
                // Only the first matching form is rewritten: detail prefix plus table name, then
                // detail prefix alone, then the old main DTO name.
                if (searchItemAAs[i].DTOProp.IndexOf(olddetailsearchstr + "." + oldtablename + ".") > -1)
                {
                    searchItemAAs[i].DTOProp = searchItemAAs[i].DTOProp.Replace(olddetailsearchstr + "." + oldtablename, detailsearchstr + "." + tablename);
                }
                else if (searchItemAAs[i].DTOProp.IndexOf(olddetailsearchstr + ".") > -1)
                {
                    searchItemAAs[i].DTOProp =searchItemAAs[i].DTOProp.Replace( olddetailsearchstr,  detailsearchstr);
                }
                else if (searchItemAAs[i].DTOProp.IndexOf(OldMainDTO.Name + ".") > -1)
                {
                    searchItemAAs[i].DTOProp = searchItemAAs[i].DTOProp.Replace(OldMainDTO.Name ,  NewMainDTO.Name);
                }

                // RefDtoProp is rewritten from its own old value, independently of DTOProp.
                if (searchItemAAs[i].RefDtoProp.IndexOf(olddetailsearchstr + "." + OldMainDTO.Name + ".") > -1)
                {
                    searchItemAAs[i].RefDtoProp = searchItemAAs[i].RefDtoProp.Replace(olddetailsearchstr + "." + OldMainDTO.Name, detailsearchstr + "." + NewMainDTO.Name);
                }
                else if (searchItemAAs[i].RefDtoProp.IndexOf(olddetailsearchstr + "." + oldtablename + ".") > -1)
                {
                    searchItemAAs[i].RefDtoProp = searchItemAAs[i].RefDtoProp.Replace(olddetailsearchstr + "." + oldtablename, detailsearchstr + "." + tablename);
                }
                // Control settings are copied onto the item before the control row itself is
                // renamed, so the item sees the control's old DtoName and applies the renaming on
                // its own copy.
                CopySearchItemCtrlToSearchItem(searchItemAAs[i], aa.SearchItemCtrlInfoAAs[i], NewMainDTO.Name, OldMainDTO.Name);
                // Only a control row whose DtoName equals the old main name exactly is renamed and
                // marked Modified; other rows keep their values and status.
                if (aa.SearchItemCtrlInfoAAs[i].DtoName == OldMainDTO.Name)
                {
                    UpdateSearchItemCtrl(aa.SearchItemCtrlInfoAAs[i], NewMainDTO.Name, OldMainDTO.Name);
                    aa.SearchItemCtrlInfoAAs[i].Status = DTOStatus.Modified;
                }
                // Every item is marked Modified, whether or not any of its paths changed.
                searchItemAAs[i].Status = DTOStatus.Modified;
            }

            base.Update(aa);
           
            return searchname;
        }

        /// <summary>
        /// Replaces every occurrence of the old DTO name in four text fields, so a name that is
        /// part of a longer name is replaced too; a null field throws.
        /// </summary>
        private void UpdateSearchItemCtrl(SearchItemCtrlInfoAA itemctrl, string newdtoname, string olddtoname)
        {
            itemctrl.DtoName = itemctrl.DtoName.Replace(olddtoname, newdtoname);
            itemctrl.RefWhere = itemctrl.RefWhere.Replace(olddtoname, newdtoname);
            itemctrl.DropDownWhere = itemctrl.DropDownWhere.Replace(olddtoname, newdtoname);
            itemctrl.RefDataSource = itemctrl.RefDataSource.Replace(olddtoname, newdtoname);

        }

        /// <summary>
        /// Copies a control row's display and reference settings onto its item. When the control
        /// points at the old main DTO, its DTO name, reference filter, drop-down filter and data
        /// source are copied with the old name swapped for the new; for example "SaleDTO.ID='1'"
        /// becomes "BuyDTO.ID='1'".
        /// </summary>
        private void CopySearchItemCtrlToSearchItem(SearchItemAA item, SearchItemCtrlInfoAA itemctrl, string newdtoname , string olddtoname)
        {
            item.AllowEdit = itemctrl.AllowEdit;
            item.DropDownStyle = itemctrl.DropDownStyle;
            item.RefPage = itemctrl.RefPage;
            if (itemctrl.DtoName == olddtoname)
            {
                item.DtoName = itemctrl.DtoName.Replace(olddtoname, newdtoname);
                item.RefWhere = itemctrl.RefWhere.Replace(olddtoname, newdtoname);
                item.DropDownWhere = itemctrl.DropDownWhere.Replace(olddtoname, newdtoname);
                item.RefDataSource = itemctrl.RefDataSource.Replace(olddtoname, newdtoname);
            }
            else
            {
                // Controls that point at another DTO are copied unchanged; RefDataSource is set
                // for both branches further down.
                item.DtoName = itemctrl.DtoName;
                item.RefWhere = itemctrl.RefWhere;
                item.DropDownWhere = itemctrl.DropDownWhere;
            }
            item.RefAddPage = itemctrl.RefAddPage;
            item.Status1 = itemctrl.Status1;
            item.ValueType = itemctrl.ValueType;
            item.Precision = itemctrl.Precision;
            item.PrefixCheckCtrlStyle = itemctrl.PrefixCheckCtrlStyle;
            item.PropTitleCanChange = itemctrl.PropTitleCanChange;
            item.ControlType = itemctrl.ControlType;
            item.EnumName = itemctrl.EnumName;
            // This assignment runs after the branch above and applies the same renaming, so
            // RefDataSource follows the control's DTO name.
            item.RefDataSource = itemctrl.DtoName == olddtoname ? itemctrl.RefDataSource.Replace(olddtoname, newdtoname) : itemctrl.RefDataSource;
            item.DropDownPanelID = itemctrl.DropDownPanelID;
            item.MaxLength = itemctrl.MaxLength;
            item.SelectButtonItems = itemctrl.SelectButtonItems;
            item.OnClientClick = itemctrl.OnClientClick;
            item.RefShowField=itemctrl.RefShowField;
            item.ExpressionName = itemctrl.ExpressionName;
            item.PrefixCheckCtrlStylename = itemctrl.PrefixCheckCtrlStylename;

        }

        /// <summary>
        /// 创建报表搜索方案
        /// </summary>
        /// <param name="searchid"></param>
        /// <param name="plandid"></param>
        /// <param name="Detaildto"></param>
        public void CreateReportSearch(string searchid,string plandid,DTOObjDTO Detaildto)
        {
            // Set before building so that any head DTO looked up by name inside
            // CreateReportSearchItem gets an alias derived from the parent alias.
            isFromReport = true;
            SearchInfoAA aa = new SearchInfoAA();
            aa.SearchType = 4;
            aa.Searchtypename = "报表";
            // A non-empty searchid becomes the scheme ID, and the name then comes from the
            // "searchname" field or the DTO name.
            CreateSearchinfo(aa, Detaildto,searchid);
            CreateReportSearchItem(aa, Detaildto, string.Empty);
            // A non-empty plandid becomes the ID of the second plan, the one with search style 2.
            CreateSearchPland(aa, Detaildto,plandid);
            this.Create(aa);
        }
        /// <summary>
        /// 创建搜索方案。
        /// </summary>
        /// <param name="_search"></param>
        public void CreateSearchinfo(SearchInfoAA _search, DTOObjDTO dto,string searchid)
        {
            // Code and Title use an as-cast, so a non-string "menucode" gives null there, while
            // Name below uses ToString and throws when the field is null.
            _search.Code = dto.GetDynamicFieldValue("menucode") as string;
            _search.Title = dto.GetDynamicFieldValue("menucode") as string;            
            if (string.IsNullOrEmpty(searchid))
            {
                _search.ID = Guid.NewGuid();
                _search.Name = dto.GetDynamicFieldValue("menucode").ToString();
            }
            else
            {
                _search.ID = searchid;
                // Without a "searchname" key the DTO's own name becomes the scheme name.
                _search.Name = dto.DynamicPropertyKeys.Contains("searchname")? dto.GetDynamicFieldValue("searchname").ToString():dto.Name;
            }
            // Marked New so that Create, which runs later, normalises all prefix styles.
            _search.Status = DTOStatus.New;
        }
        /// <summary>
        /// 创建单据查询方案单据列表项。
        /// </summary>
        /// <param name="_search"></param>
        /// <param name="dto"></param>
        public void CreateVoucherSearchItem(SearchInfoAA _search,DTOObjDTO dto,string headdtoName)
        {            
            // The alias is used here only to name a head DTO looked up by name when isFromReport
            // is set.
            string aliasname = dto.GetDynamicFieldValue("aliasname") != null ? dto.GetDynamicFieldValue("aliasname").ToString() : dto.Name;
            // Name of a DTO whose references are expanded into that DTO's own fields instead of
            // one reference box.
            string elsesearch = dto.GetDynamicFieldValue("headdtoname") as string;
            string vouchername = string.Empty;

            // For a top-level voucher scheme the voucher name is the DTO name without a trailing
            // "DTO": "SaleOrderDTO" gives "SaleOrder", while "DTO" alone is kept, since the name
            // must be longer than three characters. The build then switches to the first detail
            // DTO.
            if (_search.SearchType == 2 && string.IsNullOrEmpty(headdtoName))
            {
                if (dto.Name.Length > 3 && dto.Name.EndsWith("DTO"))
                {
                    vouchername = dto.Name.Substring(0, dto.Name.Length - 3);
                }
                else
                {
                    vouchername = dto.Name;
                }
                // The "vouchername" field must be present here, since ToString on null throws.
                string vnamet = dto.GetDynamicFieldValue("vouchername").ToString();
                DTOObjDTO firstdetaildto = dto.GetDynamicFieldValue("firstdetaildto") as DTOObjDTO;
                firstdetaildto.SetDynamicFieldValue("masterdto", dto);
                firstdetaildto.SetDynamicFieldValue("vouchername", vnamet);
                // From here the loop reads the detail DTO's properties; the master is reached
                // again through the property named after the voucher.
                dto = firstdetaildto;
            }
            for (int i = 0; i < dto.DTOPropertyDTOs.Count; i++)
            {

                // At top level of a voucher scheme the code and name properties are skipped.
                if (_search.SearchType == 2 && string.IsNullOrEmpty(headdtoName)
                    && (string.Compare(dto.DTOPropertyDTOs[i].Name, "code", true) == 0
                || string.Compare(dto.DTOPropertyDTOs[i].Name, "name", true) == 0))
                {
                    continue;
                }
                string fieldName = dto.DTOPropertyDTOs[i].FieldName;
                // These three field names are skipped for every scheme type, compared without
                // regard to case.
                if (string.Compare(fieldName, "createdtime", true) == 0 || string.Compare(fieldName, "updated", true) == 0
                    || string.Compare(fieldName, "updatedby", true) == 0)
                {
                    continue;
                }

                // Voucher schemes also skip these four field names at every nesting level, not
                // only at top level.
                if (_search.SearchType == 2 && ( string.Compare(fieldName, "name", true) == 0 ||
                    string.Compare(fieldName, "MadeDate", true) == 0
                    || string.Compare(fieldName, "AccountingPeriod", true) == 0
                    || string.Compare(fieldName, "AccountingYear", true) == 0))
                {
                    continue;
                }
                int fieldlength = dto.DTOPropertyDTOs[i].FieldLength;
               
                // An item and its control row are created together and added to the two lists
                // together at the end, which keeps them at the same position, the pairing Create
                // relies on.
                SearchItemAA searchitem = new SearchItemAA();
                SearchItemCtrlInfoAA searchctrl = new SearchItemCtrlInfoAA();

                searchitem.SearchId = _search.ID;
                searchitem.ID = Guid.NewGuid();
                searchitem.FieldTitle = dto.DTOPropertyDTOs[i].Title;
                searchitem.FieldType= dto.DTOPropertyDTOs[i].Type;
                searchitem.LinkSign = "And";
                searchitem.CanGroupSum = false;
                // OrderNum is the property index, so skipped properties leave gaps; for example,
                // when property 0 is skipped the first item gets OrderNum 1.
                searchitem.OrderNum = i;
                searchitem.CanFilterSearch = true;
                searchitem.WhereOrder = 0;
                searchitem.IsNotNullValue = false;
                searchitem.IsBetween = false;

                // In a nested voucher build, paths start with the head path; with head
                // "DetailDTO.SaleOrder" and field "code" the FieldName is
                // "DetailDTO.SaleOrder.code" and the ColumnName "DetailDTO_SaleOrder_code".
                if (_search.SearchType == 2 && !string.IsNullOrEmpty(headdtoName))
                {
                    searchitem.FieldName = headdtoName + "." + fieldName;
                    searchitem.Name = headdtoName + "." + fieldName;
                    searchitem.ColumnName = headdtoName.Replace(".", "_") + "_" + fieldName;
                }
                else
                {
                    searchitem.FieldName = dto.Name + "." + fieldName;
                    searchitem.Name = dto.Name + "." + fieldName;
                    searchitem.ColumnName = dto.Name + "_" + fieldName;
                }
                searchitem.IsSystem = false;
                searchitem.CompareSign = "=";

                searchctrl.ID = Guid.NewGuid();
                searchctrl.ItemId = searchitem.ID;
                searchctrl.AllowEdit = true;
                searchctrl.DropDownStyle = "DropDownList";
                searchctrl.RefPage = "";
                searchctrl.DtoName = "";
                searchctrl.RefAddPage = "";
                searchctrl.RefWhere = "";
                searchctrl.ValueType = "Text";
                // A length of zero or less falls back to 20 characters.
                if (fieldlength > 0)
                {
                    searchctrl.MaxLength = fieldlength;
                }
                else
                {
                    searchctrl.MaxLength = 20;
                }
                searchctrl.Precision = 0;
                // Only voucher schemes set a style name here; other types leave it null, which
                // Create turns into style 2.
                if (_search.SearchType==2)
                    searchctrl.PrefixCheckCtrlStylename = "无选择框";
                searchctrl.PropTitleCanChange = true;
                // A continue inside this switch moves on to the next property, so the item and
                // control built so far are dropped and nothing is added for it.
                switch (dto.DTOPropertyDTOs[i].Type)
                {
                    case "Bool":
                        searchctrl.ControlType = "CheckBox";
                        searchctrl.Status1 = 19;
                        break;
                    case "Byte":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Bytes":
                    case "ID":
                    case "TimeStamp":
                        continue;
                    case "DateTime":
                    case "Date":
                        searchctrl.ControlType = "DateSelectDropDown";
                        // Date fields are searched as a range rather than a single value.
                        searchitem.IsBetween = true;
                        searchctrl.Status1 = 146;
                        break;
                    case "Int":
                    case "Decimal":
                    case "Double":
                        searchctrl.ControlType = "NumTextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Enum":
                        searchctrl.ControlType = "ComboBox";
                        // Enum items are addressed through the ".ID" of the property, and here the
                        // ColumnName keeps the ".ID" text as well.
                        if (_search.SearchType == 2 && !string.IsNullOrEmpty(headdtoName))
                        {
                            searchitem.Name = headdtoName + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.FieldName = headdtoName + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.ColumnName = headdtoName.Replace(".", "_") + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        }
                        else
                        {
                            searchitem.Name = dto.Name + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.FieldName = dto.Name + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.ColumnName = dto.Name + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        }
                        // An Enum property must carry its EnumDTO, whose name becomes the
                        // control's enum name.
                        searchctrl.EnumName = dto.DTOPropertyDTOs[i].EnumDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.Status1 = 148;
                        break;
                    case "DTO":
                        // A reference without a target DTO is resolved through the relation stored
                        // for the property's ID; the result is written onto the property, and a
                        // property with no relation is skipped.
                        if (dto.DTOPropertyDTOs[i].ToDTO == null && dto.DTOPropertyDTOs[i] != null)
                        {
                            DTORelationDTO relation = GetRelationByIdProperty(dto.DTOPropertyDTOs[i].ID.ToString());
                            if (relation!=null)
                            {
                                dto.DTOPropertyDTOs[i].ToDTO = GetDtoByID(relation.IdToDTO.ToString());
                            }
                            else
                            {
                                continue;
                            }
                        }
                        // Matches the detail's property named after the voucher: the master DTO is
                        // expanded under the path "detailName.voucherName" instead of becoming a
                        // reference item. In nested calls vouchername is empty, so only an empty
                        // property name could match.
                        if (string.Compare(dto.DTOPropertyDTOs[i].Name, vouchername, true) == 0)
                        {

                            DTOObjDTO ndto = dto.GetDynamicFieldValue("masterdto") as DTOObjDTO;
                            // The nested call passes a non-empty head path, so the detail swap and
                            // the code/name skip do not run again.
                            this.CreateVoucherSearchItem(_search, ndto, dto.Name + "." + vouchername);
                            continue;                           
                        }
                        // A reference to the DTO named in "headdtoname" is expanded into that
                        // DTO's fields under its name. The name is quoted with doubled
                        // apostrophes, and the lookup must find at least one DTO, since list[0] is
                        // read.
                        if (!string.IsNullOrEmpty(elsesearch)
                            && elsesearch == dto.DTOPropertyDTOs[i].ToDTO.Name)
                        {
                            IList list = this.objService.FindList("", "name='" + elsesearch.Replace("'", "''") + "'");
                            DTOObjDTO objji = list[0] as DTOObjDTO;
                            //从报表新增的单据列表
                            if (this.isFromReport)
                            {
                                // With a parent alias "Sale" and property "Customer" the looked-up
                                // DTO gets alias "Sale_Customer" and inherits the parent's voucher
                                // name.
                                objji.SetDynamicFieldValue("aliasname", aliasname + "_" + dto.DTOPropertyDTOs[i].Name);
                                objji.SetDynamicFieldValue("vouchername", dto.GetDynamicFieldValue("vouchername"));
                            }
                            CreateVoucherSearchItem(_search, objji, elsesearch);
                            continue;                           
                        }
                        // Any other reference becomes a multi-select reference box; every "DTO" in
                        // the property name is removed, so "CustomerDTO" gives the FieldName
                        // "X.Customer.ID" under DTO X.
                        searchctrl.ControlType = "MultiRefTextBox";
                        if (_search.SearchType == 2  && !string.IsNullOrEmpty(headdtoName))
                        {
                            searchitem.Name = headdtoName + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.FieldName = headdtoName + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.ColumnName = headdtoName.Replace(".", "_") + "_" + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                        }
                        else
                        {                            
                            searchitem.Name =dto.Name + "."+dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.FieldName =dto.Name + "."+dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.ColumnName = dto.Name + "_" + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                        }
                        if (dto.DTOPropertyDTOs[i].Name == dto.DTOPropertyDTOs[i].Title)
                        {
                            searchitem.FieldTitle = dto.DTOPropertyDTOs[i].ToDTO.Title;
                        }
                        searchctrl.DropDownStyle = "DropDownGrid"; 
                        searchctrl.DtoName = dto.DTOPropertyDTOs[i].ToDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.RefDataSource = "Ref" + searchctrl.DtoName;
                        searchctrl.Status1 = 18;
                        // The {0} in the comparison is a format placeholder for the chosen IDs.
                        searchitem.CompareSign = "in ({0})";
                        searchctrl.AllowEdit = true;
                        searchctrl.RefPage = "~/CommonPage/RefPage.aspx";
                        IGetMaxLevelOfBaseInfo service = ServiceFactory.getService<IGetMaxLevelOfBaseInfo>();
                        // For levelled base data the comparison goes through the parent table,
                        // whose name replaces each "_" with "_Parent": "AA_Customer" becomes
                        // "AA_ParentCustomer".
                        bool islevel = service.IsLevelBaseInfo(dto.DTOPropertyDTOs[i].ToDTO.Name);
                        if (islevel)
                        {
                            searchitem.CompareSign = "in (select IDSon from " + dto.DTOPropertyDTOs[i].ToDTO.TableName.Replace("_", "_Parent")
                                + " where IDParent in ({0}))";
                        }
                        break;
                    case "DTOCollection":
                        // A collection is expanded into the related DTO's fields only at top level
                        // and outside report schemes; the collection property itself never becomes
                        // an item.
                        if (headdtoName == string.Empty &&_search.SearchType !=4)
                        {
                            DTOObjDTO ndto = null;
                            DTORelationDTO relation = GetRelationByIdProperty(dto.DTOPropertyDTOs[i].ID.ToString());
                            if (relation != null)
                            {
                                ndto = GetDtoByID(relation.IdToDTO.ToString());
                            }
                            if (ndto != null)
                                CreateVoucherSearchItem(_search, ndto, dto.Name);
                        }
                        continue;
                    case "String":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    default:
                        continue;
                }
                // User-defined fields, matched by four name markers in any case, get property
                // paths, are flagged as system items and compare with "=", replacing any reference
                // comparison set above.
                if (searchitem.FieldName.ToLower().IndexOf("priuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("priuserdefnvc") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefnvc") != -1)
                {

                    if (_search.SearchType==2)
                    {
                        if (string.IsNullOrEmpty(headdtoName))
                        {
                            // The top-level detail is reached through the voucher's "FirstDetails"
                            // collection, while nested DTOs are addressed directly under the
                            // voucher; both need the "vouchername" field.
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                            searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + ".FirstDetails." + fieldName;
                        }
                        else
                        {
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                            searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + fieldName;
                        }
                    }
                    else
                    {
                        if (headdtoName != string.Empty)
                        {
                            searchitem.DTOProp = headdtoName  + "." + dto.Name  + "." + fieldName;
                            searchitem.RefDtoProp = headdtoName + "." + dto.Name + "." + fieldName;
                        }
                        else
                        {
                            searchitem.DTOProp = dto.Name + "." + fieldName;
                            searchitem.RefDtoProp = dto.Name + "." + fieldName;
                        }
                    }
                    
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "=";                    

                }
                // Any item whose Name contains "freeitem" becomes an enum-item text search with a
                // like match, replacing the paths and comparison set above because this check runs
                // later.
                if (searchitem.Name.ToLower().IndexOf("freeitem") != -1)
                {
                    searchitem.DTOProp = "eap_EnumItemDTO." + fieldName;
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "like '%{0}%'";
                    searchctrl.ValueType = "Text";
                    searchctrl.ControlType = "MultiRefTextBox";
                    searchctrl.RefDataSource = "Eap_EnumItemDTO";
                }
                // A FieldName ending in a dot, such as "X." from an empty or null field name, is
                // dropped.
                if (searchitem.FieldName.LastIndexOf('.') == searchitem.FieldName.Length - 1)
                {
                    continue;
                }
                // Both rows are marked New so the base class inserts them when the scheme is
                // created.
                searchitem.Status = DTOStatus.New;
                searchctrl.Status = DTOStatus.New;
                _search.SearchItemAAs.Add(searchitem);
                _search.SearchItemCtrlInfoAAs.Add(searchctrl);

            }
        }


        /// <summary>
        /// 创建报表查询方案单据列表项。
        /// </summary>
        /// <param name="_search"></param>
        /// <param name="dto"></param>
        public void CreateReportSearchItem(SearchInfoAA _search, DTOObjDTO dto,string headdtoName)
        { 
            // Works like the voucher builder, but every path starts with the DTO's "aliasname"
            // value, or its name, rather than the head path; headdtoName only decides whether to
            // expand. There is no detail swap, so vouchername stays empty.
            string aliasname = dto.GetDynamicFieldValue("aliasname") != null ? dto.GetDynamicFieldValue("aliasname").ToString() : dto.Name;
            string elsesearch = dto.GetDynamicFieldValue("headdtoname") as string;
            string vouchername = string.Empty;
            for (int i = 0; i < dto.DTOPropertyDTOs.Count; i++)
            {

                if (_search.SearchType == 2 && string.IsNullOrEmpty(headdtoName)
                    && (string.Compare(dto.DTOPropertyDTOs[i].Name, "code", true) == 0
                || string.Compare(dto.DTOPropertyDTOs[i].Name, "name", true) == 0))
                {
                    continue;
                }
                string fieldName = dto.DTOPropertyDTOs[i].FieldName;
                if (string.Compare(fieldName, "createdtime", true) == 0 || string.Compare(fieldName, "updated", true) == 0
                    || string.Compare(fieldName, "updatedby", true) == 0)
                {
                    continue;
                }
                int fieldlength = dto.DTOPropertyDTOs[i].FieldLength;

                SearchItemAA searchitem = new SearchItemAA();
                SearchItemCtrlInfoAA searchctrl = new SearchItemCtrlInfoAA();

                searchitem.SearchId = _search.ID;
                searchitem.ID = Guid.NewGuid();
                searchitem.FieldTitle = dto.DTOPropertyDTOs[i].Title;
                searchitem.FieldType = dto.DTOPropertyDTOs[i].Type;
                searchitem.LinkSign = "And";
                searchitem.CanGroupSum = false;
                searchitem.OrderNum = i;
                searchitem.CanFilterSearch = true;
                searchitem.WhereOrder = 0;
                searchitem.IsNotNullValue = false;
                searchitem.IsBetween = false;
                
                // With alias "Sale_Customer" and field "code" the FieldName is
                // "Sale_Customer.code" and the ColumnName "Sale_Customer_code".
                searchitem.FieldName = aliasname  + "." + fieldName;
                searchitem.Name = aliasname + "." + fieldName;
                searchitem.ColumnName =aliasname +"_" + fieldName;
                
                searchitem.IsSystem = false;
                searchitem.CompareSign = "=";

                searchctrl.ID = Guid.NewGuid();
                searchctrl.ItemId = searchitem.ID;
                searchctrl.AllowEdit = true;
                searchctrl.DropDownStyle = "DropDownList";
                searchctrl.RefPage = "";
                searchctrl.DtoName = "";
                searchctrl.RefAddPage = "";
                searchctrl.RefWhere = "";
                searchctrl.ValueType = "Text";
                if (fieldlength > 0)
                {
                    searchctrl.MaxLength = fieldlength;
                }
                else
                {
                    searchctrl.MaxLength = 20;
                }
                searchctrl.Precision = 0;
                // Every report control gets style 0 and the matching name, so Create maps it back
                // to 0.
                searchctrl.PrefixCheckCtrlStyle = 0;
                searchctrl.PrefixCheckCtrlStylename = "无选择框";
                
                searchctrl.PropTitleCanChange = true;
                switch (dto.DTOPropertyDTOs[i].Type)
                {
                    case "Bool":
                        searchctrl.ControlType = "CheckBox";
                        searchctrl.Status1 = 19;
                        break;
                    case "Byte":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Bytes":
                    case "ID":
                    case "TimeStamp":
                        continue;
                    case "DateTime":
                    case "Date":
                        searchctrl.ControlType = "DateSelectDropDown";
                        searchitem.IsBetween = true;
                        searchctrl.Status1 = 146;
                        break;
                    case "Int":
                    case "Decimal":
                    case "Double":
                        searchctrl.ControlType = "NumTextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Enum":
                        searchctrl.ControlType = "ComboBox";
                        
                            
                        // Enum items join alias and property with "_", so alias "Sale" and
                        // property "Status" give "Sale_Status.ID", and the ColumnName
                        // "Sale_Status_ID" uses an underscore for the last dot too.
                        searchitem.Name = aliasname  +"_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        searchitem.FieldName = aliasname + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        searchitem.ColumnName = aliasname + "_" + dto.DTOPropertyDTOs[i].Name + "_ID";
                        searchctrl.EnumName = dto.DTOPropertyDTOs[i].EnumDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.Status1 = 148;
                        break;
                    case "DTO":
                        if (dto.DTOPropertyDTOs[i].ToDTO == null && dto.DTOPropertyDTOs[i] != null)
                        {
                            DTORelationDTO relation = GetRelationByIdProperty(dto.DTOPropertyDTOs[i].ID.ToString());
                            if (relation != null)
                            {
                                dto.DTOPropertyDTOs[i].ToDTO = GetDtoByID(relation.IdToDTO.ToString());
                            }
                            else
                            {
                                continue;
                            }
                        }
                        if (string.Compare(dto.DTOPropertyDTOs[i].Name, vouchername, true) == 0)
                        {

                            DTOObjDTO ndto = dto.GetDynamicFieldValue("masterdto") as DTOObjDTO;
                            this.CreateReportSearchItem(_search, ndto, dto.Name + "." + vouchername);
                            continue;
                        }
                        if (!string.IsNullOrEmpty(elsesearch)
                            && elsesearch == dto.DTOPropertyDTOs[i].ToDTO.Name)
                        {
                            // The looked-up head DTO gets a parent-based alias when isFromReport
                            // is set, so its fields are named apart from the parent's fields.
                            IList list = this.objService.FindList("", "name='" + elsesearch.Replace("'", "''") + "'");
                            DTOObjDTO objji = list[0] as DTOObjDTO;
                            //从报表新增的单据列表
                            if (this.isFromReport)
                            {
                                objji.SetDynamicFieldValue("aliasname", aliasname + "_" + dto.DTOPropertyDTOs[i].Name);
                                objji.SetDynamicFieldValue("vouchername", dto.GetDynamicFieldValue("vouchername"));
                            }
                            CreateReportSearchItem(_search, objji, elsesearch);
                            continue;
                        }
                        searchctrl.ControlType = "MultiRefTextBox"; 

                        // Unlike the voucher builder, "DTO" is not removed from the property name
                        // here.
                        searchitem.Name = aliasname + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        searchitem.FieldName = aliasname + "_" + dto.DTOPropertyDTOs[i].Name  + ".ID";
                        searchitem.ColumnName = aliasname +"_" +  dto.DTOPropertyDTOs[i].Name + "_ID";
                        if (dto.DTOPropertyDTOs[i].Name == dto.DTOPropertyDTOs[i].Title)
                        {
                            searchitem.FieldTitle = dto.DTOPropertyDTOs[i].ToDTO.Title;
                        }
                        searchctrl.DropDownStyle = "DropDownGrid";
                        searchctrl.DtoName = dto.DTOPropertyDTOs[i].ToDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.RefDataSource = "Ref" + searchctrl.DtoName;
                        searchctrl.Status1 = 18;
                        searchitem.CompareSign = "in ({0})";
                        searchctrl.AllowEdit = true;
                        searchctrl.RefPage = "~/CommonPage/RefPage.aspx";
                        IGetMaxLevelOfBaseInfo service = ServiceFactory.getService<IGetMaxLevelOfBaseInfo>();
                        bool islevel = service.IsLevelBaseInfo(dto.DTOPropertyDTOs[i].ToDTO.Name);
                        if (islevel)
                        {
                            searchitem.CompareSign = "in (select IDSon from " + dto.DTOPropertyDTOs[i].ToDTO.TableName.Replace("_", "_Parent")
                                + " where IDParent in ({0}))";
                        }
                        break;
                    case "DTOCollection":
                        // Both callers in this class set type 4 before calling, so there a
                        // collection is always skipped.
                        if (headdtoName == string.Empty && _search.SearchType != 4)
                        {
                            DTOObjDTO ndto = null;
                            DTORelationDTO relation = GetRelationByIdProperty(dto.DTOPropertyDTOs[i].ID.ToString());
                            if (relation != null)
                            {
                                ndto = GetDtoByID(relation.IdToDTO.ToString());
                            }
                            if (ndto != null)
                                CreateReportSearchItem(_search, ndto, dto.Name);
                        }
                        continue;
                    case "String":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    default:
                        continue;
                }

                if (searchitem.FieldName.ToLower().IndexOf("priuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("priuserdefnvc") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefnvc") != -1)
                {
                    
                    if (_search.SearchType == 2)
                    {
                        if (string.IsNullOrEmpty(headdtoName))
                        {
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                            searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + ".FirstDetails." + fieldName;
                        }
                        else
                        {
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                            searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + fieldName;
                        }
                    }
                    else
                    {
                        if (headdtoName != string.Empty)
                        {
                            searchitem.DTOProp = headdtoName + "." + dto.Name + "." + fieldName;
                            // Outside voucher schemes RefDtoProp still starts with the
                            // "vouchername" field, which must be present.
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                        }
                        else
                        {
                            searchitem.DTOProp = dto.Name + "." + fieldName;
                            searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                        }
                    }
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "=";                 

                }
                if (searchitem.Name.ToLower().IndexOf("freeitem") != -1)
                {
                    searchitem.DTOProp = "eap_EnumItemDTO." + fieldName;
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "like '%{0}%'";
                    searchctrl.ValueType = "Text";
                    searchctrl.ControlType = "MultiRefTextBox";
                    searchctrl.RefDataSource = "Eap_EnumItemDTO";
                }
                // Same dot check as in the voucher builder: an empty field name leaves a trailing
                // dot and the pair is dropped.
                if (searchitem.FieldName.LastIndexOf('.') == searchitem.FieldName.Length - 1)
                {
                    continue;
                }
                searchitem.Status = DTOStatus.New;
                searchctrl.Status = DTOStatus.New;
                _search.SearchItemAAs.Add(searchitem);
                _search.SearchItemCtrlInfoAAs.Add(searchctrl);

            }
        }
        /// <summary>
        /// Deletes one item by path: a detail property is addressed as "dtoName.property", and a
        /// main property through the detail prefix resolved from the DTO and voucher names; for
        /// example "SaleDTO" and "Memo" give "SaleDTO.Memo".
        /// </summary>
        public void DeleteSearchItem(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string vouchername)
        {
            if (IsDetail)
            {
                base.Be.DeleteSearchitem(searchname, dto.Name + "." + dtopropertyname);
            }
            else
            {
                string tablename = itemservice.GetVoucherDetailDto(dto.Name, vouchername);
                string detailsearchstr = searchservice.GetVoucherDetailDto(tablename, dto.ID.ToString());
                base.Be.DeleteSearchitem(searchname, detailsearchstr + "." + dtopropertyname);
            }

        }
        public void UpdateSearchItemTitle(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string title, string vouchername)
        {
            SearchItem searchitem = null;
            if (IsDetail)
            {
                // For a detail property the lookup uses the bare property name, not a DTO-prefixed
                // path.
                searchitem = this.Queryserver.GetSearchItemByFieldName(searchname, dtopropertyname);

            }
            else
            {
                string tablename = itemservice.GetVoucherDetailDto(dto.Name, vouchername);
                string detailsearchstr = searchservice.GetVoucherDetailDto(tablename, dto.ID.ToString());
                searchitem = this.Queryserver.GetSearchItemByFieldName(searchname, detailsearchstr + "." + dtopropertyname);
            }
            // When no item matches, nothing is changed or saved.
            if (searchitem != null)
            {
                searchitem.FieldTitle = title;
                Queryserver.UpdateSearchItem(searchitem);
            }

        }
        /// <summary>
        /// Inserts at most one new item and control row straight into storage, bypassing Create. In
        /// field-condition schemes only the property whose FieldName equals dtopropertyname is
        /// used; in other schemes no property is filtered, so the first one that passes the type
        /// checks is used.
        /// </summary>
        public void InsertVoucherSearchItem(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string vouchername)
        {
            SearchInfo searchinfo = Queryserver.GetSearchInfoByName(searchname);
            string aliasname = dto.GetDynamicFieldValue("aliasname") != null ? dto.GetDynamicFieldValue("aliasname").ToString() : dto.Name;
            string elsesearch = dto.GetDynamicFieldValue("headdtoname") as string;
            string headdtoName = string.Empty;
            string detailsearchstr = "";
            // The detail prefix is needed only for a main-DTO property.
            if (!IsDetail)
            {
                string tablename = itemservice.GetVoucherDetailDto(dto.Name, vouchername);
                detailsearchstr = searchservice.GetVoucherDetailDto(tablename, dto.ID.ToString());
            }
            for (int i = 0; i < dto.DTOPropertyDTOs.Count; i++)
            {
                if (searchinfo.SearchType == SearchType.FiledCondition)
                {
                    if (dto.DTOPropertyDTOs[i].FieldName != dtopropertyname)
                    {
                        continue;
                    }
                }
                string fieldName = dto.DTOPropertyDTOs[i].FieldName;
                int fieldlength = dto.DTOPropertyDTOs[i].FieldLength;

                SearchItemAA searchitem = new SearchItemAA();
                SearchItemCtrlInfoAA searchctrl = new SearchItemCtrlInfoAA();

                searchitem.SearchId = searchinfo.ID;
                searchitem.ID = Guid.NewGuid();
                searchitem.FieldTitle = dto.DTOPropertyDTOs[i].Title;
                searchitem.FieldType = dto.DTOPropertyDTOs[i].Type;
                searchitem.LinkSign = "And";
                searchitem.CanGroupSum = false;
                searchitem.OrderNum = i;
                searchitem.CanFilterSearch = true;
                searchitem.WhereOrder = 0;
                searchitem.IsNotNullValue = false;
                searchitem.IsBetween = false;

                // In a field-condition scheme a main-DTO property is placed under the detail
                // prefix; everything else uses the DTO name.
                if (searchinfo.SearchType == SearchType.FiledCondition && !IsDetail)
                {
                    searchitem.FieldName = detailsearchstr + "." + fieldName;
                    searchitem.Name = detailsearchstr + "." + fieldName;
                    searchitem.ColumnName = detailsearchstr.Replace(".", "_") + "_" + fieldName;
                }
                else
                {
                    searchitem.FieldName = dto.Name + "." + fieldName;
                    searchitem.Name = dto.Name + "." + fieldName;
                    searchitem.ColumnName = dto.Name + "_" + fieldName;
                }
                searchitem.IsSystem = false;
                searchitem.CompareSign = "=";

                searchctrl.ID = Guid.NewGuid();
                searchctrl.ItemId = searchitem.ID;
                // The scheme ID is set here because the row is saved directly and never passes
                // through Create, which would otherwise stamp it.
                searchctrl.IdSearchInfo = searchinfo.ID;
                searchctrl.AllowEdit = true;
                searchctrl.DropDownStyle = "DropDownList";
                searchctrl.RefPage = "";
                searchctrl.DtoName = "";
                searchctrl.RefAddPage = "";
                searchctrl.RefWhere = "";
                searchctrl.ValueType = "Text";
                if (fieldlength > 0)
                {
                    searchctrl.MaxLength = fieldlength;
                }
                else
                {
                    searchctrl.MaxLength = 20;
                }
                searchctrl.Precision = 0;
                searchctrl.PrefixCheckCtrlStyle = 0;
                searchctrl.PropTitleCanChange = true;
                switch (dto.DTOPropertyDTOs[i].Type)
                {
                    case "Bool":
                        searchctrl.ControlType = "CheckBox";
                        searchctrl.Status1 = 19;
                        break;
                    case "Byte":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Bytes":
                    case "ID":
                    case "TimeStamp":
                        continue;
                    case "DateTime":
                    case "Date":
                        searchctrl.ControlType = "DateSelectDropDown";
                        searchitem.IsBetween = true;
                        searchctrl.Status1 = 146;
                        break;
                    case "Int":
                    case "Decimal":
                    case "Double":
                        searchctrl.ControlType = "NumTextBox";
                        searchctrl.Status1 = 18;
                        break;
                    case "Enum":
                        searchctrl.ControlType = "ComboBox";
                        if (searchinfo.SearchType == SearchType.FiledCondition && !IsDetail)
                        {
                            searchitem.Name = detailsearchstr + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.FieldName = detailsearchstr + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.ColumnName = detailsearchstr.Replace(".", "_") + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        }
                        else
                        {
                            searchitem.Name = dto.Name + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.FieldName = dto.Name + "." + dto.DTOPropertyDTOs[i].Name + ".ID";
                            searchitem.ColumnName = dto.Name + "_" + dto.DTOPropertyDTOs[i].Name + ".ID";
                        }
                        searchctrl.EnumName = dto.DTOPropertyDTOs[i].EnumDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.Status1 = 148;

                        break;
                    case "DTO":
                        // References are not expanded here; every resolved reference becomes a
                        // single multi-select reference item.
                        if (dto.DTOPropertyDTOs[i].ToDTO == null)
                        {
                            DTORelationDTO relation = GetRelationByIdProperty(dto.DTOPropertyDTOs[i].ID.ToString());
                            if (relation != null)
                            {
                                dto.DTOPropertyDTOs[i].ToDTO = GetDtoByID(relation.IdToDTO.ToString());
                            }
                            else
                            {
                                continue;
                            }
                        }
                        searchctrl.ControlType = "MultiRefTextBox";
                        if (searchinfo.SearchType == SearchType.FiledCondition && !IsDetail)
                        {
                            searchitem.Name = detailsearchstr + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.FieldName = detailsearchstr + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.ColumnName = (detailsearchstr.Replace(".", "_") + "_" + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID");
                        }
                        else
                        {
                            searchitem.Name = dto.Name + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.FieldName = dto.Name + "." + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                            searchitem.ColumnName = dto.Name + "_" + dto.DTOPropertyDTOs[i].Name.Replace("DTO", "") + ".ID";
                        }
                        if (dto.DTOPropertyDTOs[i].Name == dto.DTOPropertyDTOs[i].Title)
                        {
                            searchitem.FieldTitle = dto.DTOPropertyDTOs[i].ToDTO.Title;
                        }
                        searchctrl.DropDownStyle = "DropDownGrid";
                        searchctrl.DtoName = dto.DTOPropertyDTOs[i].ToDTO.Name;
                        searchctrl.ValueType = "ID";
                        searchctrl.RefDataSource = "Ref" + searchctrl.DtoName;
                        searchctrl.Status1 = 18;
                        searchitem.CompareSign = "in ({0})";
                        searchctrl.AllowEdit = true;
                        searchctrl.RefPage = "~/CommonPage/RefPage.aspx";
                        IGetMaxLevelOfBaseInfo service = ServiceFactory.getService<IGetMaxLevelOfBaseInfo>();
                        bool islevel = service.IsLevelBaseInfo(dto.DTOPropertyDTOs[i].ToDTO.Name);
                        if (islevel)
                        {
                            searchitem.CompareSign = "in (select IDSon from " + dto.DTOPropertyDTOs[i].ToDTO.TableName.Replace("_", "_Parent")
                                + " where IDParent in ({0}))";
                        }
                        break;
                    case "String":
                        searchctrl.ControlType = "TextBox";
                        searchctrl.Status1 = 18;
                        break;
                    default:
                        continue;
                }
                if (searchitem.FieldName.ToLower().IndexOf("priuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("priuserdefnvc") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefdecm") != -1 ||
                           searchitem.FieldName.ToLower().IndexOf("pubuserdefnvc") != -1)
                {
                    // Needs the "vouchername" field; detail items are reached through
                    // "FirstDetails", main items directly under the voucher.
                    if (IsDetail)
                    {
                        searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                        searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + ".FirstDetails." + fieldName;
                    }
                    else
                    {
                        searchitem.RefDtoProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + dto.Name + "." + fieldName;
                        searchitem.DTOProp = dto.GetDynamicFieldValue("vouchername").ToString() + "." + fieldName;
                    }
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "=";

                }
                if (searchitem.Name.ToLower().IndexOf("freeitem") != -1)
                {
                    searchitem.DTOProp = "eap_EnumItemDTO." + fieldName;
                    searchitem.IsSystem = true;
                    searchitem.CompareSign = "like '%{0}%'";
                    searchctrl.ValueType = "Text";
                    searchctrl.ControlType = "MultiRefTextBox";
                    searchctrl.RefDataSource = "Eap_EnumItemDTO";
                }
                if (searchitem.FieldName.LastIndexOf('.') == searchitem.FieldName.Length - 1)
                {
                    continue;
                }
                // Skips the save when the scheme already has an item with this FieldName, so
                // calling twice does not add a duplicate; the item is saved before its control
                // row.
                if (!itemservice.GetIsExistSearchItem(searchname, searchitem.FieldName))
                {
                    searchitem.Status = DTOStatus.New;
                    searchctrl.Status = DTOStatus.New;
                    NewDTOPersister persister = new NewDTOPersister();
                    persister.SaveDto(searchitem);
                    persister.SaveDto(searchctrl);
                }

                // Ends the loop after the first property that gets this far, whether it was saved
                // or already existed; properties skipped by continue do not end it.
                break;

            }
        }
        /// <summary>
        /// 创建搜索方案。
        /// </summary>
        /// <param name="_search"></param>
        /// <param name="dto"></param>
        /// <param name="plandid"></param>
        public void CreateSearchPland(SearchInfoAA _search,DTOObjDTO dto,string plandid)
        {
            // Archive schemes (type 1) get one plan with search style 2; every other type gets a
            // style 1 plan and a style 2 plan, and only the second takes plandid.
            // CreateReportSearch with plandid "p" yields one plan with a new GUID and one with ID
            // "p".
            if (_search.SearchType==1)
            {
                //档案
                CreateSearchPland(_search, dto, 2, string.Empty);
            }
            else
            {
                CreateSearchPland(_search, dto, 1, string.Empty);
                if (string.IsNullOrEmpty(plandid))
                {
                    CreateSearchPland(_search, dto, 2, string.Empty);                    
                }
                else
                {
                    CreateSearchPland(_search, dto, 2, plandid);  
                }
            }            
        }
        /// <summary>
        /// 创建搜索方案。
        /// </summary>
        /// <param name="_search"></param>
        /// <param name="dto"></param>
        /// <param name="_searchtype"></param>
        /// <param name="plandid"></param>
        public void CreateSearchPland(SearchInfoAA _search, DTOObjDTO dto, int _searchtype, string plandid)
        {
            SearchPlanInfoAA searchpland = new SearchPlanInfoAA();
            if (string.IsNullOrEmpty(plandid))
            {
                searchpland.ID = Guid.NewGuid();
            }
            else
            {
                searchpland.ID = plandid ;
            }
            searchpland.SearchId = _search.ID;
            // The scheme name is copied here, so CreateSearchinfo must have run first.
            searchpland.SearchName = _search.Name;
            searchpland.SearchStyle = _searchtype;
            searchpland.IsDefault = true;
            searchpland.IsSystem = true;
            searchpland.IsPublicPlan = true;
            searchpland.PlanName = "系统方案";
            searchpland.UserId = "00000000-0000-0000-0000-000000000000";
            // Every generated plan is a default, system and public plan with fixed limits and a
            // one-column layout.
            searchpland.MaxItemCount = 1000;
            searchpland.IsDirectSearch = false;
            searchpland.LayoutStyle = 2;
            searchpland.LayoutColumnCount = 1;
            searchpland.Status = DTOStatus.New;
            // Plan items are created before the plan is added, and they reference items already in
            // the scheme, so the items must be built first.
            CreatePlandItem(_search, searchpland);
            _search.SearchPlanInfoAAs.Add(searchpland);
        }


        /// <summary>
        /// Adds plan items for the first ten scheme items, or for all when there are fewer: 25
        /// items give 10 plan items, 3 give 3, and none give none. Each plan item gets its own ID
        /// and copies the item's OrderNum, gaps included.
        /// </summary>
        public void CreatePlandItem(SearchInfoAA _search, SearchPlanInfoAA _pland)
        {
            int num = 10;
            if (_search.SearchItemAAs.Count < num)
            {
                num = _search.SearchItemAAs.Count;
            }
            for (int i = 0; i < num; i++)
            {
                Ufida.T.EAP.MetaInfo.SearchPlanItemAA item = new Ufida.T.EAP.MetaInfo.SearchPlanItemAA();
                item.PlanId = _pland.ID;
                item.ID = Guid.NewGuid();
                item.SearchItemId = _search.SearchItemAAs[i].ID;
                item.OrderNum = _search.SearchItemAAs[i].OrderNum;
                item.IsControlFieldPermission = false;
                item.IsControlPermission = false;
                item.Selected = false;
                item.Status = DTOStatus.New;
                _pland.PlanItemAAs.Add(item);
            }
        }

        /// <summary>
        /// 根据Dto的Id获取对应的数据
        /// </summary>
        /// <param name="id">Dto的Id</param>
        /// <returns>获取得到的对象数据</returns>
        private DTOObjDTO GetDtoByID(string id)
        {
            // The as-cast gives null when the service returns no object or another type; callers
            // check for null.
            DTOObjDTO objaa = objService.FindById(id) as DTOObjDTO;
            return objaa;
        }


        /// <summary>
        /// 根据属性的Id获取DTO关系
        /// </summary>
        /// <param name="idProperty">属性的Id</param>
        /// <returns>获取的DTO关系</returns>
        private DTORelationDTO GetRelationByIdProperty(string idProperty)
        {
            // A new dictionary service is created for every lookup.
            DTODictService service = new DTODictService();
            return  service.GetRelationByIdProperty(idProperty);
        }

        public string GetVoucherDetailDto(string detailDtoName, string mainDtoId)
        {
            // Resolves the detail path prefix through the entity, the same lookup the copy, delete
            // and insert methods make through the search service.
            return base.Be.GetVoucherDetailDto(detailDtoName, mainDtoId);
        }
    }
}
