/*
 * Runs the card page for voucher tables. Create binds the table to the voucher resolved from
 * voucherName, enables it, clears ParentFieldName and fills OriginalTitle and TableType before
 * saving. When the IDEIsSumDetail field is "true" it also creates a summary table unless one
 * already exists. voucherName comes from the Ajax data in InitAjaxProcess, or from the query
 * string when still null. The Ajax methods return rows as string arrays for the client script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.VoucherTableEditController")]
    public class VoucherTableEditController : BaseInfoCardController<IVoucherTableService, TableInfo>
    {
        private string voucherName = null;
        private IVoucherFieldService voucherFieldService = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
        #region base controller overridings

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        public override TableInfo FindById(object id)
        {
            return base.FindById(id);
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(this.ControllerConfigFolder + "../Js/VoucherTableEditController.js");
        }

        /// <summary>
        /// A SourceVoucherName sent with the Ajax call is stored here; InitCardInfo fills
        /// voucherName from the query string only while it is still null.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("SourceVoucherName"))
            {
                voucherName = data["SourceVoucherName"].ToString();
            }
        }

        #endregion

        #region InitController
        private void InitCardInfo()
        {
            voucherName = base.GetQueryString("SourceVoucherName");
        }

        #endregion

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            base.VoucherInfo.OnRefChanged = "OnRefChangedHandler";
        }

        /// <summary>
        /// Limits the DTORef reference and drop-down to DTOCollection properties of the voucher's
        /// DTO; an empty dtoId leaves them unfiltered. The local voucherFieldService hides the
        /// field of the same name.
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            base.InitStaticVoucherTemplate();

            if (voucherName == null)
                InitCardInfo();

            IVoucherFieldService voucherFieldService = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
            string dtoId = voucherFieldService.GetVoucherDtoIdByVoucherName(voucherName);
            LabelControlInfo info = base.VoucherInfo.FindLabelControl("DTORef");
            if (!string.IsNullOrEmpty(dtoId))
            {
                info.RefWhere = string.Format("idDTO = '{0}' and Type = 'DTOCollection'", dtoId);
                info.DropDownWhere = string.Format("idDTO = '{0}' and Type = 'DTOCollection' ", dtoId);
            }
        }

        /// <summary>
        /// IDEIsSumDetail is read before the save; only "true", in any case, creates a summary
        /// table. Create uses voucherName as already set and does not read the query string itself.
        /// </summary>
        public override void Create(TableInfo dto)
        {
            string isSumDetail = dto.GetFieldValue("IDEIsSumDetail") == null ? null : dto.GetFieldValue("IDEIsSumDetail").ToString();
            string voucherId = GetVoucherIdByVoucherName(voucherName);
            Guid g = new Guid(voucherId);
            //设定任何一张单据下的表头和表体都是为单据所私有
            dto.VoucherID = g;
            //业务界面表头和表体都应该是启用的
            dto.Enable = true;
            dto.ParentFieldName = string.Empty;
            RefreshDTO(dto);

            // The table must be saved first because CreateSumTable reloads it by dto.ID.
            base.Create(dto);
            //添加汇总表头
            if (string.Compare("true", isSumDetail, true) == 0)
            {
                CreateSumTable(dto);
            }
        }

        /// <summary>
        /// Update can add a missing summary table but never removes one.
        /// </summary>
        public override void Update(TableInfo dto)
        {
            string isSumDetail = dto.GetFieldValue("IDEIsSumDetail") == null ? null : dto.GetFieldValue("IDEIsSumDetail").ToString();
            RefreshDTO(dto);
            base.Update(dto);
            //添加汇总表头
            if (string.Compare("true", isSumDetail, true) == 0)
            {
                CreateSumTable(dto);
            }
        }

        /// <summary>
        /// 如果该表头是明细表头，创建汇总表头
        /// </summary>
        private bool CreateSumTable(TableInfo dto)
        {
            if (voucherName == null)
                InitCardInfo();

            // When the table already counts as summary-detail nothing is created and false is
            // returned; otherwise the stored record is reloaded and passed to CreateSumTable.
            if (GetIsSumDetail(dto.Name, voucherName))
            {
                return false;
            }
            else
            {
                TableInfo info = base.CurrentService.FindById(dto.ID);
                return base.CurrentService.CreateSumTable(info) != null;
            }
        }

        /// <summary>
        /// 转换DTO属性为表头属性
        /// </summary>
        /// <param name="dto"></param>
        private void RefreshDTO(TableInfo dto)
        {
            // OriginalTitle is overwritten with Title on every save; TableType is null when no
            // type is chosen.
            dto.OriginalTitle = dto.Title;
            dto.TableType = dto.TableTypeEnu == null ?
                           null : dto.TableTypeEnu.Name;
        }

        private string GetVoucherIdByVoucherName(string voucherName)
        {
            string voucherId = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
            return voucherId;
        }

        #region Ajax Methods

        /// <summary>
        /// Returns a list holding at most one [ID, Code, Name] entry; it is empty when no DTO
        /// matches.
        /// </summary>
        [AjaxMethod]
        public List<Array> GetDTOObjByDTOName(string dtoName)
        {
            List<Array> tableList = new List<Array>();
            var table = base.CurrentService.GetDTOObjByDTOName(dtoName);
            if (table != null)
            {
                string[] item ={
                                   table.ID.ToString(),
                                   table.Code,
                                   table.Name
                               };
                tableList.Add(item);
            }
            return tableList;
        }

        /// <summary>
        /// Returns one [ID, Code, Name] entry per anchor type, or an empty list.
        /// </summary>
        [AjaxMethod]
        public List<Array> GetChildGridAncherTypes()
        {
            List<Array> tableList = new List<Array>();
            var table = base.CurrentService.GetChildGridAncherTypes();
            if (table != null && table.Count > 0)
            {
                foreach (var item in table)
                {
                    string[] dataInfo ={
                                   item.ID.ToString() ,
                                   item.Code.ToString() ,
                                   item.Name
                               };
                    tableList.Add(dataInfo);
                }
            }
            return tableList;
        }

        /// <summary>
        /// Returns one [ID, Name, Title] entry per table of the named voucher, or an empty list.
        /// </summary>
        [AjaxMethod]
        public List<Array> GetTableNames(string voucherName)
        {
            List<Array> tableList = new List<Array>();
            var table = voucherFieldService.GetVoucherTableInfosByVoucherName(voucherName);
            if (table != null && table.Count > 0)
            {
                foreach (var item in table)
                {
                    string[] dataInfo ={
                                   item.ID.ToString() ,
                                   item.Name,
                                   item.Title
                               };
                    tableList.Add(dataInfo);
                }
            }
            return tableList;
        }

        [AjaxMethod]
        public bool GetIsSumDetail(string tableName, string voucherName)
        {
            string voucherId = voucherFieldService.GetVoucherIdByVoucherName(voucherName);
            return base.CurrentService.GetIsSumDetail(tableName, voucherId);
        }

        /// <summary>
        /// Returns false when the table is not found; otherwise it deletes through the table
        /// service and any exception propagates to the caller.
        /// </summary>
        [AjaxMethod]
        public bool Delete(string Id)
        {

            TableInfo table = base.CurrentService.FindById(new Guid(Id));

            if (table == null)
                return false;

            try
            {
                CurrentService.Delete(table);
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }

        #endregion
    }
}
