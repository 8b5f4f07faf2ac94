/*
 * Serves a card page for business-operation detail records, which are identified by a menu code,
 * an operation name and a view type. InitAjaxProcess copies request fields into a Parameters
 * object and stores it as InitArgument. GetInstance casts its argument to Parameters and builds a
 * new DTO only when no operation name is given. SetDTO stamps the code and view type from the raw
 * request before the base save runs. The Ajax lookup and delete methods build SQL text with
 * string.Format, pass every caller-supplied value through EscapeSql, and query through a service
 * resolved from ServiceFactory on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.DTO.Voucher;
using System.Web.UI.WebControls;
using ModelNavigaFramewk;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.VCache;
using Ufida.T.BAP.Web.Base.Attribute;
using System.Data;
using Ufida.T.EAP.Data;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Schema;
using Ufida.T.EAP.Domains;
using Microsoft.Practices.EnterpriseLibrary.Data;
using AjaxPro;
using Ufida.T.Performance;
using Ufida.T.EAP.LANVAVIA.Menu.XmlHandler;




namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// Holds the request values read by InitAjaxProcess. Every field starts as an empty string, so
    /// a missing key leaves "" rather than null, and the viewType comparisons and
    /// IsNullOrWhiteSpace checks still work.
    /// </summary>
    public class Parameters
    {
        public string action = "";
        public string menuCode = "";
        public string opName = "";
        public string viewType = "";
        public string id = "";
        public string idMain = "";
    }

    /// <summary>
    /// 业务操作明细档案控制器
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.BusOperationDetailEdit")]
    public class BusOperationDetailEditController : BaseInfoCardController<IBusOperationService, BusOperationDTO>
    {
        /// <summary>
        /// 外网通过菜单编码获得toobarId
        /// </summary>
        /// <param name="menuCode"></param>
        /// <param name="opName"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetToolBarID(string menuCode, string opName, string viewType)
        {
            string sql = "operationName='{0}' and code='{1}' and viewType='{2}'";
            // Each value is escaped before it goes inside the quotes, so opName "a'b" becomes
            // 'a''b' in the filter.
            sql = string.Format(sql, EscapeSql(opName), EscapeSql(menuCode), EscapeSql(viewType));

            IBusOperationService service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationService))) as IBusOperationService;

            UFTable tb = service.FindTable("id", sql);

            // Only the first matching row is read. With no match, Rows[0] throws, so callers must
            // pass an existing menuCode, opName and viewType combination.
            string toolbarId = (tb.DataTable.Rows[0]["id"]).ToString();

            return toolbarId;

        }
        /// <summary>
        /// 删除代码编辑模板信息
        /// </summary>
        /// <param name="menuCode"></param>
        /// <param name="opName"></param>
        /// <param name="viewType"></param>
        [AjaxMethod]
        public void Delete(string menuCode, string opName, string viewType)
        {
            var count = 0;
            string strWhere = string.Format("operationName='{0}' and code='{1}' and viewType='{2}'", EscapeSql(opName), EscapeSql(menuCode), EscapeSql(viewType));
            // FindFirst reports the total number of matches through count, which lets the checks
            // below tell none, one and many apart.
            BusOperationDTO dto = this.CurrentService.FindFirst(ref count, new BusOperationDTO(), strWhere, 0);

            if (dto == null)
                throw new Exception("根据条件menuCode：" + menuCode + ";opName:" + opName + ";viewType：" + viewType + " 没有找到相应的数据");

            // More than one match means the three values don't pick out a single record, so the
            // method throws instead of deleting one of them.
            if (count > 1)
                throw new Exception("根据条件menuCode：" + menuCode + ";opName:" + opName + ";viewType：" + viewType + " 找到了多条数据");

            this.CurrentService.Delete(dto);
            // Clears every cache through CacheManager.ClearAll once the record is deleted.
            this.ClearCache();
        }

        [AjaxMethod]
        public string GetIDBusoperationmain(string menuCode, string viewType)
        {
            // The view type selects a fixed id. Any value other than "1", "2" or "4" leaves it
            // empty, and the query then compares ViewType with ''.
            string idBusoperationmain = "";
            if (viewType == "1")
            {
                idBusoperationmain = "10CBC494-559A-4C38-97E9-CC8523FB906A";
            }
            if (viewType == "2")
            {
                idBusoperationmain = "E9E4A568-D220-4860-819F-A467337C0EF2";
            }
            if (viewType == "4")
            {
                idBusoperationmain = "35169287-A366-4362-A622-5DE00014AB5C";
            }

            // The mapped id fills the second placeholder without escaping, because it is either
            // one of the constants above or empty.
            string sql = @"select b.id from EAP_Menu m left join EAP_BusOperationMain b on m.id=b.idMenu where m.Code='{0}' and b.ViewType='{1}'";
            sql = string.Format(sql, EscapeSql(menuCode), idBusoperationmain);
            IBusOperationService service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationService))) as IBusOperationService;
            return (service.FindValue(sql)).ToString();

        }

        /// <summary>
        /// 根据菜单编码获取模型实体的ID
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public String GetMetaDataIDByMenuCode(String menuCode, String tag)
        {
            String strSql = "";
            // Lowercasing lets "DTO" and "dto" select the same query. A null tag throws here.
            tag = tag.ToLower();
            if (tag == "dto")//单据dto
            {
                strSql = "select dto.ID as dtoID,dto.Name, vch.Id as vchID ,vch.*, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_Voucher vch on vi.ParameterValue=vch.name left join eap_DTO dto on vch.DtoName=dto.Name  where m.Code='{0}' and vi.Name='templateName'";
            }
            if (tag == "voucher")//单据
            {
                strSql = "select vch.Id as voucherID ,vch.*, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_Voucher vch on vi.ParameterValue=vch.name  where m.Code='{0}' and vi.Name='templateName'";
            }
            if (tag == "columnset")
            {
                strSql = "select c.Id as columnsetID ,c.*, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join Eap_ColumnSetSolution c on c.Name=vi.ParameterValue  where m.Code='{0}' and vi.Name='columnsetName'";
            }
            // IndexOf matches any tag containing "refset", including "refset_multi". The join
            // accepts a ref-set solution name that equals the column-set name either as is or with
            // "Ref" in front.
            if (tag.IndexOf("refset") != -1)
            {
                strSql = "select rs.ID as refsetID,rs.DataSourceKey, c.Id as columnsetID ,c.*, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join Eap_ColumnSetSolution c on c.Name=vi.ParameterValue left join Eap_RefSet rs on (c.Name=rs.SolutionName or \'Ref\'+ c.Name=rs.SolutionName)  where m.Code='{0}' and vi.Name='columnsetName'";
            }
            if (tag == "search")
            {
                strSql = "select s.Id as sID, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_SearchInfo_Ext s on vi.ParameterValue=s.Name  where m.Code='{0}' and vi.Name='searchName'";
            }
            if (tag == "menu")
            {
                strSql = "select m.id from eap_menu m  where m.Code='{0}'";
            }
            // For "page" and "vouchertype", the menuCode argument carries a view-set name or a
            // voucher-type code instead of a menu code.
            if (tag == "page")
            {
                strSql = "select v.id from Eap_ViewSet v  where v.Name='{0}'";
            }
            if (tag == "vouchertype")
            {
                strSql = "select sv.id from SM_VoucherType sv  where sv.code='{0}'";
            }

            // If no tag matched, strSql is still empty and Format returns an empty string, which
            // is then sent to FindDataTable.
            strSql = string.Format(strSql, EscapeSql(menuCode));
            IBusOperationService service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationService))) as IBusOperationService;
            DataTable dt = service.FindDataTable(strSql);
            if (tag != "refset_multi")
            {
                // Single-result tags return the first column of the first row, which requires at
                // least one row.
                return dt.Rows[0][0].ToString();
            }
            else
            {
                //可能会有多种参照类型绑定到同一个控制器活动，返回id用，隔开。（backupbusoperation模型同理）
                string id = "";
                // For "refset_multi", the first column of every row is joined: ids A and B give
                // "A,B", and zero rows give "".
                foreach (DataRow dr in dt.Rows)
                {
                    id += dr[0].ToString() + ",";
                }
                id = id.TrimEnd(',');
                return id;
            }
        }
        /// <summary>
        /// 根据单据类型ID清除单据编码设置
        /// </summary>
        /// <param name="voucherTypeID"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string DeleteVoucherSetting(string voucherTypeID)
        {
            IBusOperationService service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationService))) as IBusOperationService;
            // One batch sends both statements. It hides coding on the voucher type and removes
            // that type's prefix coding-rule relations, and both statements use the same escaped
            // id.
            string strSqlDel = @"update SM_VoucherType set isCodingVisible=0 where id='{0}' 
                              delete from SM_CodingRuleRelationWithPrefixion where idvouchertype='{0}'";
            strSqlDel = string.Format(strSqlDel, EscapeSql(voucherTypeID));
            // Returns the service's ExcuteNoneQuery result as text.
            return service.ExcuteNoneQuery(strSqlDel).ToString();
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(ControllerConfigFolder + "../Js/BusOperationDetailEdit.js");
        }
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            var record = new Parameters();//用来放置传递的参数
            // The same Parameters instance is filled after it is assigned, so InitArgument sees
            // every field set below.
            this.InitArgument = record; //往业务模型中传递参数

            if (data.ContainsKey("action")) record.action = data["action"].ToString();
            if (data.ContainsKey("menuCode")) record.menuCode = data["menuCode"].ToString();
            if (data.ContainsKey("opName")) record.opName = data["opName"].ToString();
            if (data.ContainsKey("viewType")) record.viewType = data["viewType"].ToString();
            if (data.ContainsKey("id")) record.id = data["id"].ToString();
            if (data.ContainsKey("idMain")) record.idMain = data["idMain"].ToString();

            // The base is called last, so InitArgument is already filled when the base processing
            // runs.
            base.InitAjaxProcess(data);
        }



        protected override void SetToolbarState()
        {
            //控制工具条按钮 隐藏或显示 
        }

        protected override void SetVoucherControlState()
        {
            // 控制表体表头表尾按钮等 隐藏或显示 

        }
        protected override void SetVoucherState()
        {
            // 处理表头（表头表体）是否可修改的状态，适合业务条件需要单据表头不可编辑的情况

        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            VoucherInfo.SetFieldValue(BusinessConst.ONREFCHANGED, BusinessConst.ONHEADREFCHANGEDHANDLER); // VTBiz 引用方式进行单据的设计，对指定表头字段进行OnRefChange绑定

        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        public override void SetDTO(BusOperationDTO dto)
        {
            // A blank or missing action means a new record. Only then are code and view type taken
            // from the request, and in that case the menuCode and viewType keys must be present or
            // the indexer throws.
            string action = "";
            if (this.AjaxActionContext.RequestData.ContainsKey("action"))
            {
                action = this.AjaxActionContext.RequestData["action"].ToString();
            }
            if (string.IsNullOrWhiteSpace(action))
            {
                dto.Code = this.AjaxActionContext.RequestData["menuCode"].ToString();
                string viewType = this.AjaxActionContext.RequestData["viewType"].ToString();
                // Only "1" and "2" are applied, which also guarantees that int.Parse succeeds. Any
                // other view type leaves dto.ViewType as it was.
                if (viewType == "1" || viewType == "2")
                {
                    dto.ViewType = int.Parse(viewType);
                }
            }

            base.SetDTO(dto);
        }
        /// <summary>
        /// 重写加载方法
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override BusOperationDTO GetInstance(object args)
        {
            // The cast requires args to be a Parameters instance, as InitAjaxProcess sets it. Any
            // other type throws InvalidCastException.
            var arg = ((Parameters)args);
            // A non-blank opName returns null instead of a new instance. Only requests without an
            // operation name get a fresh DTO with code and view type filled in.
            if (string.IsNullOrWhiteSpace(arg.opName))
            {
                var dto = this.CurrentService.GetInstance(args);
                dto.Code = arg.menuCode;

                if (arg.viewType == "1" || arg.viewType == "2")
                {
                    dto.ViewType = int.Parse(arg.viewType);
                }
                this.ClearCache();
                return dto;
            }
            else
            {
                return null;
            }

        }

        private void ClearCache()
        {
            //清空缓存
            CacheManager.ClearAll();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so a value cannot close the SQL literal. Null passes
            // through, and string.Format writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
