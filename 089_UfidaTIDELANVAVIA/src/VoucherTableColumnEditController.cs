/*
 * Runs the card page for adding, editing and deleting the detail-table columns of a voucher.
 * Create and Update first read the voucher and table names from the query string through
 * InitCardInfo and resolve them to IDs. They then reject a field already used in that voucher
 * table and copy the enum selections into plain fields. Next they add or remove a same-named
 * column in the "<table>_Sum" summary table according to the DefaultTotal entry of the column's
 * dynamic-property XML, and finally store the column through the arch service. The Ajax methods
 * serve the client script with lookups and deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.Splitter;
using Ufida.T.BAP.Web.BaseInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface.Command;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.Base.JsonSerializer;
using Ufida.T.EAP.Report.DTO.LANVAVIA;
using Ufida.T.EAP.LANVAVIA;
using System.Xml;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface.DTO;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Web.BaseInfo.Browse;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Query.Interface;
using System.Runtime.Caching;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.VoucherTableColumnEditController")]
    public class VoucherTableColumnEditController : BaseInfoCardController<IVoucherTableColumnService, TableColumnInfo>
    {

        /// <summary>
        /// voucherName and tableName belong to this instance and are not shared between requests.
        /// Each entry point must call InitCardInfo before reading them, or they will still be null.
        /// </summary>
        private string voucherName = null;
        private string tableName = null;
        /// <summary>
        /// Each service is fetched once per controller instance when its field is initialised;
        /// dtoPropertySerice and dtoPropertyService are obtained by the same call and used by
        /// different methods.
        /// </summary>
        private IVoucherFieldService voucherFieldService = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
        private IVoucherTableService voucherTableService = ServiceFactory.getService(typeof(IVoucherTableService)) as IVoucherTableService;
        private IReferService refSetService = ServiceFactory.getService(typeof(IReferService)) as IReferService;
        private IDTOPropertyService dtoPropertySerice = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
        private IDTOObjService dtoService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        private IArchService archService = ServiceFactory.getService(typeof(IArchService)) as IArchService;
        private IDTOPropertyService dtoPropertyService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;

        #region InitController
        /// <summary>
        /// Reads the source voucher and table names from the query string into the instance
        /// fields. Create, Update and InitStaticVoucherTemplate rely on this running first.
        /// </summary>
        private void InitCardInfo()
        {
            voucherName = base.GetQueryString("SourceVoucherName");
            tableName = base.GetQueryString("SourceTableName");
        }

        #endregion
        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(this.ControllerConfigFolder + "../Js/VoucherTableColumnEditController.js");
        }

        private void CheckBeforeCreate(string voucherID, string tableID,string fieldName)
        {
            CommonCheck(voucherID, tableID, fieldName);
        }

        /// <summary>
        /// The duplicate check reruns only when the field name differs from the stored one,
        /// compared case-insensitively, so changing "Amount" to "amount" skips it.
        /// </summary>
        private void CheckBeforeUpdate(TableColumnInfo dto)
        {
            TableColumnInfo oldTableColumn = base.CurrentService.FindById(dto.ID) as TableColumnInfo;
            //如果实体字段更改了，该实体字段需要重新与数据源进行关系等检查
            if (string.Compare(oldTableColumn.FieldName, dto.FieldName, true) != 0)
            {
                CommonCheck(dto.VoucherID.ToString(), dto.TableID.ToString(), dto.FieldName);
            }
        }

        /// <summary>
        /// Counts existing columns with the same VoucherID, TableID and FieldName; any count above
        /// zero throws, so Create or Update stops before RefreshDTO or the arch service writes
        /// anything.
        /// </summary>
        private void CommonCheck(string voucherID, string tableID, string fieldName)
        {
            //检查本次添加的栏目实体所对应的栏目名是否已经使用在该表头中了
            string where = string.Format("VoucherID='{0}' AND TableID='{1}' AND FieldName='{2}'", EscapeSqlValue(voucherID), EscapeSqlValue(tableID), EscapeSqlValue(fieldName));
            var count = base.CurrentService.FindTotalCount(new TableColumnInfo(), where);

            if (count > 0)
                throw new Exception("该单据的明细栏目中已使用了此实体字段，请选择其他实体字段");
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null is passed through and string.Format then renders it as an empty
        /// string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Order matters: names, then IDs, then the duplicate check, then the IDs are set on dto
        /// before RefreshDTO, because GetSumTable reads dto.TableID when it must build a new
        /// summary table.
        /// </summary>
        public override void Create(TableColumnInfo dto)
        {
            InitCardInfo();
            string voucherID = GetVoucherIdByVoucherName(voucherName);
            string tableID = voucherTableService.GetVoucherTableId(voucherID, tableName);

            CheckBeforeCreate(voucherID, tableID, dto.FieldName);

            dto.VoucherID = new Guid(voucherID);
            dto.TableID = new Guid(tableID);

            // A field type whose enum Id equals this fixed identifier, compared
            // case-insensitively, gets the common reference page.
            if (string.Compare(dto.FieldTypeEnu.Id, "FE5B14E8-2D06-4E05-8E5A-A03E18A08C14", true) == 0)
            {
                dto.RefPage = "~/CommonPage/RefPage.aspx";
            }

            RefreshDTO(dto);

            // This local variable hides the archService field for the rest of Create.
            IArchService archService = ServiceFactory.getService(typeof(IArchService)) as IArchService;
            archService.AddVoucherDetailField(voucherID.ToString(), tableID, dto);
            IProcessService processService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            processService.ResetMetaDataCache();
            // Removes every key from the process-wide default MemoryCache after the metadata cache
            // reset; Update does neither.
            ObjectCache objectCache = MemoryCache.Default;

            foreach (KeyValuePair<string, object> item in objectCache)
            {
                objectCache.Remove(item.Key);
            }
        }

        public override void Update(TableColumnInfo dto)
        {
            // InitCardInfo and the IDs are set before RefreshDTO, so the summary-table handling
            // reads the names and table of this request.
            InitCardInfo();
            string voucherID = GetVoucherIdByVoucherName(voucherName);
            dto.VoucherID = new Guid(voucherID);
            string tableID = voucherTableService.GetVoucherTableId(voucherID, tableName);
            dto.TableID = new Guid(tableID);
            CheckBeforeUpdate(dto);
            RefreshDTO(dto);

            archService.UpdateVoucherDetailField(voucherID.ToString(), tableID, dto);
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            base.VoucherInfo.OnRefChanged = "OnRefChangedHandler";
        }

        /// <summary>
        /// The base template must be built first so VoucherInfo holds the FieldName label control;
        /// the reference and drop-down lists are then limited to the data-source DTO, and an empty
        /// dtoId leaves them unfiltered.
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            base.InitStaticVoucherTemplate();

            InitCardInfo();

            string dtoId = CurrentService.GetTableDataSourceDtoId(voucherName, tableName);

            if (!string.IsNullOrEmpty(dtoId))
            {
                LabelControlInfo info = base.VoucherInfo.FindLabelControl("FieldName");
                info.RefWhere = string.Format("idDto = '{0}'", dtoId);
                info.DropDownWhere = string.Format("idDto = '{0}'", dtoId);
            }
        }

        /// <summary>
        /// 刷新DTO，包括枚举转换为字段
        /// </summary>
        /// <param name="dto"></param>
        private void RefreshDTO(TableColumnInfo dto)
        {
            // Copies the enum selections into the stored string fields (Format is null when no
            // format is chosen); a false result from the summary handling throws, stopping the
            // save before the arch service call.
            dto.FieldType = dto.FieldTypeEnu.Name;
            dto.ColumnType = dto.ColumnTypeEnu.Code;
            dto.Format = dto.FormatEnu == null ? null : dto.FormatEnu.Code;

            if (!HandleToTotalTable(dto))
                throw new Exception("处理汇总列异常");
        }

        private string GetVoucherIdByVoucherName(string voucherName)
        {
            string voucherID = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
            return voucherID;
        }

        /// <summary>
        /// 处理是否需要在汇总表头增加对应的列
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool HandleToTotalTable(TableColumnInfo dto)
        {
            // A column without a Name never touches the summary table.
            if (string.IsNullOrEmpty(dto.Name))
                return true;

            // The result is never null because GetPropertyFromField returns string.Empty when the
            // key is absent. An empty value leaves the summary column as it is.
            object isSum = GetPropertyFromField("DefaultTotal", dto.DynPropertyString);

            // An empty DefaultTotal leaves any existing summary column unchanged.
            if (string.IsNullOrEmpty(Convert.ToString(isSum)))
                return true;

            if (isSum != null)
            {
                // Looks for a column with the same Name in "<tableName>_Sum"; null means none
                // exists yet.
                TableColumnInfo sumTableColumn = GetTotalColumn(dto.Name);
                // "true" adds the summary column when absent, "false" deletes it when present; any
                // other value such as "yes" falls through to return false, which makes RefreshDTO
                // throw.
                if (string.Compare(isSum.ToString(), "true", true) == 0)
                {
                    //增加列
                    if (sumTableColumn != null)
                    {
                        return true;
                    }
                    else
                    {
                        // A non-null result from AddToSumTable counts as success.
                        return base.CurrentService.AddToSumTable(dto, GetSumTable(tableName, voucherName, dto)) != null;
                    }
                }
                else if (string.Compare(isSum.ToString(), "false", true) == 0)
                {
                    //删除列
                    if (sumTableColumn != null)
                    {
                        return DeleteSumTableColumn(sumTableColumn);
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects each child of the root to hold the key as its first child and the value as its
        /// last; keys match case-insensitively, the last match wins and an absent key gives
        /// string.Empty. Example:
        /// &lt;r&gt;&lt;p&gt;&lt;k&gt;DefaultTotal&lt;/k&gt;&lt;v&gt;true&lt;/v&gt;&lt;/p&gt;&lt;/r&gt;
        /// yields "true". With XmlResolver null no external resources are fetched while loading.
        /// </summary>
        public string GetPropertyFromField(string fieldName, string xml)
        {
            string result = string.Empty;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            XmlElement root = doc.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                string key = node.FirstChild.InnerText;
                string value = node.LastChild.InnerText;

                if (key.ToLower().Equals(fieldName.ToLower()))
                    result = Convert.ToString(value);
            }

            return result;
        }

        public TableInfo GetSumTable(string tableName, string voucherName, TableColumnInfo dto)
        {
            // When the detail table already has its summary table (<name>_Sum), that table is looked
            // up by name. Otherwise a summary table is created from the detail table's layout.
            if (HasSumTable(tableName, voucherName))
            {
                string voucherID = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
                string tableID = voucherTableService.GetVoucherTableId(voucherID, tableName + "_Sum");

                // An empty ID for "<tableName>_Sum" makes the method return null, which is then
                // passed to AddToSumTable.
                return string.IsNullOrEmpty(tableID) ? null : voucherTableService.FindById(tableID);
            }
            else
            {
                //根据汇总表头的格式，创建一个汇总表头
                TableInfo tableInfo = voucherTableService.FindById(dto.TableID);
                // Builds the summary table from the detail table stored under dto.TableID; null
                // when that table is not found.
                if (tableInfo != null)
                {
                    return voucherTableService.CreateSumTable(tableInfo);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Resolves the voucher ID and asks the table service; a true result makes GetSumTable look
        /// up the existing "_Sum" table instead of creating one.
        /// </summary>
        public bool HasSumTable(string tableName, string voucherName)
        {
            string voucherID = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
            return voucherTableService.GetIsSumDetail(tableName, voucherID);
        }

        private bool DeleteSumTableColumn(TableColumnInfo tableColumnInfo)
        {
            return CurrentService.DeleteSumTableColumn(tableColumnInfo);
        }


        /// <summary>
        /// Returns [ID, Name] of the DTO the property points to through IdToDTO, or null for an
        /// empty ID or no match; a malformed ID makes new Guid throw.
        /// </summary>
        [AjaxMethod]
        public List<string> GetRefDtoInfo(string dtoPropId)
        {
            if (string.IsNullOrEmpty(dtoPropId))
                return null;

            DTOPropertyDTO dtoProperty = dtoPropertySerice.FindById(new Guid(dtoPropId));

            if (dtoProperty != null && dtoProperty.IdDTO != null)
            {
                DTOObjDTO dtoObj = dtoService.FindById(dtoProperty.IdToDTO);
                if (dtoObj != null)
                {
                    return new List<string>(){
                      dtoObj.ID.ToString(),
                      dtoObj.Name
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false when the column is not found; otherwise the arch service removes it by
        /// voucher, table and column IDs, and any exception propagates to the caller.
        /// </summary>
        [AjaxMethod]
        public bool Delete(string Id)
        {
            TableColumnInfo table = base.CurrentService.FindById(new Guid(Id));

            if (table == null)
                return false;

            try
            {
                archService.DeleteVoucherDetailField(
                    table.VoucherID.ToString(),
                    table.TableID.ToString(),
                    table.ID.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }

        /// <summary>
        /// True when the "&lt;table&gt;_Sum" table of the current voucher holds a column with this
        /// name; InitCardInfo runs first because GetTotalColumn reads the names from the fields.
        /// </summary>
        [AjaxMethod]
        public bool IsDefaultTotal(string tableColumnName)
        {
            InitCardInfo();
            return GetTotalColumn(tableColumnName) == null ? false : true;
        }

        /// <summary>
        /// Two lookups: the "_Sum" table row by name and voucher ID, then the column by name and
        /// that table's ID. The result carries only the ID, which is enough for
        /// DeleteSumTableColumn and for the null test; any missing step returns null.
        /// </summary>
        private TableColumnInfo GetTotalColumn(string tableColumnName)
        {
            if (voucherName != null && voucherName != null)
            {
                string voucherId = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
                if (!string.IsNullOrEmpty(voucherId))
                {
                    UFTable tableData = voucherTableService.FindTable(null, string.Format("Name = '{0}_Sum' and VoucherId='{1}'", EscapeSqlValue(tableName), EscapeSqlValue(voucherId)));
                    if (tableData != null && tableData.DataTable != null && tableData.DataTable.Rows.Count > 0)
                    {
                        string tableId = tableData.DataTable.Rows[0]["Id"] == null ? null : tableData.DataTable.Rows[0]["Id"].ToString();
                        if (!string.IsNullOrEmpty(tableId))
                        {
                            UFTable columnData = base.CurrentService.FindTable("", string.Format("Name = '{0}' and TableID = '{1}'", EscapeSqlValue(tableColumnName), EscapeSqlValue(tableId)));
                            if (columnData != null && columnData.DataTable != null && columnData.DataTable.Rows.Count > 0)
                            {
                                if (columnData.DataTable.Rows[0]["Id"] == null)
                                    return null;

                                TableColumnInfo dataInfo = new TableColumnInfo();
                                dataInfo.ID = new Guid(columnData.DataTable.Rows[0]["Id"].ToString());
                                return dataInfo;
                            }
                        }
                    }

                }

            }

            return null;
        }

        /// <summary>
        /// A malformed Id makes new Guid throw before the service is called.
        /// </summary>
        [AjaxMethod]
        public DTOPropertyDTO GetDTOPropertyObj(string Id)
        {
            return dtoPropertyService.FindById(new Guid(Id));            
        }
    }
}
