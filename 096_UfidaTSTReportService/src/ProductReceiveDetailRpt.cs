/*
 * Builds the SQL text for a detail report over RDRecord header rows and RDRecord_b line rows by
 * overriding two hooks of a detail-report base class. GetReportSql joins the base-built select,
 * join, where, data-authority and order-by fragments. Its filter comes either from the
 * IReportAssociate service when drilling through from another report, or from the normal search
 * filter; it then rewrites account-state conditions onto a line-level flag. InitReportSqlContext
 * runs the base setup first, then attaches the data-authority mapping and a vendor field alias to
 * the shared sqlContext that GetReportSql later reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DBLayer;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ST.Report.Service
{
	/// <summary>
	/// 产成品入库单明细表
	/// </summary>
	public class ProductReceiveDetailRpt : DetailReportTemplateBase
	{
		#region 扩展方法
		protected override string GetReportSql(ReportSqlResult sqlResult)
		{
			// The query is assembled in a fixed order: select list, joins, where text,
			// voucher-type and expiry filters, data-authority filter, then ordering. Every
			// fragment after the where text starts with "and", so the where text must already have
			// opened a WHERE clause.
			StringBuilder joinSql = new StringBuilder("select ");
			joinSql.Append(sqlResult.SelectSql);
			joinSql.Append(sqlResult.JoinSql);

			string whereSql = "";
			//联查
			if (sqlContext.ReportSearchType == ReportSearchType.Detail || sqlContext.ReportSearchType == ReportSearchType.Associate)
			{
				// In drill-through mode the associate service is told which report the user came
				// from through SourceReportName. It returns a subquery of RDRecord_b ids, which is
				// placed inside an IN list.
				IReportAssociate er = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
				queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
				whereSql = " where RDRecord_b.id in (" + er.ExecuteAssociate(queryContext).DetailIDSql + ")";
				//由于生产工单执行情况表联查产成品出入库单时报 TP13420_00000025: 日期参数数据类型必须是DateTime或者DateTimeOffset  的错误，所以在这里需要做些处理
				if (queryContext.ReportName != "MP_ManufactureOrderExecuteRpt"
					&& queryContext.ReportName != "MP_IntendSaleOrderExecuteRpt" && queryContext.ReportName != "MP_ManufactureOrderSumRpt")
				{
					// The system begin-date lower bound is added unless the source is one of the
					// three named reports, which the comment above ties to a date-parameter error.
					whereSql = whereSql + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
				}
			}
			else
			{
				// In a normal search the base-built filter is extended with the system begin date
				// and the helper's marketing-organization child condition.
				whereSql = sqlResult.WhereSql;
				whereSql = whereSql + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";

				whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
			}

			//自动计算表达式中，可能会出现字段名称带有AccountState和核算状态引用类型的选择字段名称起到冲突的BUG 如：34435
			if (whereSql.Contains("RDRecord.AuditedDate IS NULL OR"))
			{
				// Only the prefix text is removed, so the condition that followed the OR remains
				// as the filter.
				whereSql = whereSql.Replace("RDRecord.AuditedDate IS NULL OR", " ");
			}

			// Account-state codes are mapped onto the line's isCostAccounted flag: NoAccount
			// becomes '0' and Account becomes '1'. The presence test reads the base filter, while
			// the replacement runs on the composed where text.
			if (sqlResult.WhereSql.Contains("AccountState.Code='NoAccount'"))
			{
				whereSql = whereSql.Replace("AccountState.Code='NoAccount'", "RDRecord_b.isCostAccounted='0'");
			}
			if (sqlResult.WhereSql.Contains("AccountState.Code='Account'"))
			{
				whereSql = whereSql.Replace("AccountState.Code='Account'", "RDRecord_b.isCostAccounted='1'");
			}


			joinSql.Append(whereSql);

			// This restricts rows to a single voucher type in both search modes.
			joinSql.Append(" and IDVoucherType='{5BC94E04-28DF-4B00-B809-198E3943BE16}' ");

			// The expiry condition comes from a shared helper that reads the same sqlContext.
			string expiryWhereSql = SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
			joinSql.Append(expiryWhereSql);

			joinSql.Append(sqlResult.DataAuthSql);
			joinSql.Append(sqlResult.OrderBySql);
			return joinSql.ToString();
		}

		protected override Ufida.T.BAP.BusinessApplication.Report.DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
		{
			// Base initialization runs first because it populates this.sqlContext, which is then
			// extended and returned.
			base.InitReportSqlContext(c);

			var context = this.sqlContext;

			//数据权限
			context.DataAuthFieldMapping = GetDataAuthFieldMapping();
			// Maps the search field IDVendor onto the header's partner column.
			context.SpecialFields.Add("IDVendor", "RDRecord.IDPartner");
			return context;
		}

		/// <summary>
		/// 数据权限字段映射关系
		/// </summary>
		/// <returns></returns>
		public static Dictionary<string, string> GetDataAuthFieldMapping()
		{
			// Keys are data-authority entity names, and each value is the column that entity is
			// checked against. Some are header (RDRecord) columns and others are line (RDRecord_b)
			// columns.
			Dictionary<string, string> mapping = new Dictionary<string, string>();
			mapping["DepartmentDTO"] = "RDRecord.iddepartment";
			mapping["PersonDTO"] = "RDRecord.idclerk";
			mapping["UserDTO"] = "RDRecord.makerId";
			mapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
			mapping["InventoryDTO"] = "RDRecord_b.idinventory";
			mapping["ProjectDTO"] = "RDRecord_b.idproject";

			return mapping;
		}
		#endregion
	}
}
