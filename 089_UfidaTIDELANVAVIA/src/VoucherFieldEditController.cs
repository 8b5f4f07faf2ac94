/*
 * Serves the card page that adds, edits and deletes a voucher head field record (LabelControlInfo)
 * and answers the page script's Ajax lookups. The source voucher name, tab name and record ID come
 * from the query string and are held in fields by InitCardInfo. Both page rendering
 * (InitStaticVoucherTemplate) and Ajax processing (InitAjaxProcess) call it, so Create and Update
 * find those values already set. A save resolves the voucher ID (and, for Create, the tab ID),
 * fills derived DTO fields, rejects a field name already used on that voucher, and then hands the
 * write to the arch service. Create also resets the metadata cache and empties the default
 * MemoryCache.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Aop;
using System.Collections;
using System.Data;
using System.Runtime.Caching;
using Ufida.T.EAP.MetaInfo;
using AjaxPro;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.VoucherFieldEditController")]
    public class VoucherFieldEditController : BaseInfoCardController<IVoucherFieldService, LabelControlInfo>
    {
        /// <summary>
        /// These fields are null until InitCardInfo runs. Create and Update read voucherName, and
        /// Create also reads tabName.
        /// </summary>
        private string voucherName = null;
        private string tabName = null;
        /// <summary>
        /// This is the record ID from the query string. When it is present,
        /// InitStaticVoucherTemplate parses it as a Guid.
        /// </summary>
        private string dtoId = null;


        /// <summary>
        /// Each service is resolved once per controller instance. If the factory returns another
        /// type, the as cast leaves the field null.
        /// </summary>
        private IDTOPropertyService dtoPropertyService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
        private IDTOObjService dtoService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        private IArchService archService= ServiceFactory.getService(typeof(IArchService)) as IArchService;
        private IVoucherService voucherService= ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;

        /// <summary>
        /// Each value is read only while its field is still null. After a non-null value is found,
        /// later calls keep it.
        /// </summary>
        private void InitCardInfo()
        {
            if (voucherName == null)
            {
                voucherName = GetQueryString("SourceVoucherName");
            }
            if (tabName == null)
            {
                tabName = GetQueryString("SourceTabName");
            }
            if (dtoId == null)
            {
                dtoId = GetQueryString("ID");
            }
        }

        /// <summary> 导入Js文件 </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/VoucherFieldEditController.js");
        }

        /// <summary>
        /// 设置工具栏
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetToolbarState()
        {

        }

        /// <summary>
        /// 设置控件状态
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }

        /// <summary>
        /// 设置单据状态
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetVoucherState()
        {

        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            VoucherInfo.OnValueChange = "OnValueChangedHandler";
        }

        /// <summary>
        /// 显示部分
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            base.InitStaticVoucherTemplate();

            // This must run before the lookup below, because that lookup reads voucherName.
            this.InitCardInfo();

            // If tableId is null or empty, the FieldName control keeps its filters unchanged.
            String tableId = CurrentService.GetVoucherDtoIdByVoucherName(voucherName);
            LabelControlInfo labelControl = VoucherInfo.FindLabelControl("FieldName");

            if (!string.IsNullOrEmpty(tableId))
            {
                // Limits the FieldName reference and dropdown to the voucher DTO's own properties,
                // leaving out collection properties. For example, tableId abc gives idDTO = 'abc'
                // and Type != 'DTOCollection'.
                labelControl.RefWhere = String.Format("idDTO = '{0}' and Type != 'DTOCollection'", tableId);
                labelControl.DropDownWhere = String.Format("idDTO = '{0}' and Type != 'DTOCollection'", tableId);

            }
            if (dtoId != null)
            {
                // new Guid throws if the ID query value is not GUID text.
                LabelControlInfo dto = CurrentService.FindById(new Guid(dtoId));
                if (dto != null)
                {

                }
            }
        }

        /// <summary>
        /// The steps run in order: stamp the voucher ID, tab ID and tab name, check for a duplicate
        /// field name, derive the control fields, then add through the arch service. If either
        /// lookup returns null or non-GUID text, new Guid throws before anything is saved.
        /// </summary>
        public override void Create(LabelControlInfo dto)
        {
            String voucherId = GetVoucherIdByVoucherName(voucherName);
            Guid vouId = new Guid(voucherId);
            dto.VoucherID = vouId;
            String Tabid = GetTabId(voucherName, tabName);
            Guid tabId = new Guid(Tabid);
            dto.TabID = tabId;
            dto.TabPageName = tabName;
            // The duplicate check compares FieldName, ignoring case, against the voucher's current
            // label controls.
            CheckBeforeSave(dto, vouId);
            RefreshDTO(dto);
            archService.AddVoucherHeadField(voucherId, dto);



            // After the add, the process service's metadata cache is reset and every key found in
            // the default MemoryCache is removed. Later reads then do not get cached data from
            // before the new field existed.
            IProcessService pService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            pService.ResetMetaDataCache();
            //清空所有缓存
            ObjectCache cache = MemoryCache.Default;
            foreach (var item in cache)
            {
                cache.Remove(item.Key);
            }

        }

        private void CheckBeforeSave(LabelControlInfo dto, Guid voucherId)
        {
            this.CommonCheck(dto, voucherId);
        }
        /// <summary>
        /// Skips the check when the stored record's FieldName equals the new one ignoring case,
        /// because the record would otherwise match itself. If no stored record is found, the check
        /// runs.
        /// </summary>
        private void CheckBeforeUpdate(LabelControlInfo dto, Guid voucherId)
        {
            LabelControlInfo oldDto = FindById(dto.ID);
            if (oldDto != null && String.Compare(dto.FieldName, oldDto.FieldName, true) == 0)
            {
                return;//修改DTO名称时未发生更改
            }

            this.CommonCheck(dto, voucherId);
        }
        /// <summary>
        /// 新建单据转实体字段时选择的字段，和该字段同名的评估字段查看使用
        /// 传入的参数，判断是否保存或者修改的时候需要调用
        /// </summary>
        /// <param name="dto">包括单据Id，实体名称</param>
        private void CommonCheck(LabelControlInfo dto, Guid voucherId)
        {
            // Throws when the voucher already has a label control with this FieldName, ignoring
            // case. A missing voucher or an empty control list passes the check.
            VoucherInfo vouInfo = voucherService.FindById(voucherId);
            if (vouInfo != null && vouInfo.LabelControls != null && vouInfo.LabelControls.Count > 0)
            {
                if (FindLabelControlInfo(vouInfo, dto.FieldName) != null)
                    throw new Exception("该单据已存在该实体字段，请选择其他实体字段");
            }
        }
        /// <summary>
        /// Linear scan that returns the first case-insensitive match, or null if there is none.
        /// </summary>
        private LabelControlInfo FindLabelControlInfo(VoucherInfo vouInfo, string fieldName)
        {
            foreach (LabelControlInfo info in vouInfo.LabelControls)
            {
                if (String.Compare(info.FieldName, fieldName, true) == 0)
                {
                    return info;
                }
            }
            return null;
        }

        #region 显示态的Check
        private void CheckBeforeCreate(string voucherID, string fieldName)
        {
            this.CommonCheck(voucherID, fieldName);
        }

        /// <summary>
        /// Unlike the overload above, this one loads the old record through CurrentService and
        /// counts stored rows instead of scanning the voucher's control list.
        /// </summary>
        private void CheckBeforeUpdate(LabelControlInfo dto)
        {
            LabelControlInfo oldDto = CurrentService.FindById(dto.ID);
            if (String.Compare(oldDto.FieldName, dto.FieldName, true) != 0)
            {
                this.CommonCheck(dto.VoucherID.ToString(), dto.FieldName);
            }
        }
        private void CommonCheck(string voucherID, string fieldName)
        {
            // Quotes in both values are doubled before they go into the filter. For example, a
            // field name of O'Name becomes O''Name.
            String cond = string.Format("VoucherID='{0}' AND FieldName='{1}'", EscapeSqlValue(voucherID), EscapeSqlValue(fieldName));
            // Counts stored LabelControlInfo rows for this voucher and field name. Any count above
            // zero rejects the field.
            int cc = CurrentService.FindTotalCount(new LabelControlInfo(), cond);
            if (cc > 0)
                throw new Exception("该单据的明细栏目中已使用了此实体字段，请选择其他实体字段");
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
        /// <summary>
        /// 重载保存卡片数据
        /// </summary>
        public override void Update(LabelControlInfo dto)
        {
            // Derived fields are filled before the duplicate check. The voucher ID comes from the
            // cached voucherName, not from dto.VoucherID.
            this.RefreshDTO(dto);

            //检查是否重复
            String voucherId = this.GetVoucherIdByVoucherName(voucherName);
            Guid vouId = new Guid(voucherId);
            CheckBeforeUpdate(dto, vouId);
            // A new IArchService is resolved here instead of using the field. Unlike Create,
            // Update clears no caches.
            IArchService ss= ServiceFactory.getService(typeof(IArchService)) as IArchService;
            ss.UpdateVoucherHeadField(voucherId, dto);
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            // Ajax requests read the query values again, so Create and Update have voucherName and
            // tabName.
            this.InitCardInfo();
        }


        #region 取得主子表元数据信息
        /// <summary>  
        /// 通过单据名称获得单据的表信息
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public List<Array> GetTableNames(String voucherName)
        {
            // Each table becomes a three-string array of ID, Name and Title. With no tables the
            // result is an empty list, not null.
            List<Array> list = new List<Array>();
            IList<TableInfo> infos = this.CurrentService.GetVoucherTableInfosByVoucherName(voucherName);
            if (infos != null && infos.Count > 0)
            {
                foreach (TableInfo info in infos)
                {

                    String[] childs = new String[3];
                    childs[0] = info.ID.ToString();
                    childs[1] = info.Name;
                    childs[2] = info.Title;
                    list.Add(childs);
                }
            }

            return list;
        }
        /// <summary>  
        /// 通过单据名称获得单据的基本样式
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public List<Array> GetVoucherContorlInfo(String voucherName)
        {
            // Each control becomes Name, Top and Left as strings. With no controls the result is
            // an empty list.
            List<Array> list = new List<Array>();
            IList<LabelControlInfo> infos = this.CurrentService.GetVoucherControls(voucherName);
            if (infos != null && infos.Count > 0)
            {
                foreach (LabelControlInfo info in infos)
                {

                    String[] childs = new String[3];
                    childs[0] = info.Name;
                    childs[1] = info.Top.ToString();
                    childs[2] = info.Left.ToString();
                    list.Add(childs);
                }
            }

            return list;
        }

        [AjaxMethod]
        public List<Array> GetRefDTORefData(String refDataSource)
        {
            List<Array> list = new List<Array>();
            // Looks up one row by its DataSourceKey column. A match gives a one-element list
            // holding ID, key, name and category. No match returns null, not an empty list.
            DataRow row = this.CurrentService.GetRefData("DataSourceKey", refDataSource);
            if (row != null)
            {
                String[] childs = new String[4];
                childs[0] = row["ID"].ToString();
                childs[1] = row["DataSourceKey"].ToString();
                childs[2] = row["DataSourceName"].ToString(); ;
                childs[3] = row["CategoryData"].ToString(); ;
                list.Add(childs);
                return list;
            }
            return null;

        }
        /// <summary>
        /// 根据枚举ID，查询该枚举的Name
        /// </summary>
        /// <param name="enumId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public String GetEnumNameById(String enumId)
        {
            List<Array> list = new List<Array>();
            IEnumService service = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // Returns null when no enum is found for the ID.
            EnumObj enumObj = service.getEnum(enumId);
            if (enumObj != null)
            {
                return enumObj.Name;
            }
            return null;
        }

        [AjaxMethod]
        public List<string> GetRefDtoInfo(string dtoPropId)
        {
            // A null or empty ID returns null before parsing. Text that is not a GUID makes new
            // Guid throw.
            if (string.IsNullOrEmpty(dtoPropId))
                return null;

            DTOPropertyDTO dtoProp = dtoPropertyService.FindById(new Guid(dtoPropId));
            if (dtoProp != null && dtoProp.IdDTO != null)
            {
                // Follows the property's IdToDTO to the referenced DTO and returns its ID and
                // Name. If the property or the DTO is not found, the result is null.
                DTOObjDTO dto = dtoService.FindById(dtoProp.IdToDTO);
                if (dto != null)
                {
                    return new List<String> { dto.ID.ToString(), dto.Name };

                }

            }
            return null;
        }
        #endregion



        /// <summary>
        /// 删除卡片数据
        /// </summary>
        [AjaxMethod]
        public Boolean Delete(String Id)
        {
            // Returns false when no record has this ID. Otherwise it deletes through the arch
            // service, keyed by the record's voucher ID, and returns true. Exceptions reach the
            // caller.
            LabelControlInfo model = this.CurrentService.FindById(new System.Guid(Id));
            if (model == null)
            {
                return false;
            }
            try
            {

                this.archService.DeleteVoucherHeadField(model.VoucherID.ToString(), model.ID.ToString());
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return true;
        }

        public String GetVoucherIdByVoucherName(String voucherName)
        {
            // Returns the ID as text. Create and Update parse it with new Guid.
            string voucherID = CurrentService.GetVoucherIdByVoucherName(voucherName);

            return voucherID;
        }
        public String GetTabId(String voucherName, String tabName)
        {
            return CurrentService.GetTabId(voucherName, tabName);
        }

        private void RefreshDTO(LabelControlInfo dto)
        {
            // FieldTypeEnu and ControlTypeEnu must be set. FormatEnu may be null, which gives an
            // empty Format. For a Name of Qty, LabelID becomes lbl_Qty and ControlID becomes Qty.
            dto.FieldType = dto.FieldTypeEnu.Name;
            dto.ControlType = dto.ControlTypeEnu.Code;
            dto.LabelID = "lbl_" + dto.Name;
            dto.ControlID = dto.Name;
            dto.OriginalTitle = dto.Title;
            dto.Format = dto.FormatEnu == null ? "" : dto.FormatEnu.Name;
        }

        [AjaxMethod]
        public DTOPropertyDTO GetDTOPropertyObj(string Id)
        {
            // An Id that is not GUID text makes new Guid throw.
            return dtoPropertyService.FindById(new Guid(Id)) as DTOPropertyDTO;
        }
    }
}
