//FileName: RetailDispatchDetailRpt.cs
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ST.Report.Service
{
	/// <summary>
	/// 零售明细表
	/// </summary>
	public class RetailDispatchDetailRpt : DetailReportTemplateBase
	{
		#region 扩展方法
		protected override string GetReportSql(ReportSqlResult sqlResult)
		{
			// The assembly order matches the other detail reports. The where text is held in a
			// StringBuilder because the store-run branch builds it, clears it and rebuilds it.
			StringBuilder joinSql = new StringBuilder("select ");
			joinSql.Append(sqlResult.SelectSql);
			joinSql.Append(sqlResult.JoinSql);

			StringBuilder whereSql = new StringBuilder();
			//联查
			if (sqlContext.ReportSearchType == ReportSearchType.Detail || sqlContext.ReportSearchType == ReportSearchType.Associate)
			{
				IReportAssociate er = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
				queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
				// When the user drills in from RE_StoreRunSumRpt, the associate service returns
				// named filter values in DetailIDSqlOfDict instead of a ready id subquery, so the
				// filter is rebuilt here from those values.
				if (queryContext.ReportName == "RE_StoreRunSumRpt")
				{
					#region
					var result = er.ExecuteAssociate(queryContext);
					// Every key is optional. A missing key yields null, and a null or empty value
					// skips its condition below.
					string voucherBeginDate = result.DetailIDSqlOfDict.ContainsKey("voucherBeginDate") ? result.DetailIDSqlOfDict["voucherBeginDate"] : null;
					string voucherEndDate = result.DetailIDSqlOfDict.ContainsKey("voucherEndDate") ? result.DetailIDSqlOfDict["voucherEndDate"] : null;
					string voucherState = result.DetailIDSqlOfDict.ContainsKey("voucherState") ? result.DetailIDSqlOfDict["voucherState"] : null;
					string marketingOrgan = result.DetailIDSqlOfDict.ContainsKey("MarketingOrgan") ? result.DetailIDSqlOfDict["MarketingOrgan"] : null;
					string isSubMarketingOrgan = result.DetailIDSqlOfDict.ContainsKey("isSubMarketingOrgan") ? result.DetailIDSqlOfDict["isSubMarketingOrgan"] : null;
					string onlySearchChild = result.DetailIDSqlOfDict.ContainsKey("OnlySearchChild") ? result.DetailIDSqlOfDict["OnlySearchChild"] : null;
					string departmentIDs = result.DetailIDSqlOfDict.ContainsKey("departmentIDs") ? result.DetailIDSqlOfDict["departmentIDs"] : null;
					string storeIDs = result.DetailIDSqlOfDict.ContainsKey("storeIDs") ? result.DetailIDSqlOfDict["storeIDs"] : null;

					// "1=1" lets each following condition begin with " and", whichever of them are
					// present.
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
						whereSql.Append(" and st_rdrecord.iddepartment in(" + departmentIDs + ")");
					}
					if (!string.IsNullOrEmpty(storeIDs))
					{
						whereSql.Append(" and st_rdrecord.IdStore in(" + storeIDs + ")");
					}
					// Organization choice: when isSubMarketingOrgan is "1", the organization and
					// its direct children by IDParent are taken. Otherwise, when OnlySearchChild
					// is "1", its entries in AA_ParentMarketingOrgan are taken, excluding the
					// organization itself. Otherwise only the organization is taken.
					// marketingOrgan is inserted as is, so it must already be SQL literal text.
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

					// The header filter is wrapped into a subquery of line ids. The builder is
					// then cleared and reused for the final where on RDrecord_b.id.
					string get_rdrecordids = " select id from st_rdrecord_b where idrdrecorddto in (select id from st_rdrecord " + whereSql.ToString() + ")";
					whereSql.Clear();
					whereSql.Append(" where RDrecord_b.id in (" + get_rdrecordids + ")");
					#endregion
				}
				else
				{
					// Other source reports return an id subquery directly, and the rows are
					// further limited to two business types.
					whereSql.Append(" where RDrecord_b.id in (" + er.ExecuteAssociate(queryContext).DetailIDSql + ")");
					whereSql.Append("And (RDRecord.idBusiType in('DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98','23FBABAD-1697-41AB-9FAC-8BA86B38FF01'))");

					// The system begin-date bound is applied only when the source is
					// ST_RetailDispatchSumRpt.
					if (queryContext.ReportName.CompareTo("ST_RetailDispatchSumRpt") == 0)
						whereSql.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");
				}
			}
			else
			{
				// A normal search starts from the base filter, the system begin date and a fixed
				// voucher type.
				whereSql.Append(sqlResult.WhereSql + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");

				whereSql.Append(" and IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050' ");

				if (STSqlHelper.GetManageFullViewArgu(sqlContext))
				{
					whereSql.Append(STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan", "IdCustomerType", true));

					// The full-view condition carries an IdCustomerType test. This
					// case-insensitive regex replaces each "(IdCustomerType=...)" group, matched
					// non-greedily up to the first ")", with " 1=1 ". For example, "and
					// (IdCustomerType='x')" becomes "and  1=1 ", so customer type no longer
					// filters.
					Regex reg = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
					string str = reg.Replace(whereSql.ToString(), " 1=1 ");
					whereSql.Clear();
					whereSql.Append(str);

					if (!string.IsNullOrEmpty(sqlContext.QueryString["inventoryID"]))
					{
						// Single quotes are doubled so the inventory id stays inside one SQL
						// string literal.
						whereSql.Append(" and idinventory='" + sqlContext.QueryString["inventoryID"].Replace("'", "''") + "'");
					}

					//经管合审单据 只查报告期内的已审核
					whereSql.Append(" and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
				}
				else
				{
					whereSql.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));
				}
			}

			//查询订单转出单后的零售日销售单
			if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue != "")
			{
				// This applies in both modes. If the chosen source voucher type contains the given
				// id (compared in lowercase), two source types are accepted; otherwise the chosen
				// value is used as a single type, with its quotes doubled.
				if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5794d3dd-7fe4-4b5c-af53-d21ddc13bf16"))
				{
					whereSql.Append("And (RDRecord_b.IDSourceVoucherType in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')) ");
				}
				else if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null)
				{
					whereSql.Append("And (RDRecord_b.IDSourceVoucherType in('" + sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Replace("'", "''") + "')) ");
				}
			}

			joinSql.Append(whereSql);

			string expiryWhereSql = SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
			joinSql.Append(expiryWhereSql);

			// The voucher-type filter is appended in both modes, so in a normal search it appears
			// twice.
			joinSql.Append(" and IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050' ");

			joinSql.Append(sqlResult.DataAuthSql);
			joinSql.Append(sqlResult.OrderBySql);
			// The "IDDepartment as IDDepartment," select item is removed wherever it appears in
			// the final text.
			return joinSql.Replace("IDDepartment as IDDepartment,", " ").ToString();
		}

		protected override Ufida.T.BAP.BusinessApplication.Report.DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
		{
			// Base setup fills sqlContext before the data-authority mapping is attached to it.
			base.InitReportSqlContext(c);

			var context = this.sqlContext;

			//数据权限
			context.DataAuthFieldMapping = GetDataAuthFieldMapping();

			return context;
		}

		/// <summary>
		/// 数据权限字段映射关系
		/// </summary>
		/// <returns></returns>
		public static Dictionary<string, string> GetDataAuthFieldMapping()
		{
			// Besides department, clerk, maker, warehouse, inventory and project, this also maps
			// partners to the header column and stores to Store.ID, an alias that the joins must
			// supply.
			Dictionary<string, string> mapping = new Dictionary<string, string>();
			mapping["DepartmentDTO"] = "RDRecord.iddepartment";
			mapping["PersonDTO"] = "RDRecord.idclerk";
			mapping["UserDTO"] = "RDRecord.makerId";
			mapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
			mapping["PartnerDTO"] = "RDRecord.idpartner";
			mapping["InventoryDTO"] = "RDRecord_b.idinventory";
			mapping["ProjectDTO"] = "RDRecord_b.idproject";
			mapping["StoreDTO"] = "Store.ID";

			return mapping;
		}
		#endregion
	}
}
