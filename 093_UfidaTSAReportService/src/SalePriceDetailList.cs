/*
 * Serves sales price detail reports over delivery or invoice detail rows, depending on
 * SASqlHelper.IsInvoiceAccount(), which every public query method re-reads into the shared
 * IsDeliveryInvoice flag before building SQL. The two list queries combine the caller's filter
 * with the current user's data-permission SQL from GetAuthSql, append ordering, and rewrite the
 * SaleDelivery prefixes to SaleInvoice prefixes when the invoice mode is on.
 * GetInventoryUnitPriceTable assembles its own SQL by splicing joins into generated price SQL. The
 * remaining methods pass raw SQL straight to a DB session.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SA.Interface;
using Ufida.T.SA.BE;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SA.Report.Service
{
	internal class SalePriceDetailList : ISalePriceDetailListService
	{
		/// <summary>
		/// Holds the mode from the latest IsInvoiceAccount() call; each method refreshes it first,
		/// so a value left from an earlier call is never relied on.
		/// </summary>
		private bool IsDeliveryInvoice = false;
		#region ISalePriceDetailListService Members

		public UFTable GetDeliveryDetailTable(object userId, string columnFields, string whereSql, string orderSql)
		{
			string sortSql = "";


			IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();
			// An empty filter becomes " (1=1) " so the permission clause can always be joined with
			// a leading " and ".
			if (string.IsNullOrEmpty(whereSql))
			{
				whereSql += " (1=1) ";
			}
			// GetAuthSql already rewrites its prefixes for invoice mode; the later Replace calls
			// on sortSql then leave those parts unchanged.
			string sql = GetAuthSql();
			if (sql != "")
			{
				whereSql = whereSql + " and " + sql;
			}
			sortSql += whereSql;
			if (!string.IsNullOrEmpty(orderSql))
			{
				sortSql = sortSql + " order by " + orderSql;
			}
			// Callers write fields against the delivery DTOs. In invoice mode, for example,
			// "SaleDelivery.code" becomes "SaleInvoice.code" in both the column list and the
			// filter.
			if (IsDeliveryInvoice)
			{
				columnFields = columnFields.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
				sortSql = sortSql.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");

				return T.EAP.Domains.DTOPersister.DeepSearchTable(new Ufida.T.SA.DTO.SaleInvoiceDetailDTO(),columnFields,sortSql);
			}
			else
			{
				return T.EAP.Domains.DTOPersister.DeepSearchTable(new Ufida.T.SA.DTO.SaleDeliveryDetailDTO(), columnFields, sortSql);
			}



		}

		public Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string orderSql, string aggregateField)
		{
			string sortSql = "";
			// Applies the same filter, permission and prefix rules as GetDeliveryDetailTable, but
			// paging and totals come from the matching service's FindDetailPage.
			IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();
			if (string.IsNullOrEmpty(whereSql))
			{
				whereSql += " (1=1) ";
			}
			string sql = GetAuthSql();
			if (sql != "")
			{
			
				whereSql = whereSql + " and " + sql;
			}
			sortSql += whereSql;
			if (!string.IsNullOrEmpty(orderSql))
			{
				sortSql = sortSql + " order by " + orderSql;
			}
			if (IsDeliveryInvoice)
			{
				columnFields = columnFields.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
				sortSql = sortSql.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
				ISaleInvoiceService s = ServiceFactory.getService(typeof(ISaleInvoiceService)) as ISaleInvoiceService;
				return s.FindDetailPage(out totalCount, out totalPage, sortSql, currentPage, pageSize, columnFields, aggregateField);
			}
			else
			{
				ISaleDeliveryService saleDeliveryService = ServiceFactory.getService(typeof(ISaleDeliveryService)) as ISaleDeliveryService;
				return saleDeliveryService.FindDetailPage(out totalCount, out totalPage, sortSql, currentPage, pageSize, columnFields, aggregateField);
			}
		}


		public UFTable GetInventoryUnitPriceTable(object userId,string columnFields, string detailId, string orderSql)
		{

			IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();
			// The detail table, head table and head key column picked here fill the {0}, {1} and
			// {2} slots of sql2 below.
			string detailTable = IsDeliveryInvoice ? "SA_SaleInvoice_b" : "SA_SaleDelivery_b";
			string headTable = IsDeliveryInvoice ? "SA_SaleInvoice" : "SA_SaleDelivery";
			string headKeyFiled = IsDeliveryInvoice ? "IdSaleInvoiceDTO" : "IdSaleDeliveryDTO";


			// Quotes are doubled, so an id of a'b yields SA_SaleDelivery_b.id='a''b'; a null id
			// becomes an empty string.
			detailId = detailTable+".id='" + (detailId ?? string.Empty).Replace("'", "''") + "'";
			Ufida.T.EAP.Domains.OqlCommand cmd = new T.EAP.Domains.OqlCommand();
			cmd.SelectOql = Ufida.T.EAP.Domains.NewDTOSqlHelper.GetStandSelectFieldOqlString(columnFields);
			cmd.WhereOql = Ufida.T.EAP.Domains.NewDTOSqlHelper.GetStandWhereOqlString(detailId);


			// The generated SQL is expected to contain a {LatestCost} placeholder and a lowercase
			// "where " keyword, and both are replaced below.
			string sql = Ufida.T.EAP.Domains.NewDTOSqlHelper.getDeepSearchSql(new Ufida.T.AA.DTO.PriceStrategy.InventoryPriceDTO(), cmd, false);
			IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();
			if (string.IsNullOrEmpty(detailId))
			{
				return new UFTable();
			}
			// Joins detail rows to prices by inventory, then the head row by its key, then the
			// marketing organization's per-inventory price row.
			string sql2 = "LEFT JOIN {0} on [InventoryPriceDTO].idinventory={0}.idinventory\r\nLEFT JOIN {1} on {1}.id={0}.{2}\r\n LEFT JOIN st_marketingorganinvprice on st_marketingorganinvprice.idMarketingOrgan={1}.idMarketingOrgan and st_marketingorganinvprice.idinventory={0}.idinventory\r\nWHERE ";
			//是否启用多营销组织
			if (SaleOption.IsMultiMarketing)
			{
				// With multiple marketing organizations, latest cost comes from the organization
				// price row; otherwise it comes from the inventory record.
				sql = sql.Replace("{LatestCost}", "st_marketingorganinvprice.latestCost");
			}
			else
			{
				sql = sql.Replace("{LatestCost}", "[Inventory].latestCost");
			}

			// Replace affects every "where " in the string, so each one has the joins spliced in
			// ahead of a new WHERE.
			sql = sql.Replace("where ", string.Format(sql2, detailTable, headTable, headKeyFiled));


			UFTable dt = DBSessionFactory.getDBSession().findTable(sql);
			return dt;
		}

		/// <summary>
		/// 获取数据权限过滤Sql
		/// </summary>
		private string GetAuthSql()
		{
			IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();
			string authSql = string.Empty;
			Dictionary<string, string> authDic = new Dictionary<string, string>();
			// Maps each permission DTO name to the column it restricts, written with delivery
			// prefixes.
			authDic.Add("DepartmentDTO", "SaleDelivery.iddepartment");
			authDic.Add("InventoryDTO", "SaleDeliveryDetailDTO.idinventory");
			authDic.Add("PersonDTO", "SaleDelivery.idclerk");
			authDic.Add("UserDTO", "SaleDelivery.makerid");
			authDic.Add("WarehouseDTO", "SaleDeliveryDetailDTO.idwarehouse");
			authDic.Add("PartnerDTO", "SaleDelivery.idcustomer");
			UserSession cocSession = SessionManager.getSession();
			// Requires a session that holds a UserInfo under "UserInfo"; the cast fails if the
			// entry has another type.
			UserInfo cocUserInfo = (UserInfo)cocSession["UserInfo"];

			authSql = SASqlHelper.GetDataAuthSql(cocUserInfo.UserID, authDic);

			if (IsDeliveryInvoice)
			{
				authSql = authSql.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
			}
			return authSql;
		}

		public void executeNonQuery(string sql)
		{
			DBSession session = DBSessionFactory.getDBSession();
			// Null or empty SQL returns without executing anything.
			if (string.IsNullOrEmpty(sql))
			{
				return;
			}

			session.executeNonQuery(sql);
		}

		/// <summary>
		/// Both findTable and search forward the SQL unchanged to the session with no checks.
		/// </summary>
		public UFTable findTable(string sql)
		{
			DBSession session = DBSessionFactory.getDBSession();
			UFTable res = session.findTable(sql);
			return res;
		}

		public UFDataTable search(string sql)
		{
			DBSession session = DBSessionFactory.getDBSession();
			UFDataTable res = session.search(sql);
			return res;
		}


		#endregion
	}
}
