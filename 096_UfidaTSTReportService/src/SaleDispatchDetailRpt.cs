/*
 * Builds the SQL for a detail report over RDRecord header rows and RDRecord_b line rows limited to
 * two voucher types. GetReportSql starts from base-built fragments and adds left joins only for
 * lookup aliases that the select list uses but the base joins lack. It then builds the where text
 * either from the associate service (drill-through) or from the normal search filter plus optional
 * search-plan items. BuildIdList normalizes the comma-separated id input of two of those items.
 * InitReportSqlContext runs base setup and registers field aliases and the data-authority mapping
 * on the shared sqlContext before GetReportSql reads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;

namespace Ufida.T.ST.Report.Service
{
	/// <summary>
	///销售出库单明细表
	/// </summary>
	public class SaleDispatchDetailRpt : DetailReportTemplateBase
	{
		#region 扩展方法
		protected override string GetReportSql(ReportSqlResult sqlResult)
		{
			StringBuilder joinSql = new StringBuilder("select ");
			joinSql.Append(sqlResult.SelectSql);
			joinSql.Append(sqlResult.JoinSql);

			// Each extra join is added only when the select list refers to the alias (for example
			// "PriceStrategyType.") and the lowercased base join text lacks the listed ON text.
			// Without the join, the select would name an alias that no table defines.
			if (sqlResult.SelectSql.Contains("PriceStrategyType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPriceStrategyType=PriceStrategyType.id"))
			{
				joinSql.Append(" left join AA_SalePriceSource as PriceStrategyType on RDRecord_b.PriceStrategyTypeId=PriceStrategyType.id ");
			}

			if (sqlResult.SelectSql.Contains("PromotionSingleType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionSingleType=PromotionSingleType.id"))
			{
				// Both promotion-type aliases read names from the same eap_EnumItem set, selected
				// by one idEnum.
				joinSql.Append(" left join (select id,name from eap_EnumItem where idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionSingleType on RDRecord_b.PromotionSingleTypeID=PromotionSingleType.id ");
			}

			if (sqlResult.SelectSql.Contains("PromotionPresentType.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionPresentType=PromotionPresentType.id"))
			{
				joinSql.Append(" left join (select id,name from eap_EnumItem where  idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionPresentType on RDRecord_b.PromotionPresentTypeID=PromotionPresentType.id ");
			}

			if (sqlResult.SelectSql.Contains("PromotionSingleVoucher.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionSingleVoucher=PromotionSingleVoucher.id"))
			{
				// The voucher aliases expose only id and code from PR_SalesPromotion, enough to
				// show a promotion code.
				joinSql.Append(" left join (select id,code from PR_SalesPromotion) as PromotionSingleVoucher on RDRecord_b.PromotionSingleVoucherID=PromotionSingleVoucher.id ");
			}

			if (sqlResult.SelectSql.Contains("PromotionPresentVoucher.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idPromotionPresentVoucher=PromotionPresentVoucher.id"))
			{
				joinSql.Append(" left join (select id,code from PR_SalesPromotion) as PromotionPresentVoucher on RDRecord_b.PromotionPresentVoucherID=PromotionPresentVoucher.id ");
			}


			StringBuilder whereSql = new StringBuilder();
			//联查
			if (sqlContext.ReportSearchType == ReportSearchType.Detail || sqlContext.ReportSearchType == ReportSearchType.Associate)
			{
				IReportAssociate er = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
				queryContext.ReportName = sqlContext.QueryString["SourceReportName"];

				// When the user drills in from RE_StoreRunSumRpt, filter values come back by name
				// in DetailIDSqlOfDict and the line-id subquery is rebuilt here. A missing key
				// gives null, which skips that condition. Unlike the retail report, no store
				// filter is read.
				if (queryContext.ReportName == "RE_StoreRunSumRpt")
				{
					#region
					var result = er.ExecuteAssociate(queryContext);
					string voucherBeginDate = result.DetailIDSqlOfDict.ContainsKey("voucherBeginDate") ? result.DetailIDSqlOfDict["voucherBeginDate"] : null;
					string voucherEndDate = result.DetailIDSqlOfDict.ContainsKey("voucherEndDate") ? result.DetailIDSqlOfDict["voucherEndDate"] : null;
					string voucherState = result.DetailIDSqlOfDict.ContainsKey("voucherState") ? result.DetailIDSqlOfDict["voucherState"] : null;
					string marketingOrgan = result.DetailIDSqlOfDict.ContainsKey("MarketingOrgan") ? result.DetailIDSqlOfDict["MarketingOrgan"] : null;
					string isSubMarketingOrgan = result.DetailIDSqlOfDict.ContainsKey("isSubMarketingOrgan") ? result.DetailIDSqlOfDict["isSubMarketingOrgan"] : null;
					string onlySearchChild = result.DetailIDSqlOfDict.ContainsKey("OnlySearchChild") ? result.DetailIDSqlOfDict["OnlySearchChild"] : null;
					string departmentIDs = result.DetailIDSqlOfDict.ContainsKey("departmentIDs") ? result.DetailIDSqlOfDict["departmentIDs"] : null;

					whereSql.Append(" where 1=1");
					if (!string.IsNullOrEmpty(voucherBeginDate))
					{
						whereSql.Append(" and st_rdrecord.voucherdate>='" + voucherBeginDate + "'");
					}
					if (!string.IsNullOrEmpty(voucherEndDate))
					{
						whereSql.Append(" and st_rdrecord.voucherdate<='" + voucherEndDate + "'");
					}
					if (!string.IsNullOrEmpty(voucherState))
					{
						whereSql.Append(" and st_rdrecord.voucherstate='" + voucherState + "'");
					}
					if (!string.IsNullOrEmpty(departmentIDs))
					{
						whereSql.Append(" and isnull(st_rdrecord.iddepartment,'00000000-0000-0000-0000-000000000000') in(" + departmentIDs + ")");
					}
					// Organization choice: isSubMarketingOrgan "1" takes the organization plus its
					// direct children. Otherwise OnlySearchChild "1" takes its
					// AA_ParentMarketingOrgan entries other than itself. Otherwise only the
					// organization is taken.
					if (isSubMarketingOrgan == "1")
					{
						whereSql.Append(" and st_rdrecord.idmarketingOrgan in (select id from AA_MarketingOrgan where IDParent =" + marketingOrgan + " or id =" + marketingOrgan + ")");
					}
					else if (onlySearchChild == "1")
					{
						whereSql.Append(" and st_rdrecord.idmarketingOrgan in (select IDSon from AA_ParentMarketingOrgan where IDParent =" + marketingOrgan + " and IDSon <> IDParent)");
					}
					else
					{
						whereSql.Append(" and st_rdrecord.idmarketingOrgan in (" + marketingOrgan + ")");
					}

					// The subquery keeps only lines linked to a SA_SaleDelivery_b row. The link is
					// either a delivery line whose source is this line, or this line's
					// source-relation row for one source type that points at the delivery line.
					// The inner join drops lines with neither link, and repeated ids do not change
					// the IN result.
					string get_rdrecordbids = @" select RDRecordDetailDTO.id from st_rdrecord_b RDRecordDetailDTO 
                                    left join [ST_RDRecordSourceRelation] RDRecordSourceRelation 
                                    on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO and RDRecordSourceRelation.[idsourcevouchertype]='5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' 
                                    inner join SA_SaleDelivery_b SaleDeliveryDetailDTO 
                                    on SaleDeliveryDetailDTO.sourceVoucherDetailId=RDRecordDetailDTO.id or RDRecordSourceRelation.sourceVoucherDetailId=SaleDeliveryDetailDTO.id
                                    where RDRecordDetailDTO.idrdrecorddto in 
                                    (select id from st_rdrecord " + whereSql.ToString() + ")";
					whereSql.Clear();
					whereSql.Append(" where RDrecord_b.id in (" + get_rdrecordbids + ")");
					#endregion
				}
				else
				{
					whereSql.Append(" where RDrecord_b.id in (" + er.ExecuteAssociate(queryContext).DetailIDSql + ")");
				}

				// In drill-through mode the two voucher types are applied after the id filter,
				// whichever source report was used.
				whereSql.Append(" and IDVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') ");
			}
			else
			{
				// A normal search starts from the base filter, the voucher types and the
				// marketing-organization child condition, then adds the optional conditions below.
				whereSql.Append(sqlResult.WhereSql);

				whereSql.Append(" and IDVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') ");

				whereSql.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));

				// Full-view mode adds the helper's date, organization and customer-type
				// conditions, plus an optional inventory id with doubled quotes. It also adds a
				// fixed voucher state, which the comment below describes as audited vouchers in
				// the period.
				if (STSqlHelper.GetManageFullViewArgu(sqlContext))
				{
					whereSql.Append(STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan", "CustomerType.ID", true));

					if (!string.IsNullOrEmpty(sqlContext.QueryString["inventoryID"]))
					{
						whereSql.Append(" and idinventory='" + sqlContext.QueryString["inventoryID"].Replace("'", "''") + "'");
					}

					//经管合审单据 只查报告期内的已审核
					whereSql.Append(" and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
				}

				//查询订单转出单后的销售出库单
				if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue != "")
				{
					// If the chosen source type contains the given id (compared in lowercase), two
					// source types are accepted. Otherwise the chosen value is used as one quoted
					// type.
					if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5794d3dd-7fe4-4b5c-af53-d21ddc13bf16"))
					{
						whereSql.Append("And (RDRecord_b.IDSourceVoucherType in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')) ");
					}
					else if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null)
					{
						whereSql.Append("And (RDRecord_b.IDSourceVoucherType in('" + sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Replace("'", "''") + "')) ");
					}
				}

				//查询客户性质
				if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
				{
					string containsRetailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
					var containsRetailCustomerSql = string.Empty;
					// Unless ContainRetailCustomer is exactly "1", partners flagged SellCustomer=1
					// in AA_Partner are excluded, so an empty value or "0" both exclude them.
					if (!"1".Equals(containsRetailCustomer))
					{
						containsRetailCustomerSql = " AND (RDRecord.idpartner NOT IN (SELECT id FROM AA_Partner WHERE SellCustomer=1))";
						whereSql.Append(containsRetailCustomerSql);
					}
				};

				//售价政策类型
				if (sqlContext.SearchPlanItems["PriceStrategyType"] != null)
				{
					string priceStrategyTypeId = sqlContext.SearchPlanItems["PriceStrategyType"].BeginValue;
					if (!string.IsNullOrEmpty(priceStrategyTypeId))
					{
						// The raw input goes through BuildIdList, so only values parsed as whole
						// numbers or guids reach the IN list.
						whereSql.Append(" AND PriceStrategyTypeId in (" + BuildIdList(priceStrategyTypeId) + ") ");
					}
				}
				//促销方案类型
				if (sqlContext.SearchPlanItems["PriceStrategyScheme"] != null)
				{
					string schemeTypeId = sqlContext.SearchPlanItems["PriceStrategyScheme"].BeginValue;
					if (!string.IsNullOrEmpty(schemeTypeId))
					{
						// The same list is matched against both the single and the present
						// promotion-type columns, so a line passes if either matches.
						schemeTypeId = BuildIdList(schemeTypeId);
						whereSql.Append(" AND (PromotionSingleTypeID in (" + schemeTypeId + ")  or PromotionPresentTypeID in (" + schemeTypeId + "))");
					}
				}
				//促销政策单据编号
				if (sqlContext.SearchPlanItems["PromotionVoucherCode"] != null)
				{
					string promotionVoucherCode = sqlContext.SearchPlanItems["PromotionVoucherCode"].BeginValue;
					if (!string.IsNullOrEmpty(promotionVoucherCode))
					{
						// Quotes are doubled and the code is matched as a substring of either
						// promotion voucher code, for example "PR01" matches "XPR012".
						promotionVoucherCode = promotionVoucherCode.Replace("'", "''");
						whereSql.Append(" AND (PromotionPresentVoucherCode like '%" + promotionVoucherCode + "%'  or PromotionSingleVoucherCode like '%" + promotionVoucherCode + "%')");
					}
				}
			}

			// The expiry condition is appended in both modes, before data authority and ordering.
			string expiryWhereSql = SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
			whereSql.Append(expiryWhereSql);
			joinSql.Append(whereSql);

			joinSql.Append(sqlResult.DataAuthSql);
			joinSql.Append(sqlResult.OrderBySql);
			// The "IDDepartment as IDDepartment," select item is removed from the final text.
			return joinSql.Replace("IDDepartment as IDDepartment,", " ").ToString();
		}

		/// <summary>
		/// Turns comma-separated ids into the body of an SQL IN list. Each part is trimmed and one
		/// outer pair of single quotes is stripped. A whole number is re-emitted in invariant form
		/// and keeps its quotes if it had them, and a guid is emitted quoted in hyphenated form.
		/// Anything else is dropped. For example, "5, '07', abc" gives "5,'7'". Callers pass only
		/// non-empty text.
		/// </summary>
		private static string BuildIdList(string ids)
		{
			List<string> items = new List<string>();
			foreach (string part in ids.Split(','))
			{
				string item = part.Trim();
				// The Length >= 2 test stops a lone quote character from being read as a quoted
				// empty value.
				bool quoted = item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'");
				string value = quoted ? item.Substring(1, item.Length - 2).Trim() : item;
				long number;
				Guid guid;
				if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					string text = number.ToString(CultureInfo.InvariantCulture);
					items.Add(quoted ? "'" + text + "'" : text);
				}
				else if (Guid.TryParse(value, out guid))
				{
					items.Add("'" + guid.ToString() + "'");
				}
			}
			// When no part parses, "NULL" is returned, so "in (NULL)" matches no rows instead of
			// producing empty parentheses.
			return items.Count > 0 ? string.Join(",", items.ToArray()) : "NULL";
		}

		protected override Ufida.T.BAP.BusinessApplication.Report.DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
		{
			// Base setup fills sqlContext first. The aliases then map report field names onto line
			// columns, for example DeliveryQuantity reads RDRecord_b.ArrivalQuantity.
			base.InitReportSqlContext(c);
			sqlContext.SpecialFields.Add("DeliveryQuantity", "RDRecord_b.ArrivalQuantity");
			sqlContext.SpecialFields.Add("Amount", "RDRecord_b.Amount");
			sqlContext.SpecialFields.Add("CustomerInventoryCode", "RDRecord_b.CustomerInventoryCode");
			sqlContext.SpecialFields.Add("DeliveryQuantity2", "ArrivalQuantity2");
			sqlContext.SpecialFields.Add("ChangeRate", "rdrecord_b.ChangeRate");

			//数据权限
			sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
			return sqlContext;
		}

		/// <summary>
		/// 数据权限字段映射关系
		/// </summary>
		/// <returns></returns>
		public static Dictionary<string, string> GetDataAuthFieldMapping()
		{
			// The same entity-to-column scheme as the other detail reports is used, with partners
			// mapped to the header column and no store entry.
			Dictionary<string, string> mapping = new Dictionary<string, string>();
			mapping["DepartmentDTO"] = "RDRecord.iddepartment";
			mapping["PersonDTO"] = "RDRecord.idclerk";
			mapping["UserDTO"] = "RDRecord.makerId";
			mapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
			mapping["PartnerDTO"] = "RDRecord.idpartner";
			mapping["InventoryDTO"] = "RDRecord_b.idinventory";
			mapping["ProjectDTO"] = "RDRecord_b.idproject";

			return mapping;
		}
		#endregion

	}
}
