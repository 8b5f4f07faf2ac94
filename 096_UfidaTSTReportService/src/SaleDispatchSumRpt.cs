/*
 * Builds the SQL for a sales dispatch summary over ST_RDRecord_b lines of two fixed voucher types,
 * plus a drill-through query for the matching line ids. InitReportSqlContext lets the base fill
 * the shared sqlContext, resolves the unit column into idUnit, and registers unit and price
 * left-join mappings, sub-quantity and cumulative-quantity expressions, and the permission
 * mapping. GetReportSql reads that context's search plan, adds joins the framework fragments lack,
 * then filters on source type, retail customers, price strategy, promotion scheme and promotion
 * voucher code. ToSqlInList turns comma-separated choices into IN lists. ExecuteAssociate relies
 * on base initialization of sqlContext only.
 */
namespace Ufida.T.ST.Report.Service {
	using System;
	using System.Text;
	using System.Collections.Generic;
	using Ufida.T.BAP.BusinessApplication.Report;
	using Ufida.T.BAP.BusinessApplication.Report.Sum;
	using Ufida.T.BAP.Base.Report;
	using Ufida.T.BAP.BusinessApplication.Report.Util;
	using Ufida.T.BAP.Base;
	using Ufida.T.SCM.Base;

	/// <summary>
	/// 销售出库单汇总表
	/// </summary>
	public class SaleDispatchSumRpt:SumReportTemplateBase, IReportAssociate {
		/// <summary>
		/// 默认计算别名
		/// </summary>
		private string DefaultUnit = "idUnitByStock";//基本计量单位

		/// <summary>
		/// 数量精度
		/// </summary>
		private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

		/// <summary>
		/// Unit column name on the inventory table, resolved in InitReportSqlContext and used in
		/// the ReportSubunitName and ReportSubunitPrice join conditions.
		/// </summary>
		private string idUnit;

		/// <summary>
		/// 获取报表查询语句
		/// </summary>
		/// <param name="sqlResult"></param>
		/// <returns></returns>
		protected override string GetReportSql(ReportSqlResult sqlResult) {
			var sb = new StringBuilder("select ");
			sb.Append(sqlResult.SelectSql);
			// Holds filters placed right after WhereSql, each beginning with "and". The
			// source-type filter is applied only when the search item exists and its BeginValue is
			// non-empty.
			var source = "";
			//当传入来源单据的时候用情况
			if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Length != 0) {
				// Case-insensitive containment test: a value holding this id widens the filter to
				// this id plus a second fixed one.
				if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5794d3dd-7fe4-4b5c-af53-d21ddc13bf16")) {
					source += "And (RDRecord_b.IDSourceVoucherType in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')) ";
				} else if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null) {
					// Any other value is used whole as a single quoted item with quotes doubled,
					// so a,b becomes in('a,b') and is not split into two items.
					source += "And (RDRecord_b.IDSourceVoucherType in('" + ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Replace("'", "''") + "')) ";
				}
			}
			// The header join is appended only when the lowercased join text lacks this exact
			// condition spelling; later filters depend on the RDRecord alias.
			sb.Append(sqlResult.JoinSql);
			//如果连接字符串里面没有包含表头表关联的时候进行强制关联一次
			if (!sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idrdrecorddto=rdrecord.id")) {
				sb.Append(" inner join ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id ");//表头表
			}
			// The select test is case-sensitive on "Baseunit.", while the join test compares
			// lowercased text.
			if (sqlResult.SelectSql.Contains("Baseunit.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idbaseunit=baseunit.id")) {
				sb.Append(" inner join AA_unit as BaseUnit on RDRecord_b.idBaseUnit=BaseUnit.id ");//基本计量单位关联
			}

			//新增辅计量单位关联
			if (sqlResult.SelectSql.Contains("SubUnit.")) {
				// Both the SubUnit and Inventory joins are guarded so they are not added twice;
				// the Inventory test is case-sensitive on the raw join text.
				if (!sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idsubunit=subunit.id")) {
					// Joins the SubUnit alias on the line's sub unit column.
					sb.Append(" left join AA_unit as SubUnit  on RDRecord_b.idSubUnit= SubUnit.id ");//辅计量单位关联
				}
				if (!sqlResult.JoinSql.Contains("AA_Inventory")) {
					sb.Append(" inner join  AA_Inventory  as Inventory on RDRecord_b.idinventory=Inventory.id ");//存货档案关联
				}
				// Placed after the two joins above because it references the SubUnit and Inventory
				// aliases; the left join keeps lines without a unit price.
				sb.Append(" LEFT JOIN AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and Inventory.id=SubUnitPrice.idinventory ");
			}

			// Each promotion or price-source lookup is joined only when the select references its
			// alias. All of them are left joins, so lines without such a reference still appear.
			if (sqlResult.SelectSql.Contains("PriceStrategyType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPriceStrategyType=PriceStrategyType.id")) {
				sb.Append(" left join AA_SalePriceSource as PriceStrategyType on RDRecord_b.PriceStrategyTypeId=PriceStrategyType.id ");//价格来源
			}
			if (sqlResult.SelectSql.Contains("PromotionSingleType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionSingleType=PromotionSingleType.id")) {
				// Single-item and gift promotion types both read from the same enum item list,
				// filtered by one fixed enum id, through separate aliases.
				sb.Append(" left join (select id,name from eap_EnumItem where idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionSingleType on RDRecord_b.PromotionSingleTypeID=PromotionSingleType.id ");//单品促销类型
			}
			if (sqlResult.SelectSql.Contains("PromotionPresentType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionPresentType=PromotionPresentType.id")) {
				sb.Append(" left join (select id,name from eap_EnumItem where  idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionPresentType on RDRecord_b.PromotionPresentTypeID=PromotionPresentType.id ");//赠送促销类型
			}
			if (sqlResult.SelectSql.Contains("PromotionSingleVoucher.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionSingleVoucher=PromotionSingleVoucher.id")) {
				// Single-item and gift promotion vouchers both resolve their code from
				// PR_SalesPromotion under separate aliases.
				sb.Append(" left join (select id,code from PR_SalesPromotion) as PromotionSingleVoucher on RDRecord_b.PromotionSingleVoucherID=PromotionSingleVoucher.id ");//单品促销活动
			}
			if (sqlResult.SelectSql.Contains("PromotionPresentVoucher.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionPresentVoucher=PromotionPresentVoucher.id")) {
				sb.Append(" left join (select id,code from PR_SalesPromotion) as PromotionPresentVoucher on RDRecord_b.PromotionPresentVoucherID=PromotionPresentVoucher.id ");//赠送促销活动
			}
			//引入中间表如果有中间表则取ID
			if (STSqlHelper.GetInventoryCentreArgu(sqlContext)) {
				// When the inventory-centre argument is set, the query string's partnerID limits
				// idinventory. A missing value becomes an empty string, which gives
				// idinventory=''. Quotes are doubled.
				var partnerId = Convert.ToString(((ReportSqlContext)sqlContext).QueryString["partnerID"]) ?? string.Empty;
				source = source + " and RDRecord_b.idinventory='" + partnerId.Replace("'", "''") + "'";
			}
            // The where fragment goes first so that source, which starts with "and", extends it.
            sb.Append(sqlResult.WhereSql);
			sb.Append(" " + source);
			sb.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo));
			sb.Append(sqlResult.DataAuthSql);
			//增加权限过滤项，构造sql
			sb.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());
			//销售发货单（单据类型应为：销售发货单）

			if (((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"] != null) {
				// The retail-customer exclusion applies only when this search item exists. Any
				// BeginValue other than exactly "1", including null, drops partners whose
				// SellCustomer is 1.
				var includeRetail = ((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"].BeginValue;
				var strSql = string.Empty;
				if (!"1".Equals(includeRetail)) {
					strSql = " AND (RDRecord.idpartner  NOT IN (SELECT id FROM AA_Partner WHERE SellCustomer=1))";
					sb.Append(strSql);
				}
			}
			// Limits headers to two fixed voucher types whatever the search input is.
			sb.Append(" and RDRecord.IDVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')  ");
			if (((ReportSqlContext)sqlContext).SearchPlanItems["PriceStrategyType"] != null) {
				// A non-empty price strategy choice becomes an IN list through ToSqlInList; for
				// example, 3, 'x' gives in (3,'x').
				var priceStrategyType = ((ReportSqlContext)sqlContext).SearchPlanItems["PriceStrategyType"].BeginValue;
				if (!string.IsNullOrEmpty(priceStrategyType)) {
					sb.Append(" AND PriceStrategyTypeId in (" + ToSqlInList(priceStrategyType) + ") ");
				}
			}
			if (((ReportSqlContext)sqlContext).SearchPlanItems["PriceStrategyScheme"] != null) {
				// One converted list is reused for both promotion type columns, so a line matches
				// if either its single-item or its gift promotion type is listed.
				var promotionSchemeCode = ((ReportSqlContext)sqlContext).SearchPlanItems["PriceStrategyScheme"].BeginValue;
				if (!string.IsNullOrEmpty(promotionSchemeCode)) {
					promotionSchemeCode = ToSqlInList(promotionSchemeCode);
					sb.Append(" AND (PromotionSingleTypeID in (" + promotionSchemeCode + ")  or PromotionPresentTypeID in (" + promotionSchemeCode + "))");
				}
			}
			if (((ReportSqlContext)sqlContext).SearchPlanItems["PromotionVoucherCode"] != null) {
				var promotionCampaignCd = ((ReportSqlContext)sqlContext).SearchPlanItems["PromotionVoucherCode"].BeginValue;
				if (!string.IsNullOrEmpty(promotionCampaignCd)) {
					// Quotes are doubled and the code is wrapped in % on both sides, so either
					// promotion voucher code matches on any substring.
					promotionCampaignCd = promotionCampaignCd.Replace("'", "''");
					sb.Append(" AND (PromotionPresentVoucherCode like '%" + promotionCampaignCd + "%'  or PromotionSingleVoucherCode like '%" + promotionCampaignCd + "%')");
				}
			}
			//增加效期范围过滤条件
			var sqlcExpiryWhere = SCMHelper.GetExpiryWhereSql((ReportSqlContext)sqlContext);
			// The expiry condition is the last filter; group by and order by must follow every
			// where condition.
			sb.Append(sqlcExpiryWhere);
			sb.Append(" group by " + sqlResult.GroupBySql);
			sb.Append(" " + sqlResult.OrderBySql);
			return sb.ToString();
		}

		/// <summary>
		/// 将逗号分隔的取值转换为IN列表
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		private static string ToSqlInList(string values) {
			// Splits on commas, trims each part and strips one pair of surrounding single quotes.
			// Whole numbers are emitted bare; everything else is quoted with inner quotes doubled.
			// For example, 7, 'abc', o'k gives 7,'abc','o''k'.
			var items = new List<string>();
			foreach (var part in values.Split(',')) {
				var item = part.Trim();
				// Requires length two or more, so a lone quote is not stripped to nothing; ''
				// becomes an empty item.
				if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'")) {
					item = item.Substring(1, item.Length - 2);
				}
				long number;
				// long.TryParse normalizes numbers, so 007 is emitted as 7. Values beyond the long
				// range, or empty values, become quoted strings; an empty input string yields ''.
				items.Add(long.TryParse(item, out number) ? number.ToString() : "'" + item.Replace("'", "''") + "'");
			}
			return string.Join(",", items.ToArray());
		}

		/// <summary>
		/// 初始化查询条件
		/// </summary>
		/// <param name="c">查询条件</param>
		/// <returns></returns>
		protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c) {
			// Base initialization runs first because the code below adds mappings and fields to
			// the sqlContext it fills; its return value is ignored.
			base.InitReportSqlContext(c);
			// GetSubUnit resolves the unit column with DefaultUnit passed in. With idUnitByStock,
			// the name join reads inventory.idUnitByStock=ReportSubunitName.id.
			string join;

			//默认计量单位
			idUnit = SCMHelper.GetSubUnit((ReportSqlContext)sqlContext, DefaultUnit);

			//关联过滤条件
			join = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
			((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join",
				"Inventory", join, "False"));

			// The price mapping uses the same unit column and the inventory id. In
			// CumulativeSaleDispatchBaseQuantity below, a base unit whose Changetype1 is one of
			// two fixed ids takes cumulativeSaleDispatchQuantity when the line unit equals its
			// base unit, and cumulativeSaleDispatchQuantity2 otherwise. Every other change type
			// takes cumulativeSaleDispatchQuantity.
			join = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
			((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join",
				"Inventory", join, "False"));

			((ReportSqlContext)sqlContext).SpecialFields.Add("SubUnit", "ReportSubunitName.name");//辅计量单位
			((ReportSqlContext)sqlContext).SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.basequantity", "RDRecord_b.subQuantity"));//辅计量单位数量

			((ReportSqlContext)sqlContext).SpecialFields.Add("CumulativePurchaseArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b", "RDRecord_b.cumulativeSaleDispatchQuantity", "RDRecord_b.cumulativeSaleDispatchQuantity2"));//累计请货辅计量单位数量

			//累计请货基本计量单位数量
			((ReportSqlContext)sqlContext).SpecialFields.Add("CumulativeSaleDispatchBaseQuantity", "case Baseunit.Changetype1 when '2B546B32-645F-4194-9D60-095680384982' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then cumulativeSaleDispatchQuantity else cumulativeSaleDispatchQuantity2 end) " +
																	" when '176EAF90-D977-41A5-98AB-4FCADB4612D7' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then cumulativeSaleDispatchQuantity else cumulativeSaleDispatchQuantity2 end) else cumulativeSaleDispatchQuantity " +
																	" end");
			//累计请货辅数量
			((ReportSqlContext)sqlContext).SpecialFields.Add("CumulativeSaleDispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b", "cumulativeSaleDispatchQuantity", "cumulativeSaleDispatchQuantity2"));//累计请货辅计量单位数量
			((ReportSqlContext)sqlContext).SpecialFields.Add("CustomerInventoryCode", "RDRecord_b.CustomerInventoryCode");//客户存货编码
			((ReportSqlContext)sqlContext).SpecialFields.Add("SourceVoucherCode", "ISNULL(RDRecord_b.SourceVoucherCode,'')");//来源单据号，没有显示为空
			((ReportSqlContext)sqlContext).SpecialFields.Add("BoxNumber", "isnull(RDRecord_b.BoxNumber,'')");
			((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();
			// The same context object that was filled in place is returned.
			return sqlContext;
		}

		/// <summary>
		/// 获取权限类名字和表中字段的映射
		/// </summary>
		/// <returns></returns>
		public static Dictionary<string, string> GetDataAuthFieldMapping() {
			// Maps permission class names to the column expression each one filters, on the header
			// or on the line. A new dictionary is built on every call.
			var Fieldmapping = new Dictionary<string, string>();
			Fieldmapping["DepartmentDTO"] = "RDRecord.iddepartment";//部门
			Fieldmapping["PersonDTO"] = "RDRecord.idclerk";//业务员
			Fieldmapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";//仓库
			Fieldmapping["PartnerDTO"] = "RDRecord.idpartner";//客户
			Fieldmapping["InventoryDTO"] = "RDRecord_b.idinventory";//存货
			Fieldmapping["ProjectDTO"] = "RDRecord_b.idproject";//项目
			return Fieldmapping;
		}

		/// <summary>
		/// 穿透实现
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public ReportAssociateResult ExecuteAssociate(ReportQueryContext c) {
			// Goes through base.InitReportSqlContext and the shared sqlContext, not this class's
			// override, so this call adds no unit joins or special fields.
			base.InitReportSqlContext(c);
			var whereSql = ReportSqlBuilder.GetWhereSql(((ReportSqlContext)sqlContext));
			// Same source-type filter as GetReportSql, with quotes doubled, but without widening
			// to the second id.
			if (((ReportSqlContext)sqlContext).SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && ((ReportSqlContext)sqlContext).SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString() != "") {
				whereSql = whereSql + " and (RDRecord_b.IDSourceVoucherType in('" + ((ReportSqlContext)sqlContext).SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString().Replace("'", "''") + "'))";
			}
			whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo);

			// The where text follows ST_RDRecord_b directly, and DetailIDSql carries the resulting
			// id query.
			var innerSql = " select id from ST_RDRecord_b " + whereSql;
			var associateResult = new ReportAssociateResult {
				DetailIDSql = innerSql
			};
			return associateResult;
		}
	}
}
