/*
 * Builds the physical-stock detail report by writing all of its rows into a SQL Server table named
 * by sqlContext.DbTempTableName. GetReportSql works out the date range and the filters, then fills
 * a scratch table TEMP_0_ST_<name> from ST_SubsidiaryBook with zero skeleton rows, the opening
 * balance and the balance carried into each later period. It unions summary rows read back from
 * that scratch table (eap_reportrowtype 0) with movement rows read from the base tables
 * (eap_reportrowtype 10), sorted by GetOrderBY. It relies on the sqlContext, join map and summary
 * SpecialFields set up by InitReportSqlContext, and it clears and refills SpecialFields for the
 * detail select. The price-mode option and the multi-marketing options steer many branches, and
 * the remaining members supply filter value lists, date bounds and print header values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.DataStructure;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using PeriodDTO = Ufida.T.EAP.DataStruct.Context.PeriodDTO;
using SMPeriodDTO = Ufida.T.SM.PeriodSetting.DTO.PeriodDTO;

namespace Ufida.T.ST.Report.Service
{ 
    ///<summary>
    /// 类型用途：实物账明细表
    /// </summary>
    public class RDSInventoryDetailRpt : DetailReportTemplateBase
    {
        #region 构造函数

        /// <summary>
        /// Does no setup; sqlContext is built in InitReportSqlContext, and the other fields use
        /// their initializers.
        /// </summary>
        public RDSInventoryDetailRpt() { }

        #endregion
              
        /// <summary>
        /// 取自定义单位的编码
        /// </summary>
        private string idUnit;

        #region 方法

        /// <summary>
        /// 获取报表SQL
        /// </summary>
        /// <returns>报表Sql语句</returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Writes the whole report into the table named by sqlContext.DbTempTableName and
            // returns only a placeholder statement. beginDate and endDate arrive as a date such as
            // 2023-03-01 or a period such as 2023.03, from the search plan or the drill source.
            // The normalisation step below turns them into 'yyyy-MM-dd HH:mm:ss' strings before
            // they are pasted into SQL text.
            string beginDate, endDate;
            // beginPeriod and endPeriod are filled by ref through AccountInfo.GetPeriodInfo.
            // beginPeriod must end up set: it supplies the Period label of the opening rows and
            // the starting point of the per-period loop.
            PeriodDTO beginPeriod = new PeriodDTO();
            PeriodDTO endPeriod = new PeriodDTO();
            // Receives the SELECT ... INTO statement that creates the scratch table and its first
            // rows.
            StringBuilder selectBuilder = new StringBuilder();

            //开启多业务往来功能时，以收方组织过滤数据
            AccountInfo accInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            // If either of these account options holds "1", multi-marketing handling is on. It
            // filters by receiving organisation, uses inner joins to the warehouse and receipt
            // tables, and adds rows from cost adjustment vouchers.
            var secBodyIsMultiMarketing = accInfo.GetAccountInfo("APP", "IsMultiMarketing");
            var secBodyIsLogwide = accInfo.GetAccountInfo("APP", "APP_Chanjet_Franchise");  

            var isMultiMarketing = (((AccInformationDTO)secBodyIsMultiMarketing).Value == "1" || ((AccInformationDTO)secBodyIsLogwide).Value == "1") ? true : false;

            // periodService finds the period that contains a date; below it tests whether a
            // dash-form bound is a real date.
            IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService; 
            PeriodDTO firstPeriod = new PeriodDTO(); 

            // IndRecord and IndWhereSql carry the receive-voucher-code range. When it is set, the
            // scratch inserts and the detail query keep only rows whose individualID is a
            // receiving detail line inside that range.
            bool IndRecord = false;
            string IndWhereSql = "";

            //需跟据存货核算启用期间取期初数据
            IFunctionEnable fun = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
            // Both module flags are read from account info, but the enable period itself comes
            // from the function-enable service.
            var isUsedIERP = accInfo.GetAccountInfo("SM", "StdIERP");
            var isUsedIM = accInfo.GetAccountInfo("SM", "Stock");

            var funEnabled = new AccInformationDTO();
            string enableDate = "";

            // The stock module is checked before IERP, so when both are on, the stock module's
            // enable period wins.
            if (((AccInformationDTO)isUsedIM).Value == "1")
            {
                funEnabled = fun.GetAccountInfo("SM", "Stock");
            }
            else if (((AccInformationDTO)isUsedIERP).Value == "1")
            {
                funEnabled = fun.GetAccountInfo("SM", "StdIERP");
            }

            // enableDate is the day before the enabling period begins. For example, an enable
            // period starting 2023-01-01 gives '2022-12-31 00:00:00'. The balance windows below
            // find the opening entries (accountperiod=0) by an exact match on this date.
            enableDate = funEnabled.EnablePeriod.BeginDate.AddDays(-1).ToString("yyyy-MM-dd 00:00:00");

            // Drill-through takes its range and row filter from the source report, while a normal
            // query reads the search plan. In drill mode the receiving-organisation filter is not
            // appended.
            if (((ReportSqlContext)this.sqlContext).ReportSearchType == ReportSearchType.drill || ((ReportSqlContext)this.sqlContext).ReportSearchType == ReportSearchType.DrillDetail)
            {
                // From the inventory centre, the report covers the period that holds the user's
                // login date and only the inventory id given in the query string. If the session
                // has no user info, it uses the first period.
                if (((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"] == "InventoryCentre")
                {
                    UserSession session = SessionManager.getSession();
                    UserInfo userInfo = (UserInfo)session["userInfo"];
                    // firstPeriod is first set to the book's first period, then replaced by ref
                    // with the login-date period when a user is in the session.
                    firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;
                    if (userInfo != null)
                    {
                        accInfo.GetPeriodInfo(userInfo.LoginDate, ref firstPeriod);
                    }

                    // The query-string id is escaped before it is quoted; this WHERE replaces
                    // anything the framework put in sqlResult.WhereSql.
                    sqlResult.WhereSql = " where RDDetail.IDInventory ='" + EscapeSql(((ReportSqlContext)this.sqlContext).QueryString["IDInventory"]) + "' ";
                    beginDate = ((SMPeriodDTO)firstPeriod).DBegin.ToString("yyyy-MM-dd");
                    endDate = ((SMPeriodDTO)firstPeriod).EndDate.ToString("yyyy-MM-dd");
                }
                else
                {

                    // For any other source, IReportAssociate turns the source report's query into
                    // a detail WHERE clause and a period range.
                    IReportAssociate _reportAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;


                    // ExecuteAssociate reads queryContext.ReportName, so the source report name
                    // must be set first.
                    this.queryContext.ReportName = ((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"];

                    sqlResult.WhereSql = _reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSql;

                    // The associate dictionary gives the range as PeriodBeginValue and
                    // PeriodEndValue, in any of the forms the normalisation below accepts.
                    beginDate = _reportAssociate.ExecuteAssociate(queryContext).DetailIDSqlOfDict["PeriodBeginValue"];
                    endDate = _reportAssociate.ExecuteAssociate(queryContext).DetailIDSqlOfDict["PeriodEndValue"];
                }
            }
            else
            {
                //期间
                if (((ReportSqlContext)this.sqlContext).SearchPlanItems["Period"] != null && ((ReportSqlContext)this.sqlContext).SearchPlanItems["Period"].Selected)
                {
                    // In a period search, begin and end are period strings such as 2023.03. The
                    // normalisation below turns them into period begin and end dates.
                    beginDate = ((ReportSqlContext)this.sqlContext).SearchPlanItems["Period"].BeginValue;
                    endDate = ((ReportSqlContext)this.sqlContext).SearchPlanItems["Period"].EndValue;
                }
                else          //日期
                {
                    // In a date search, a missing item, an unselected item or an item with both
                    // values empty falls back to the whole book, from the first period's start to
                    // the last period's end.
                    if (((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"] != null)
                    {
                        if (((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].BeginValue.Length > 0 || ((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].EndValue.Length > 0)
                        {
                            // A selected date item may carry only one bound, and each missing
                            // bound is filled on its own.
                            if (((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].Selected)
                            {
                                if (((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].BeginValue.Length > 0)
                                {
                                    // A begin date earlier than the system begin date is replaced
                                    // by the system begin period, so balances never start before
                                    // the book does.
                                    if (Convert.ToDateTime(((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].BeginValue) < DateTime.Parse(ReportDateHelper.GetSysBeginDate()))
                                    {
                                        beginDate = ReportDateHelper.GetSysBeginPeriod();
                                    }
                                    else
                                    {
                                        beginDate = ((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].BeginValue;
                                    }
                                }
                                else
                                {
                                    // If no begin date is given, the range starts from the system
                                    // begin period.
                                    beginDate = ReportDateHelper.GetSysBeginPeriod();
                                }

                                if (((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].EndValue.Length > 0)
                                {
                                    endDate = ((ReportSqlContext)this.sqlContext).SearchPlanItems["VoucherDate"].EndValue;
                                }
                                else
                                {
                                    // If no end date is given, the range runs to the end of the
                                    // last period.
                                    PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;

                                    endDate = ((SMPeriodDTO)lastPeriod).EndDate.ToString("yyyy-MM-dd");
                                }
                            }
                            else
                            {
                                // If the date item holds values but is not selected, the values
                                // are ignored and the whole book is used.
                                firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;
                                PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;

                                beginDate = ((SMPeriodDTO)firstPeriod).DBegin.ToString("yyyy-MM-dd");
                                endDate = ((SMPeriodDTO)lastPeriod).EndDate.ToString("yyyy-MM-dd");
                            }
                        }
                        else
                        {
                            firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;
                            PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;

                            beginDate = ((SMPeriodDTO)firstPeriod).DBegin.ToString("yyyy-MM-dd");
                            endDate = ((SMPeriodDTO)lastPeriod).EndDate.ToString("yyyy-MM-dd");
                        }
                    }
                    else
                    {
                        firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;
                        PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;

                        beginDate = ((SMPeriodDTO)firstPeriod).DBegin.ToString("yyyy-MM-dd");
                        endDate = ((SMPeriodDTO)lastPeriod).EndDate.ToString("yyyy-MM-dd");
                    }
                }


                //收方的业务过滤
                if (isMultiMarketing)
                { sqlResult.WhereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", this.sqlContext.SearchPlanInfo); }  
            }

            // Whatever form the bounds came in, endDate becomes the last second of its day or
            // period and beginDate the first second. beginPeriod is set to the period that
            // contains the start.
            if (beginDate != null && endDate != null
                && beginDate.Length > 0 && endDate.Length > 0)
            {
                // A dash form is tried first as a plain date, and if that works, 23:59:59 is
                // added.
                if (endDate.Contains("-"))
                {
                    var ds = endDate.Split('-');

                    try
                    {
                        // The period lookup only checks the date. If parsing or the lookup throws,
                        // the catch reads the first two dash parts as year and period number and
                        // uses that period's end date.
                        periodService.GetPeriodInfo(DateTime.Parse(endDate));
                        endDate = endDate + " 23:59:59";
                    }
                    catch
                    {
                        accInfo.GetPeriodInfo(Convert.ToInt32(ds[0]), Convert.ToInt32(ds[1]), ref endPeriod);
                        endDate = ((SMPeriodDTO)endPeriod).EndDate.ToString("yyyy-MM-dd 23:59:59");
                    }
                }
                else
                {
                    // A dot form such as 2023.05 calls GetPeriodInfo(2023, 5) and uses that
                    // period's EndDate with 23:59:59.
                    if (endDate.Contains("."))
                    {
                        var ss = endDate.Split('.');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref endPeriod);
                        endDate = ((SMPeriodDTO)endPeriod).EndDate.ToString("yyyy-MM-dd 23:59:59");
                    }
                    else
                    {
                        // Any other form is split on '/' and read the same way, as year and then
                        // period number.
                        var sd = endDate.Split('/');
                        accInfo.GetPeriodInfo(Convert.ToInt32(sd[0]), Convert.ToInt32(sd[1]), ref endPeriod);
                        endDate = ((SMPeriodDTO)endPeriod).EndDate.ToString("yyyy-MM-dd 23:59:59");
                    }
                }

                // A dash begin value is treated as a date. The period that contains it fills
                // beginPeriod through its CurrentYear and CurrentPeriod, and the date itself is
                // kept, so a start in mid-period is honoured.
                if (beginDate.Contains("-"))
                {
                    beginDate.Split('-');
                    SMPeriodDTO dto = periodService.GetPeriodInfo(DateTime.Parse(beginDate));
                    accInfo.GetPeriodInfo(dto.CurrentYear, dto.CurrentPeriod, ref beginPeriod);
                    // Only the time is added; the day stays the one the user chose.
                    beginDate = beginDate + " 00:00:00";
                }
                else
                {
                    // Dot or slash begin values are periods and move to the period's first day.
                    // For example, 2023.03 becomes the BeginDate of period 3 of 2023 at 00:00:00.
                    if (beginDate.Contains("."))
                    {
                        var ss = beginDate.Split('.');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref beginPeriod);
                        beginDate = ((SMPeriodDTO)beginPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00");
                    }
                    else
                    {
                        var sd = beginDate.Split('/');
                        accInfo.GetPeriodInfo(Convert.ToInt32(sd[0]), Convert.ToInt32(sd[1]), ref beginPeriod);
                        beginDate = ((SMPeriodDTO)beginPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00");
                    }
                }
            }
            else
            {
                // If either bound is still empty, the range runs from the system begin date to the
                // end of the last period.
                PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;

                beginDate = ReportDateHelper.GetSysBeginDate();
                endDate = ((SMPeriodDTO)lastPeriod).EndDate.ToString("yyyy-MM-dd 23:59:59");
            }

            // Adds the disabled-inventory and expiry conditions; see AddFilterOpe.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);


            //获取起始期间
            firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;

            //获取服务期间范围内的数据权限
            sqlResult.WhereSql += STAuthHelper.GetRDSInventoryDetailAuth();

            // The incoming WHERE may contain the $_WhereSqlForFilter$ marker. On a filter search
            // it is replaced by the equality conditions from GetQueryContextWhereSQL.
            if (queryContext.FilterContext != null && queryContext.FilterContext.IsFilterSearch)
            {
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            }

            //批次分组汇总
            bool GroupBatch = false;
            // Each flag below records whether the user grouped by that column. Batch, warehouse
            // and expiry date use GroupSum; project class, inventory class and marketing
            // organisation only need the group entry to exist. The flags switch columns, joins and
            // GROUP BY parts in the scratch statement and in the summary query.
            GroupColumnInfo itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.Batch");
            if (itemBatch != null)
            {
                GroupBatch = itemBatch.GroupSum;
            }

            //仓库分组汇总
            bool GroupWarehouse = false;
            // itemBatch is reused for every group lookup below; each lookup replaces the previous
            // result.
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("IDWarehouse");
            if (itemBatch != null)
            {
                GroupWarehouse = itemBatch.GroupSum;
            }

            //失效日期分组汇总
            bool GroupExpiryDate = false;
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.expiryDate");
            if (itemBatch != null)
            {
                GroupExpiryDate = itemBatch.GroupSum;
            }

            //项目项目分组大类汇总
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.IDProject");
            bool GroupprojectClass = false;
            // Project class grouping is detected by the projectClassID group entry, not by
            // RDDetail.IDProject.
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("projectClassID");
            if (itemBatch != null)
            {
                GroupprojectClass = true;
            }

            //存货分类分组汇总
            bool GroupInventoryClass = false;
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("IDInventoryClass");
            if (itemBatch != null)
            {
                GroupInventoryClass = true;
            }

            //是否分组销货组织
            bool GroupmarketingOrgan = false;
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("marketingOrganID");
            if (itemBatch != null)
            {
                GroupmarketingOrgan = true;
            }


            //自由项是否有参与分组
            bool groupfreeitem0 = false;
            bool groupfreeitem1 = false;
            bool groupfreeitem2 = false;
            bool groupfreeitem3 = false;
            bool groupfreeitem4 = false;
            bool groupfreeitem5 = false;
            bool groupfreeitem6 = false;
            bool groupfreeitem7 = false;
            bool groupfreeitem8 = false;
            bool groupfreeitem9 = false;
            // For each grouped free item, the '' placeholder in the incoming select becomes the
            // real column, so summary rows show the value. The same flag adds RDRecord_b.FreeItemN
            // to the scratch table and FreeItemN to the summary GROUP BY.
            GroupColumnInfo groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem0");

            if (groupfreeitemColInfo != null)
            {
                groupfreeitem0 = groupfreeitemColInfo.GroupSum;

                if (groupfreeitem0)
                {
                    // The match is exact text, so it only applies when the framework emitted "''
                    // as FreeItem0" word for word.
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem0", "FreeItem0 as FreeItem0");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem1");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem1 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem1)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem1", "FreeItem1 as FreeItem1");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem2");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem2 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem2)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem2", "FreeItem2 as FreeItem2");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem3");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem3 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem3)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem3", "FreeItem3 as FreeItem3");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem4");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem4 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem4)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem4", "FreeItem4 as FreeItem4");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem5");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem5 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem5)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem5", "FreeItem5 as FreeItem5");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem6");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem6 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem6)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem6", "FreeItem6 as FreeItem6");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem7");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem7 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem7)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem7", "FreeItem7 as FreeItem7");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem8");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem8 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem8)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem8", "FreeItem8 as FreeItem8");
                }
            }
            groupfreeitemColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Freeitem9");
            if (groupfreeitemColInfo != null)
            {
                groupfreeitem9 = groupfreeitemColInfo.GroupSum;
                if (groupfreeitem9)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("'' as FreeItem9", "FreeItem9 as FreeItem9");
                }
            }

            var sqlProjectClass = new StringBuilder();
            var sqlProjectClass2 = new StringBuilder();
            var sqlGroup = new StringBuilder();
            var sqlGroup2 = new StringBuilder();
            // When grouping by marketing organisation, only the levels 1 to 15 that the incoming
            // select references are copied. sqlGroup holds them aliased without the table prefix
            // for the scratch select, and sqlGroup2 holds them for its GROUP BY.
            if (GroupmarketingOrgan)
            {
                for (int i = 1; i <= 15; i++)
                {
                    if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i) || sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i) || sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganID_lev" + i))
                    {
                        // All three columns of a level are added together, even if the select uses
                        // only one. For example, a select that uses only MarketingOrganName_lev2
                        // brings the name, id and code of level 2.
                        sqlGroup.Append("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i + " as marketingOrganName_lev" + i + ",RDRecord_MarketingOrgan.MarketingOrganID_lev" + i + " as marketingOrganID_lev" + i + ",RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i + " as marketingOrganCode_lev" + i + ",");
                        sqlGroup2.Append("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i + ",RDRecord_MarketingOrgan.MarketingOrganID_lev" + i + ",RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i + ",");
                    }
                }
            }


            #region 收货单号过滤
            itemBatch = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Brand.id");
            // For the receive voucher code range, BeginText and EndText are each optional, and
            // each adds one bound. A begin of R001 alone gives " and ReceiveVoucherCode>='R001' ".
            // EscapeSql doubles any quotes.
            if (this.sqlContext.SearchPlanItems != null && this.sqlContext.SearchPlanItems["ReceiveVoucherCode"] != null)
            {
                if (this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].BeginValue.Length > 0 || this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].EndValue.Length > 0)
                {
                    IndRecord = true;
                    IndWhereSql = IndWhereSql + (string.IsNullOrEmpty(this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].BeginText) ? "" : " and ReceiveVoucherCode>='" + EscapeSql(this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].BeginText) + "' ");
                    IndWhereSql = IndWhereSql + (string.IsNullOrEmpty(this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].EndText) ? "" : "and ReceiveVoucherCode<='" + EscapeSql(this.sqlContext.SearchPlanItems["ReceiveVoucherCode"].EndText) + "' ");
                }
                else if (this.sqlContext.ReportSearchType == ReportSearchType.drill || this.sqlContext.ReportSearchType == ReportSearchType.DrillDetail)
                {
                    // In drill mode with no range typed in, the range comes from the source
                    // report's associate dictionary.
                    var _reportAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                    this.queryContext.ReportName = ((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"];
                    var sqlDict = _reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSqlOfDict;

                    // Once the begin value is non-empty, both bounds are applied, so the end value
                    // is used as given even if it is empty.
                    if (sqlDict["ReceiveVoucherCodeBeginValue"].ToString().Length > 0)
                    {
                        IndRecord = true;
                        IndWhereSql = IndWhereSql + " and ReceiveVoucherCode>='" + EscapeSql(sqlDict["ReceiveVoucherCodeBeginValue"].ToString()) + "' ";
                        IndWhereSql = IndWhereSql + "and ReceiveVoucherCode<='" + EscapeSql(sqlDict["ReceiveVoucherCodeEndValue"].ToString()) + "' ";
                    }
                }
            }

            #endregion


            // Three date windows are used below. resolveWhere holds everything before the start,
            // for the opening balance. resolveAfterEndWhere holds everything up to the end, used
            // only to create skeleton rows. resolveBetweenWhere holds the movements inside the
            // range, for detail rows.
            string resolveWhere = "";
            string resolveAfterEndWhere = "";
            string resolveBetweenWhere = "";


            //获取最后期间
            PeriodDTO afbeginEndDate = new PeriodDTO();

            /*对期初的分解 开始*/
            accInfo.GetPeriodInfo(DateTime.Parse(beginDate), ref afbeginEndDate);

            // The opening-balance window is the opening entries (accountperiod=0 dated enableDate)
            // or the vouchers from the first period's start up to, but excluding, beginDate. AND
            // binds tighter than OR, so the date bounds apply only to the second case. For
            // example, a begin of 2023-03-01 00:00:00 counts January and February movements plus
            // the opening entries.
            resolveWhere = " and ((accountperiod=0 and RDDetail.voucherdate = '" + enableDate
                + "') or RDDetail.voucherdate >='" + ((SMPeriodDTO)firstPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00") + "' and RDDetail.voucherdate<'"
                + beginDate + "') ";

            // 期间分解 开始
            resolveAfterEndWhere = " and ((accountperiod=0 and RDDetail.voucherdate = '" + enableDate
                + "') or RDDetail.voucherdate >='"
                + ((SMPeriodDTO)firstPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00") + "' and  RDDetail.voucherdate<='"
                + endDate + "') ";

            // The detail window includes both ends; endDate already carries 23:59:59.
            resolveBetweenWhere = " and RDDetail.voucherdate>='" + beginDate
                + "' and RDDetail.voucherdate<='" + endDate + "' ";


            //重用临时表
            string tableName = "TEMP_0_ST_" + this.sqlContext.DbTempTableName;

            //删除临时表
            DBSessionFactory.getUserCtrlTranSession().execute(
                " if exists (select name from sysobjects where id = object_id(N'"
                + tableName
                + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                + "begin truncate table "
                + tableName
                + "; drop table "
                + tableName + " end");

            // Inventory class grouping reads the level columns of the _Ext view. Only levels 1 to
            // 15 that the incoming select references are added, with aliases for the select
            // (groupBuilder) and as bare columns for the GROUP BY (groupBuilder2).
            StringBuilder groupBuilder = new StringBuilder(256);
            StringBuilder groupBuilder2 = new StringBuilder(256);
            if (GroupInventoryClass)
            {
                for (int k = 1; k <= 15; k++)
                {
                    if (sqlResult.SelectSql.Contains("InventoryClass.InventoryClassName_lev" + k) || sqlResult.SelectSql.Contains("InventoryClass.InventoryClassCode_lev" + k) || sqlResult.SelectSql.Contains("InventoryClass.InventoryClassID_lev" + k))
                    {
                        groupBuilder.Append("InventoryClass.InventoryClassName_lev" + k + " as InventoryClassName_lev"
                            + k + ",InventoryClass.InventoryClassID_lev" + k + " as InventoryClassID_lev" + k + ",InventoryClass.InventoryClassCode_lev" + k + " as InventoryClassCode_lev"
                            + k + ",");

                        groupBuilder2.Append(" InventoryClass.InventoryClassName_lev"
                            + k + ",InventoryClass.inventoryClasscode_lev" + k + ",InventoryClass.inventoryClassid_lev" + k + ",");
                    }
                }
            }

            // idUnit is the name of the Inventory column that holds the report's sub unit. It is
            // pasted into two join conditions, one for the unit name and one for the inventory
            // unit price.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string SubUnitJoinSql = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            string SubunitAssist = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);

            // Every scratch-table statement shares this template, so their columns line up. {0}
            // takes Period and SaleOrderCode, {1} the quantity, amount and price columns (plus
            // INTO for the first statement), {2} the WHERE text and {3} extra GROUP BY columns.
            // Grouped dimensions are selected with real values and the rest with fixed columns.
            // All user-defined fields are grouped too, so each distinct combination gets its own
            // balance row. Any change to this column list changes the scratch table for all later
            // inserts.
            string selectSql = @"SELECT individualID,{0},RDDetail.IDProject as IDProject ,Project.name as Project ,"
                               + (GroupprojectClass ? sqlProjectClass.ToString()
                                      : " Project_ProjectClass.id as projectClassID,Project_ProjectClass.Name as projectClassName, ")
                               + (GroupmarketingOrgan ? sqlGroup.ToString() : " RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName, ")
                               + @" Brand.Id as IDBrand ,Brand.Name as Brand , " +
                               @"ISNULL(RDRecord_b.InvBarCode,'') as InventoryBarCode," +
                               (GroupWarehouse ?
                                   @"Warehouse.code AS WarehouseCode,Warehouse.name AS Warehouse,Warehouse.ID IDWarehouse,"
                                   : "RDDetail.IDWarehouse,")
                               + @"Inventory.code AS InventoryCode,Inventory.name AS Inventory,Inventory.ID as IDInventory,Inventory.shorthand AS InventoryShorthand,Inventory.Specification,isnull(RDDetail.Batch,'') as Batch,RDDetail.ExpiryDate, Partner.ID as IDPartner,Department.id as IDDepartment,RDDetail.IDClerk as IDClerk,BaseUnit.code AS BaseUnitCode,BaseUnit.name AS BaseUnit,ReportSubunitName.Name as SubUnit,"
                               + (GroupInventoryClass ?
                                   groupBuilder.ToString()
                                   : @" InventoryClass.Name AS InventoryClass,InventoryClass.Code AS InventoryClassCode,InventoryClass.ID AS IDInventoryClass, ")
                               + @"max(RDDetail.docid) as docid,max(RDDetail.docno) as docno,"
                               + (groupfreeitem0 ? @"RDRecord_b.FreeItem0" : @"''") + " as FreeItem0,"
                               + (groupfreeitem1 ? @"RDRecord_b.FreeItem1" : @"''") + " as FreeItem1,"
                               + (groupfreeitem2 ? @"RDRecord_b.FreeItem2" : @"''") + " as FreeItem2,"
                               + (groupfreeitem3 ? @"RDRecord_b.FreeItem3" : @"''") + " as FreeItem3,"
                               + (groupfreeitem4 ? @"RDRecord_b.FreeItem4" : @"''") + " as FreeItem4,"
                               + (groupfreeitem5 ? @"RDRecord_b.FreeItem5" : @"''") + " as FreeItem5,"
                               + (groupfreeitem6 ? @"RDRecord_b.FreeItem6" : @"''") + " as FreeItem6,"
                               + (groupfreeitem7 ? @"RDRecord_b.FreeItem7" : @"''") + " as FreeItem7,"
                               + (groupfreeitem8 ? @"RDRecord_b.FreeItem8" : @"''") + " as FreeItem8,"
                               + (groupfreeitem9 ? @"RDRecord_b.FreeItem9" : @"''") + " as FreeItem9,"
                               + ReportSqlBuilder.SqlCategoryOfDefine("Inventory", UserDefineSourceType.Archive, true)
                               + ReportSqlBuilder.SqlCategoryOfDefine("RDRecord", UserDefineSourceType.Head, true)
                               + ReportSqlBuilder.SqlCategoryOfDefine("RDRecord_b", UserDefineSourceType.Body, true)
                               + @"{1}" + @"  From ST_SubsidiaryBook RDDetail "
                               + @" INNER JOIN AA_Inventory AS Inventory ON RDDetail.idinventory=Inventory.id "
                               + (GroupInventoryClass ? "left join dbo.AA_InventoryClass_Ext as InventoryClass on Inventory.idInventoryClass = InventoryClass.id"
                                      : @"Left  JOIN AA_InventoryClass AS InventoryClass ON Inventory.idInventoryClass=InventoryClass.id")

                              + @" left join dbo.AA_Project as Project on RDDetail.IDProject = Project.id "
                              + (GroupprojectClass ? "left join dbo.AA_ProjectClass_Ext as Project_ProjectClass on Project.idclass = Project_ProjectClass.id"
                                        : "left join dbo.AA_ProjectClass as Project_ProjectClass on Project.idclass = Project_ProjectClass.id")

                              + (isMultiMarketing ? " Inner  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id " : " left  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id ")
                              + @" Left  JOIN AA_Unit AS BaseUnit ON RDDetail.idBaseUnit=BaseUnit.id "
                              + @" Left  Join AA_Unit as SubUnit on RDDetail.idsubunit=SubUnit.id"
                              + @" Left join (select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37') as Brand ON Brand.ID=Inventory.productInfo "
                              + (isMultiMarketing ? " Inner join ST_RDRecord RDRecord on RDDetail.voucherID=RDRecord.id " : " left join ST_RDRecord RDRecord on RDDetail.voucherID=RDRecord.id ")
                              + (isMultiMarketing ? " Inner join ST_RDRecord_b RDRecord_b on RDDetail.voucherDetailID=RDRecord_b.id " : " left join ST_RDRecord_b RDRecord_b on RDDetail.voucherDetailID=RDRecord_b.id ")
                              + (GroupmarketingOrgan ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id "
                                        : "left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")

                              + @" left join AA_Partner as Partner on  RDDetail.idpartner=Partner.id"
                              + @" left join AA_Department as Department on RDDetail.iddepartment=Department.id"
                              + @" LEFT JOIN AA_Unit NoShowBaseUnit ON RDDetail.idbaseunit=NoShowBaseUnit.id "
                              + string.Format(@" LEFT join AA_Unit AS ReportSubunitName ON {0} ", SubUnitJoinSql)
                              + string.Format(@" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", SubunitAssist)
                              + @"{2}" + (IndRecord
                                            ? " and individualID in "
                                              + " (select distinct receiveVoucherDetailID from ST_RDRecord_b where 1=1 " + IndWhereSql + ")"
                                            : "")
                              + @" group by individualID,"
                              + (GroupWarehouse ?
                                   @"Warehouse.code ,Warehouse.name ,Warehouse.ID,"
                                   : "RDDetail.IDWarehouse,")
                               + @"Inventory.code,Inventory.name,Inventory.ID,Inventory.shorthand ,Inventory.Specification,"
                              + (GroupInventoryClass ? groupBuilder2.ToString()
                                          : "InventoryClass.Name,InventoryClass.Code,InventoryClass.ID,")
                              + @"isnull(RDDetail.Batch,''),RDDetail.ExpiryDate,BaseUnit.code,BaseUnit.name,ReportSubunitName.Name,"
                              + (groupfreeitem0 ? @"RDRecord_b.FreeItem0," : "")
                              + (groupfreeitem1 ? @"RDRecord_b.FreeItem1," : "")
                              + (groupfreeitem2 ? @"RDRecord_b.FreeItem2," : "")
                              + (groupfreeitem3 ? @"RDRecord_b.FreeItem3," : "")
                              + (groupfreeitem4 ? @"RDRecord_b.FreeItem4," : "")
                              + (groupfreeitem5 ? @"RDRecord_b.FreeItem5," : "")
                              + (groupfreeitem6 ? @"RDRecord_b.FreeItem6," : "")
                              + (groupfreeitem7 ? @"RDRecord_b.FreeItem7," : "")
                              + (groupfreeitem8 ? @"RDRecord_b.FreeItem8," : "")
                              + (groupfreeitem9 ? @"RDRecord_b.FreeItem9," : "")
                              + @"Inventory.priuserdefnvc1,Inventory.priuserdefnvc2,Inventory.priuserdefnvc3,Inventory.priuserdefnvc4,Inventory.priuserdefnvc5,Inventory.priuserdefdecm1,Inventory.priuserdefdecm2,Inventory.priuserdefdecm3,Inventory.priuserdefdecm4,Inventory.priuserdefdecm5, RDRecord.priuserdefnvc1,RDRecord.priuserdefnvc2 ,RDRecord.priuserdefnvc3 ,RDRecord.priuserdefnvc4 ,RDRecord.priuserdefnvc5 ,RDRecord.priuserdefnvc6,  RDRecord.priuserdefdecm1,RDRecord.priuserdefdecm2,RDRecord.priuserdefdecm3,RDRecord.priuserdefdecm4,RDRecord.priuserdefdecm5,RDRecord.priuserdefdecm6, RDRecord.pubuserdefnvc1 ,RDRecord.pubuserdefnvc2 ,RDRecord.pubuserdefnvc3 ,RDRecord.pubuserdefnvc4 ,RDRecord.pubuserdefnvc5 ,RDRecord.pubuserdefnvc6 , RDRecord.pubuserdefdecm1,RDRecord.pubuserdefdecm2,RDRecord.pubuserdefdecm3,RDRecord.pubuserdefdecm4,RDRecord.pubuserdefdecm5,RDRecord.pubuserdefdecm6, RDRecord_b.priuserdefnvc1, RDRecord_b.priuserdefnvc2 ,RDRecord_b.priuserdefnvc3 ,RDRecord_b.priuserdefnvc4 , RDRecord_b.priuserdefdecm1,RDRecord_b.priuserdefdecm2,RDRecord_b.priuserdefdecm3,RDRecord_b.priuserdefdecm4, RDRecord_b.pubuserdefnvc1 ,RDRecord_b.pubuserdefnvc2 ,RDRecord_b.pubuserdefnvc3 ,RDRecord_b.pubuserdefnvc4 , RDRecord_b.pubuserdefdecm1,RDRecord_b.pubuserdefdecm2,RDRecord_b.pubuserdefdecm3,RDRecord_b.pubuserdefdecm4 ,"
                              + (GroupprojectClass ? sqlProjectClass2.ToString() : "Project_ProjectClass.id,Project_ProjectClass.Name,")
                              + (GroupmarketingOrgan ? sqlGroup2.ToString() : " RDRecord_MarketingOrgan.ID ,RDRecord_MarketingOrgan.Code ,RDRecord_MarketingOrgan.Name , ")
                              + "RDDetail.IDProject,Project.name,Partner.id,Department.id,RDDetail.IDClerk , Brand.Id, Brand.Name,RDRecord_b.InvBarCode"
                              + "{3}";

            StringBuilder sb2 = new StringBuilder();

            // The Period label of the begin period is the year plus the period number divided by
            // 100. For example, ICurrentYear 2023 and IID 3 give 2023.03.
            var peirodNo = (decimal)(((SMPeriodDTO)beginPeriod).ICurrentYear + 0.01 * ((SMPeriodDTO)beginPeriod).IID);

            // Formatted with two decimals, 2023.03 becomes "2023.03". Detail rows build the same
            // form from accountyear and accountperiod, so both sort together by Period.
            string permonth = peirodNo.ToString("0.00");
            // The first statement uses SELECT ... INTO to create the scratch table, with one
            // zero-valued row per grouping key, account year and account period that has any
            // movement up to endDate. Every key active in the range therefore gets a begin-period
            // summary row, even when its opening balance is zero. Price and SubPrice use min()
            // only because the statement aggregates.
            selectBuilder.AppendFormat(selectSql, "'" + permonth + "' as Period "
                                          + ",cast('' as varchar(100)) as SaleOrderCode", "CAST(0.00 as numeric(28,8))  BaseQuantity,"
                                          + " CAST(0.00 as numeric(28,8))  SubQuantity,"
                                          + "CAST(0.00 as numeric(28,8))  Amount,"
                                          + "min(CAST(0.00 as numeric(28,8)))  Price,"
                                          + "min(CAST(0.00 as numeric(28,8)))  SubPrice " + " into " + tableName, sqlResult.WhereSql
                                          + resolveAfterEndWhere,
                                       " ,accountyear,accountperiod ");

            //生成期间结构及期初数据
            DBSessionFactory.getUserCtrlTranSession().executeNonQuery(selectBuilder.ToString());

            // The opening balance for the begin period goes into the same table, with base
            // quantity and amount as in minus out. Sub quantity takes RDRecord_b's stored figures
            // for one voucher type id. Otherwise it converts the in-minus-out figures through
            // SCMHelper.GetReportSubQuantity, using QuantityPrecision and the base unit joined as
            // NoShowBaseUnit.
            sb2.AppendFormat(selectSql, "'" + permonth + "' as Period  ,'' as  SaleOrderCode ",
                             @" Sum(isnull(InQuantity,CAST(0.00 as numeric(28,8)) )-isnull(OutQuantity,CAST(0.00 as numeric(28,8)) )) BaseQuantity ,SUM(CASE WHEN RDDetail.idvouchertype = 'AC3E4CA8-18ED-4E48-8464-F64379BCB10D'
                     THEN ISNULL("
                             + SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                              "NoShowBaseUnit",
                                                              "RDRecord_b.idbaseunit",
                                                              "RDRecord_b.baseQuantity",
                                                              "RDRecord_b.subQuantity")
                             + @",0)"
                             + @"ELSE ("
                             + SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                              "NoShowBaseUnit",
                                                              "RDRecord_b.idbaseunit",
                                                              "(ISNULL(InQuantity,0) - ISNULL(OutQuantity,0))",
                                                              "(ISNULL(InSubQuantity,0) - ISNULL(OutSubQuantity,0))")
                             + @")
                    END) SubQuantity,Sum(isnull(InAmount,CAST(0.00 as numeric(28,8)) )-isnull(OutAmount,CAST(0.00 as numeric(28,8)) )) Amount
                   ,CAST(0.00 as numeric(28,8))  Price
                   ,CAST(0.00 as numeric(28,8))  SubPrice ",
                             sqlResult.WhereSql + resolveWhere, "  ");
            // INSERT without a column list depends on the template giving the same column order as
            // the SELECT ... INTO above.
            DBSessionFactory.getUserCtrlTranSession().executeNonQuery("INSERT into " + tableName + " " + sb2.ToString());

            //成本调整单金额
            StringBuilder adjustSql = new StringBuilder();
            // With multi-marketing, cost adjustment vouchers add amount-only rows. The same
            // statement is pointed at the ST_AdjustCostVoucher tables, its quantities are zero,
            // and its barcode and production date references become constants.
            if (isMultiMarketing)
            {
                adjustSql.AppendFormat(selectSql, "'" + permonth + "' as Period  ,'' as  SaleOrderCode ",
                                       @"Sum(CAST(0.00 as numeric(28,8))) BaseQuantity
                     ,Sum(CAST(0.00 as numeric(28,8)) ) SubQuantity
                     ,Sum(isnull(InAmount,CAST(0.00 as numeric(28,8)) )-isnull(OutAmount,CAST(0.00 as numeric(28,8)) )) Amount
                     ,CAST(0.00 as numeric(28,8))  Price,CAST(0.00 as numeric(28,8))  SubPrice ",
                                       sqlResult.WhereSql + resolveWhere, "  ");
                // These are plain text replacements, so they only take effect when the generated
                // SQL contains exactly these fragments.
                adjustSql.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher").Replace("ISNULL(RDRecord_b.InvBarCode,'')", "''").Replace("RDRecord_b.ProductionDate", "null");
                DBSessionFactory.getUserCtrlTranSession().executeNonQuery("INSERT into " + tableName + " " + adjustSql.ToString());
            }

            //期间
            PeriodDTO nextPeriod = accInfo.GetNextPeriodInfo(beginPeriod) as PeriodDTO;

            /*分解期间 期末数据 开始*/
            if (nextPeriod != null)
            {
                // Each later period gets its own set of balance rows. For every period that starts
                // on or before endDate, all movements before that start are summed and labelled
                // with that period. For example, begin period 2023.03 and end date 2023-05-31 give
                // rows for 2023.04 and 2023.05. The loop stops when endDate falls before the next
                // period or no next period exists.
                while (DateTime.Parse(endDate) >= ((SMPeriodDTO)nextPeriod).BeginDate)
                {
                    // The label is built the same way as permonth, but is pasted unquoted into
                    // {0}.
                    string period = (((SMPeriodDTO)nextPeriod).ICurrentYear + 0.01 * ((SMPeriodDTO)nextPeriod).IID).ToString("0.00");

                    string periodBeginDate = ((SMPeriodDTO)nextPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00");

                    // The window has the same shape as the opening balance, but is cut at this
                    // period's first day instead of at beginDate.
                    resolveWhere = " and ((accountperiod=0 and RDDetail.voucherdate='" + enableDate + "') or RDDetail.voucherdate>='" + ((SMPeriodDTO)firstPeriod).BeginDate.ToString("yyyy-MM-dd 00:00:00") + "'  and RDDetail.voucherdate<'" + periodBeginDate + "') ";

                    StringBuilder periodSql = new StringBuilder();
                    // Sub quantity follows the same rule as in the opening-balance statement, so
                    // carried balances and opening balances stay comparable.
                    periodSql.AppendFormat(selectSql, period + " , '' as SaleOrderCode",
                                           @" Sum(isnull(InQuantity,0)-isnull(OutQuantity,0)) BaseQuantity ,SUM(CASE WHEN RDDetail.idvouchertype = 'AC3E4CA8-18ED-4E48-8464-F64379BCB10D'
                            THEN ISNULL("
                                           + SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                            "NoShowBaseUnit",
                                                                            "RDRecord_b.idbaseunit",
                                                                            "RDRecord_b.baseQuantity",
                                                                            "RDRecord_b.subQuantity")
                                           + @",0)"
                                           + @"ELSE ("
                                           + SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                            "NoShowBaseUnit",
                                                                            "RDRecord_b.idbaseunit",
                                                                            "(ISNULL(InQuantity,0) - ISNULL(OutQuantity,0))",
                                                                            "(ISNULL(InSubQuantity,0) - ISNULL(OutSubQuantity,0))")
                                           + @")
                           END) SubQuantity,Sum(isnull(InAmount,0)-isnull(OutAmount,0)) Amount
                            ,0 Price
                            ,0 SubPrice ",
                                           sqlResult.WhereSql + resolveWhere, " ");

                    // Adjustment rows for this period are built from a fresh builder each time, so
                    // text from earlier periods does not carry over.
                    if (isMultiMarketing)
                    {
                        adjustSql = new StringBuilder();
                        adjustSql.AppendFormat(selectSql, period + " , '' as SaleOrderCode",
                                               " Sum(CAST(0.00 as numeric(28,8))) BaseQuantity,Sum(CAST(0.00 as numeric(28,8)) ) SubQuantity,Sum(isnull(InAmount,0)-isnull(OutAmount,0)) Amount,0 Price,0 SubPrice ",
                                               sqlResult.WhereSql + resolveWhere, " ");
                        adjustSql.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher").Replace("RDRecord_b.ProductionDate", "null");
                    }

                    string periodInsertSql = "INSERT into " + tableName + " " + periodSql.ToString() + " ";

                    // Adjustment rows go in before the period's receipt rows. Both land in the
                    // scratch table and are summed together by the summary query.
                    if (isMultiMarketing)
                    {
                        DBSessionFactory.getUserCtrlTranSession().executeNonQuery("INSERT into " + tableName + " " + adjustSql.ToString() + " ");
                    }

                    DBSessionFactory.getUserCtrlTranSession().executeNonQuery(periodInsertSql);

                    // The loop moves through the account's periods in order. A null next period
                    // also ends it when endDate lies beyond the last period.
                    nextPeriod = accInfo.GetNextPeriodInfo(nextPeriod) as PeriodDTO;
                    if (nextPeriod == null)
                    {
                        break;
                    }
                }
            }

            //期间分解 期末数据 结束

            StringBuilder totalSql = new StringBuilder(" SELECT distinct 0 eap_reportrowtype ,IDInventory,");

            // The summary GROUP BY starts with the framework's group list, then adds the grouped
            // dimensions, the fixed inventory columns and RDDetail.Period, so balance rows of
            // different periods never merge. The names are the scratch table's aliases, read under
            // the alias RDDetail.
            sqlResult.GroupBySql = "group by "
                                            + sqlResult.GroupBySql;
            if (GroupBatch)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + "isnull(RDDetail.Batch,''),";

                // The incoming select shows batch as null unless batch is grouped. Grouping swaps
                // in the real column so that it matches the GROUP BY.
                if (sqlResult.SelectSql.Contains("null as Batch"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("null as Batch", "isnull(RDDetail.Batch,'') as Batch");
                }
            }

            // Expiry date is handled like batch: it is grouped and, if shown as null, replaced by
            // the stored column.
            if (GroupExpiryDate)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + "RDDetail.expiryDate,";

                if (sqlResult.SelectSql.Contains("null as ExpiryDate"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("null as ExpiryDate", "RDDetail.ExpiryDate as ExpiryDate");
                }
            }

            // Outside price mode "1", warehouses are a separate dimension in the balances; in mode
            // "1" they are left out. priceMode holds the value last stored by GetPriceMode.
            if (priceMode != "1")
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + "WarehouseCode,Warehouse,IDWarehouse,";
            }
            // RDDetail.Period is always grouped, so each period keeps its own summary row.
            sqlResult.GroupBySql = sqlResult.GroupBySql
                                   + " InventoryCode,Inventory,InventoryShorthand, Specification, RDDetail.IDInventory,RDDetail.IDBrand,RDDetail.Brand,SaleOrderCode,RDDetail.Period ";
            //分组汇总时加自定义项
            sqlResult.GroupBySql = sqlResult.GroupBySql
                                   + " ,Inventorypriuserdefnvc1, Inventorypriuserdefnvc2, Inventorypriuserdefnvc3, Inventorypriuserdefnvc4, Inventorypriuserdefnvc5, Inventorypriuserdefdecm1, Inventorypriuserdefdecm2, Inventorypriuserdefdecm3, Inventorypriuserdefdecm4, Inventorypriuserdefdecm5 ";

            if (GroupmarketingOrgan)
            {
                for (int i = 1; i <= 15; i++)
                {
                    if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i) || sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i) || sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganID_lev" + i))
                    {
                        // The incoming select names organisation levels by their source table, but
                        // the scratch table holds them under bare aliases. Each referenced level
                        // is therefore renamed and grouped; for example,
                        // RDRecord_MarketingOrgan.MarketingOrganName_lev2 becomes
                        // marketingOrganName_lev2.
                        sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i, "marketingOrganName_lev" + i).Replace("RDRecord_MarketingOrgan.MarketingOrganID_lev" + i, "marketingOrganID_lev" + i).Replace("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i, "marketingOrganCode_lev" + i);

                        sqlResult.GroupBySql = sqlResult.GroupBySql + ",marketingOrganID_lev" + i + ",marketingOrganCode_lev" + i + ",marketingOrganName_lev" + i;
                    }
                }

            }
            else
            {
                // Without organisation grouping, the plain ID, Code and Name columns get the same
                // renaming, and so does the inventory class code.
                if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.ID"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord_MarketingOrgan.ID", "marketingOrganID");
                    sqlResult.GroupBySql = sqlResult.GroupBySql + ",marketingOrganID";
                }
                if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.Code"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord_MarketingOrgan.Code", "marketingOrganCode");
                    sqlResult.GroupBySql = sqlResult.GroupBySql + ",marketingOrganCode";
                }
                // With class grouping, the summary shows no single class code, so the column
                // becomes null and is not grouped.
                if (sqlResult.SelectSql.Contains("InventoryClass.Code"))
                {
                    if (GroupInventoryClass)
                    {
                        sqlResult.SelectSql = sqlResult.SelectSql.Replace("InventoryClass.Code", " null ");
                    }
                    else
                    {
                        sqlResult.SelectSql = sqlResult.SelectSql.Replace("InventoryClass.Code", "InventoryClassCode");
                        sqlResult.GroupBySql = sqlResult.GroupBySql + ",InventoryClassCode";
                    }
                }
                if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.Name"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord_MarketingOrgan.Name", "marketingOrganName");
                    sqlResult.GroupBySql = sqlResult.GroupBySql + ",marketingOrganName";
                }
            }

            if (groupfreeitem0)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem0";
            }
            if (groupfreeitem1)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem1";
            }
            if (groupfreeitem2)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem2";
            }
            if (groupfreeitem3)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem3";
            }
            if (groupfreeitem4)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem4";
            }
            if (groupfreeitem5)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem5";
            }
            if (groupfreeitem6)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem6";
            }
            if (groupfreeitem7)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem7";
            }
            if (groupfreeitem8)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem8";
            }
            if (groupfreeitem9)
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql + ",FreeItem9";
            }

            // Summary rows show an empty barcode: any RDDetail.InventoryBarCode reference becomes
            // ''.
            if (sqlResult.SelectSql.Contains("InventoryBarCode"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDDetail.InventoryBarCode", "''");
            }

            // The framework select already holds the summary expressions, such as
            // sum(BaseQuantity) and RDDetail.InventoryCode, from InitReportSqlContext.
            totalSql.Append(sqlResult.SelectSql);
            // Summary rows get constant AccountDate, OrderNo and CreateTime, so their columns
            // match the three added to the detail select before the two are unioned.
            totalSql.Append(", null AccountDate,0 OrderNo,'1900-01-01 00:00:00'as CreateTime");
            // Reads the scratch table under the alias RDDetail, so the RDDetail-qualified
            // expressions in the select resolve against it.
            totalSql.Append(" From (  select * from " + tableName + " ) RDDetail ");
            // The scratch rows were built with the search WHERE already applied; here only data
            // authority and the filter conditions are added.
            totalSql.Append(" where 1=1 " + sqlResult.DataAuthSql + GetQueryContextWhereSQL(queryContext.FilterContext));
            totalSql.Append(sqlResult.GroupBySql);

            // The summary select text is already built, so the mapping is cleared and refilled for
            // the detail select, which reads the base tables instead of the scratch table.
            this.sqlContext.SpecialFields.Clear();

            // Detail rows carry eap_reportrowtype 10, so in the final order they follow the
            // summary row of their period.
            var sbSql = new StringBuilder("SELECT 10 eap_reportrowtype ,Inventory.ID as IDInventory,");

            #region 增加成本核算中两张冲销单类型的描述
            // The two reversal voucher kinds are labelled with localized resource text and are
            // used in the VoucherType mapping below.
            var StrRedOfSTVC = BapResourceHelper.GetGlobalResourceText(
                                        "ST", "ClientTip_Common_RedBackVoucherEditTittle");
            var StrBlueOfSTVC = BapResourceHelper.GetGlobalResourceText(
                                        "ST", "ClientTip_Common_BlueBackVoucherEditTittle");
            #endregion

            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // For reversal rows (backvoucher 1 or 2), the record link is their own RDDetail.ID,
            // the code is STRed or STBlue and the name is the resource text. Other rows use the
            // unified voucher id and the row's own voucher type.
            sqlContext.SpecialFields.Add("IDRDRecord", "(Case backvoucher when 1 then RDDetail.ID when 2 then RDDetail.ID else RDDetail.VoucherIDFlowUnite end)");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "(Case backvoucher when 1 then 'STRed' when 2 then 'STBlue' else VoucherType.Code end)");
            sqlContext.SpecialFields.Add("VoucherType", "(Case backvoucher when 1 then '" + StrRedOfSTVC + "' when 2 then '" + StrBlueOfSTVC + "' else VoucherType.Name end)");

            // Uses the same year-plus-period label as the scratch rows. For example, accountyear
            // 2023 and accountperiod 3 give 2023.03, so summary and detail share one Period sort
            // key.
            sqlContext.SpecialFields.Add("Period", "cast (accountyear+0.01*accountperiod as CHAR(7))");


            // In-movement (Arrival) and out-movement (Dispatch) columns come straight from the
            // subsidiary book. Their sub quantities go through GetReportSubQuantity, which needs
            // the NoShowBaseUnit join added below.
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "RDDetail.InQuantity");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                                              "NoShowBaseUnit",
                                                                                              "RDRecord_b.idbaseunit",
                                                                                              "RDDetail.InQuantity",
                                                                                              "RDDetail.InSubQuantity"));
            sqlContext.SpecialFields.Add("ArrivalAmount", "RDDetail.InAmount");
            sqlContext.SpecialFields.Add("ArrivalPrice", "RDDetail.InPrice");

            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "RDDetail.OutQuantity");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                                               "NoShowBaseUnit",
                                                                                               "RDRecord_b.idbaseunit",
                                                                                               "RDDetail.OutQuantity",
                                                                                               "RDDetail.OutSubQuantity"));
            sqlContext.SpecialFields.Add("DispatchAmount", "RDDetail.OutAmount");
            sqlContext.SpecialFields.Add("DispatchPrice", "RDDetail.OutPrice");

            sqlContext.SpecialFields.Add("IDInventory", "RDDetail.IDInventory");
            sqlContext.SpecialFields.Add("SaleOrderCode", "RDDetail.SaleOrderCode");
            sqlContext.SpecialFields.Add("SaleOrderID", "RDRecord_b.SaleOrderId");

            sqlContext.SpecialFields.Add("VoucherCode", "voucherCodeFlowUnite");

            sqlContext.SpecialFields.Add("VoucherDate", "RDDetail.VoucherDate");
            sqlContext.SpecialFields.Add("IDClerk", "RDDetail.IDClerk");
            sqlContext.SpecialFields.Add("FreeItem0", "RDDetail.FreeItem0");
            sqlContext.SpecialFields.Add("FreeItem1", "RDDetail.FreeItem1");
            sqlContext.SpecialFields.Add("FreeItem2", "RDDetail.FreeItem2");
            sqlContext.SpecialFields.Add("FreeItem3", "RDDetail.FreeItem3");
            sqlContext.SpecialFields.Add("FreeItem4", "RDDetail.FreeItem4");
            sqlContext.SpecialFields.Add("FreeItem5", "RDDetail.FreeItem5");
            sqlContext.SpecialFields.Add("FreeItem6", "RDDetail.FreeItem6");
            sqlContext.SpecialFields.Add("FreeItem7", "RDDetail.FreeItem7");
            sqlContext.SpecialFields.Add("FreeItem8", "RDDetail.FreeItem8");
            sqlContext.SpecialFields.Add("FreeItem9", "RDDetail.FreeItem9");

            // Balance columns are zero on detail rows; the balances are on the summary rows.
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubPrice", "CAST(0.00 as numeric(28,8))");

            // Batch uses the same isnull form as the scratch table, so grouped batch values match
            // between the two row kinds.
            sqlContext.SpecialFields.Add("Batch", "isnull(RDDetail.Batch,'')");
            sqlContext.SpecialFields.Add("ExpiryDate", "RDDetail.expiryDate");
            sqlContext.SpecialFields.Add("ProductionDate", "RDRecord_b.ProductionDate");
            sqlContext.SpecialFields.Add("IDDepartment", "Department.id");
            sqlContext.SpecialFields.Add("docid", "RDDetail.docid");
            sqlContext.SpecialFields.Add("docno", "(Case gl_doc.code when null then '' else gl_doc.code end)");
            sqlContext.SpecialFields.Add("Brand", "Brand.Name");
            sqlContext.SpecialFields.Add("IDPartner", "Partner.ID");
            sqlContext.SpecialFields.Add("InventoryBarCode", "ISNULL(RDRecord_b.InvBarCode,'')");
            // IDInventory is selected but not displayed.
            sqlContext.NoShowFields.Add("IDInventory");
            // In price mode "1" the warehouse id is hidden as well; otherwise it maps to
            // Warehouse.ID.
            if (priceMode == "1")
            {
                sqlContext.NoShowFields.Add("IDWarehouse");
            }
            else
            {
                sqlContext.SpecialFields.Add("IDWarehouse", "Warehouse.ID");
            }
            // Builds the detail SELECT list and JOIN text from sqlContext, using the detail
            // mapping set above.
            var result = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);
            sbSql.Append(result.SelectSql);


            // If a Batch filter mapping exists but the generated select has no batch column, a
            // null batch column is added.
            if (this.sqlContext.FilterFieldMapping != null
                && this.sqlContext.FilterFieldMapping.ContainsKey("Batch") && !result.SelectSql.Contains("as Batch"))
            { sbSql.Append(",null batch"); }



            // Adds the columns that the final ordering uses after Period and row type: account
            // date, order number and the receipt line's creation time.
            sbSql.Append(",AccountDate,OrderNo,RDRecord_b.createdtime as CreateTime "); //增加财务日期和财务单据序号

            // Joins that the interpreter did not add are added here when something needs them.
            // Warehouse is needed for warehouse grouping, the receipt head and lines for their
            // columns, gl_doc for docno, and units for unit columns. The Contains checks stop an
            // alias being joined twice.
            if (GroupWarehouse
                && !this.sqlContext.CurrentLeftTablesCollection.ContainsKey("Warehouse"))
            {
                result.JoinSql += (isMultiMarketing
                       ? " Inner  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id "
                       : " left  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id ");
            }


            // Summary and detail rows are unioned, so their column lists must match. When project
            // class levels are grouped, the summary's single null placeholder becomes one null
            // column per level the detail select uses; for example, detail levels 1 and 2 turn
            // 'null as projectClassID,' into two columns.
            if (GroupprojectClass)
            {
                sqlProjectClass.Clear();
                for (int i = 1; i <= 15; i++)
                {
                    if (result.SelectSql.Contains("Project_ProjectClass.ProjectClassid_lev" + i))
                    {
                        sqlProjectClass.Append(" null as projectClassID_lev" + i + ",");
                    }
                }

                totalSql = new StringBuilder(totalSql.ToString().Replace("null as projectClassID,", sqlProjectClass.ToString()));
                sqlProjectClass.Clear();
                for (int i = 1; i <= 15; i++)
                {
                    if (result.SelectSql.Contains("Project_ProjectClass.ProjectClassname_lev" + i))
                    {
                        sqlProjectClass.Append(" null as projectClassName_lev" + i + ",");
                    }
                }

                totalSql = new StringBuilder(totalSql.ToString().Replace("null as projectClassName,", sqlProjectClass.ToString()));
            }

            // For inventory class levels, the summary takes the level columns themselves instead
            // of nulls. Their InventoryClass. prefixes are removed after the GROUP BY adjustment
            // further down.
            if (GroupInventoryClass)
            {
                groupBuilder.Clear();

                for (int i = 1; i <= 15; i++)
                {
                    if (result.SelectSql.Contains("InventoryClass.InventoryClassID_lev" + i))
                    {
                        groupBuilder.Append(" InventoryClass.InventoryClassID_lev " + i + " as InventoryClass.InventoryClassID_lev " + i + ",");
                    }
                }

                // Each replace matches the exact placeholder text with its trailing comma. If it
                // is absent, the summary keeps its original column.
                totalSql = new StringBuilder(totalSql.ToString().Replace("null as IDInventoryClass,", groupBuilder.ToString()));
                groupBuilder.Clear();

                for (int i = 1; i <= 15; i++)
                {
                    if (result.SelectSql.Contains("InventoryClass.InventoryClassName_lev" + i))
                    {
                        groupBuilder.Append(" InventoryClass.InventoryClassName_lev " + i + " as InventoryClass.InventoryClassName_lev " + i + ",");
                    }
                }

                totalSql = new StringBuilder(totalSql.ToString().Replace("null as InventoryClass,", groupBuilder.ToString()));
                groupBuilder.Clear();

                for (int i = 1; i <= 15; i++)
                {
                    if (result.SelectSql.Contains("InventoryClass.InventoryClassCode_lev" + i))
                    {
                        groupBuilder.Append(" InventoryClass.InventoryClassCode_lev " + i + " as InventoryClass.InventoryClassCode_lev " + i + ",");
                    }
                }

                totalSql = new StringBuilder(totalSql.ToString().Replace("null as InventoryClassCode,", groupBuilder.ToString()));
            }

            // The receipt head and line joins are always present in the detail query, because
            // SpecialFields such as SaleOrderID, ProductionDate and CreateTime read RDRecord_b.
            if (!(result.JoinSql.Contains("ST_RDRecord ")))
            {
                result.JoinSql += (isMultiMarketing ? " Inner join ST_RDRecord as RDRecord on RDDetail.voucherID=RDRecord.id " : " left join ST_RDRecord as RDRecord on RDDetail.voucherID=RDRecord.id ");
            }


            if (!(result.JoinSql.ToLower().Contains("rdrecord_b")))
            {
                result.JoinSql += (isMultiMarketing ? " Inner join ST_RDRecord_b as RDRecord_b on RDDetail.voucherDetailID=RDRecord_b.id " : " left join ST_RDRecord_b as RDRecord_b on RDDetail.voucherDetailID=RDRecord_b.id ");
            }

            // gl_doc supplies the docno mapping.
            if (!(result.JoinSql.ToLower().Contains("gl_doc ")))
            {
                result.JoinSql += "left join gl_doc on  RDDetail.docid = gl_doc.id ";
            }

            // The check is a plain substring test, so any select text containing "Unit" adds the
            // Unit join.
            if (result.SelectSql.Contains("Unit"))
            {
                result.JoinSql += "left JOIN AA_Unit AS Unit ON RDRecord_b.idunit=Unit.id ";
            }
            if (result.SelectSql.Contains("SubUnit"))
            {
                result.JoinSql += "left JOIN AA_Unit AS SubUnit ON RDDetail.idsubunit=SubUnit.id ";
            }

            // NoShowBaseUnit is joined unconditionally, because the sub-quantity expressions in
            // SpecialFields refer to it.
            result.JoinSql += @" LEFT JOIN AA_Unit NoShowBaseUnit ON RDDetail.idbaseunit=NoShowBaseUnit.id ";

            // Uses the same sub-unit column as the scratch statement, read again for the detail
            // joins.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            SubUnitJoinSql = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            result.JoinSql += string.Format(@" LEFT join AA_Unit AS ReportSubunitName ON {0}", SubUnitJoinSql);


            SubunitAssist = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            result.JoinSql += string.Format(@" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", SubunitAssist);

            // The detail WHERE is built in order: the search WHERE, the receive voucher
            // restriction, data authority, the date window and the filter conditions.
            sbSql.Append(result.JoinSql);
            sbSql.Append(sqlResult.WhereSql);

            if (IndRecord)
            {
                sbSql.Append(" and individualID in  (select distinct receiveVoucherDetailID from ST_RDRecord_b where 1=1 " + IndWhereSql + ")");
            }

            // accountperiod<>0 drops opening entries, which the balances already count.
            sbSql.Append(sqlResult.DataAuthSql + resolveBetweenWhere + " and accountperiod<>0 "
                                + GetQueryContextWhereSQL(queryContext.FilterContext));


            //成本调整单明细
            string secusesql = "";
            // For multi-marketing, cost adjustment detail rows are made by copying the finished
            // detail text and pointing it at the adjustment tables. Every quantity, price, unit
            // join and sales-order reference is replaced by a constant, so only amounts remain.
            // Like the earlier replacements, these only match exact fragments of the generated
            // SQL.
            if (isMultiMarketing)
            {
                secusesql = sbSql.ToString();
                secusesql = secusesql.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher");

                secusesql = secusesql.Replace("RDDetail.InQuantity", "CAST(0.00 as numeric(28,8))").Replace("RDDetail.InPrice", "CAST(0.00 as numeric(28,8))").Replace("RDDetail.InSubQuantity", "CAST(0.00 as numeric(28,8))")
                       .Replace("RDRecord_b.ProductionDate", "null").Replace("(case when ISNULL(RDDetail.inSubQuantity,0)=0 then 0 else RDDetail.inAmount/RDDetail.inSubQuantity end)", "CAST(0.00 as numeric(28,8))")
                       .Replace("RDDetail.OutQuantity", "CAST(0.00 as numeric(28,8))").Replace("RDDetail.OutPrice", "CAST(0.00 as numeric(28,8))").Replace("RDDetail.OutSubQuantity", "CAST(0.00 as numeric(28,8))").Replace("(case when ISNULL(RDDetail.outSubQuantity,0)=0 then 0 else RDDetail.outAmount/RDDetail.outSubQuantity end)", "CAST(0.00 as numeric(28,8))")
                       .Replace("left JOIN AA_Unit AS Unit ON RDRecord_b.idunit=Unit.id", "")
                       .Replace("RDRecord_b.SaleOrderId", "('00000000-0000-0000-0000-000000000000')")
                       ;

            }

            //存货分类分组时调整合计行的分组字段
            if (GroupInventoryClass)
            {
                // The summary GROUP BY must include the level aliases it now selects. Each
                // referenced level is inserted right after 'group by ', with its code only when
                // the code column appears.
                for (int i = 1; i <= 15; i++)
                {
                    if (sqlResult.SelectSql.Contains("InventoryClass.InventoryClassName_lev" + i) || sqlResult.SelectSql.Contains("InventoryClass.InventoryClassID_lev" + i))
                    {
                        totalSql = totalSql.Replace("group by ", "group by InventoryClassID_lev" + i + ",InventoryClassName_lev" + i + ",");
                        if (totalSql.ToString().Contains("InventoryClassCode_lev" + i))
                        {
                            totalSql = totalSql.Replace("group by ", "group by InventoryClassCode_lev" + i + ",");
                        }
                    }
                }
                // Removes the table prefix from level columns; for example,
                // InventoryClass.InventoryClassName_lev2 becomes InventoryClassName_lev2, the
                // alias used in the scratch table.
                totalSql = totalSql.Replace("InventoryClass.InventoryClass", "InventoryClass");
            }
            else if (totalSql.ToString().Contains("IDInventoryClass as IDInventoryClass") && totalSql.ToString().Contains("InventoryClass as InventoryClass"))
            {
                // Without class grouping, whichever of the class id and name the summary selects
                // is added to its GROUP BY.
                totalSql = totalSql.Replace("group by ", "group by IDInventoryClass,InventoryClass,");
            }
            else if (totalSql.ToString().Contains("IDInventoryClass as IDInventoryClass"))
            {
                totalSql = totalSql.Replace("group by ", "group by IDInventoryClass,");
            }
            else if (totalSql.ToString().Contains("InventoryClass as InventoryClass"))
            {
                totalSql = totalSql.Replace("group by ", "group by InventoryClass,");
            }

            // The text 'Batch Batch' (a column followed by its alias) means the summary selects
            // batch, so batch is grouped as well.
            if (totalSql.ToString().Contains("Batch Batch"))
            {
                totalSql = totalSql.Replace("group by ", "group by Batch,");
            }

            // Leaves SpecialFields empty once the detail select is built.
            this.sqlContext.SpecialFields.Clear();

            // The adjustment rows join the detail rows before the summary rows are unioned on.
            if (isMultiMarketing)
            {
                sbSql.Append(" union all " + secusesql);
            }

            // The final table is dropped first, because SELECT ... INTO needs a name that does not
            // exist yet; the scratch table was cleared the same way before its first statement.
            string reportTableName = this.sqlContext.DbTempTableName;

            DBSessionFactory.getUserCtrlTranSession().execute(
                " if exists (select name from sysobjects where id = object_id(N'"
                + reportTableName
                + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                + "begin truncate table "
                + reportTableName
                + "; drop table "
                + reportTableName + " end");

            // Fills the report table with the detail rows unioned with the summary rows. Each row
            // gets an identity rowIndex, and the rows are sorted by GetOrderBY.
            DBSessionFactory.getUserCtrlTranSession().execute(" select rowIndex=Identity(int,1,1),* into " + reportTableName + " from (" + sbSql.ToString() + " union all " + totalSql.ToString() + ") XRDDetail Order by " + GetOrderBY());


            // The rows are already stored in report order, so the framework's own ordering is
            // turned off.
            this.sqlContext.IsCustomizeOrder = false;
            // This is only a placeholder statement; CreateDataBaseTableByReportSql does nothing
            // with it.
            return "select 1";
        }


        /// <summary>
        /// 取SQL中的排序字段
        /// </summary>
        /// <returns></returns>
        private string GetOrderBY()
        {
            // Builds the ORDER BY for the report table. It first refreshes priceMode, then reads
            // which warehouse, inventory and voucher-code columns are visible and the group
            // columns of the saved report solution.
            priceMode = this.GetPriceMode();
            string reportName = ((ReportSqlContext)sqlContext).ReportName;
            string strOrderBy = "";
            bool voucherExist = false;
            bool warehouseCodeExist = false;
            bool warehouseNameExist = false;
            bool inventoryCodeExist = false;
            bool inventoryNameExist = false;

            // When drilled from ST_RDSInventoryTotalRpt, the group columns are taken from the
            // total report's solution instead of this one.
            if ((this.sqlContext.ReportSearchType == ReportSearchType.drill || sqlContext.ReportSearchType == ReportSearchType.DrillDetail))
            {
                if (((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"] == "ST_RDSInventoryTotalRpt")
                {
                    reportName = ((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"];
                }
            }



            var solution = TReportControler.GetReportSolutionFromName(reportName, ((ReportSqlContext)sqlContext).UserID);
            IList<GroupColumnInfo> groupInfos = TReportControler.GetGroupColumnInfoFromSearchSolution(solution.SearchPlanInfo);

            IList<GroupColumnInfo> lastedgroupInfos = null;
            // GetLastedGroupColumnInfo is asked for the self-defined report type in drill mode and
            // for the general type otherwise.
            if ((this.sqlContext.ReportSearchType == ReportSearchType.drill || sqlContext.ReportSearchType == ReportSearchType.DrillDetail))
            {
                lastedgroupInfos = TReportControler.GetLastedGroupColumnInfo(ReportType.SelfDefine, groupInfos);

            }
            else
            {
                lastedgroupInfos = TReportControler.GetLastedGroupColumnInfo(ReportType.General, groupInfos);
            }


            // Only displayed columns count: VoucherCode directly, warehouse code and name under
            // WarehouseInfo, and inventory code and name under InventoryInfo.
            foreach (ReportTableColumnInfo col in ((ReportSqlContext)sqlContext).VisibleColumnsInfoList)
            {
                if (col.FieldName == "VoucherCode" && col.Display == true)
                {
                    voucherExist = true;
                    continue;
                }

                //仓库编码、仓库名称加进order by
                if (col.FieldName.Equals("WarehouseInfo", StringComparison.OrdinalIgnoreCase))
                {
                    //仓库编码
                    foreach (ReportTableColumnInfo childCol in col.Childs)
                    {
                        if (childCol.FieldName.Equals("WarehouseCode", StringComparison.OrdinalIgnoreCase) && childCol.Display == true)
                        {
                            warehouseCodeExist = true;
                            continue;
                        }
                        else if (childCol.FieldName.Equals("Warehouse", StringComparison.OrdinalIgnoreCase) && childCol.Display == true)
                        {
                            warehouseNameExist = true;
                            continue;
                        }
                    }
                }
                //存货编码、存货名称加进order by
                if (col.FieldName.Equals("InventoryInfo", StringComparison.OrdinalIgnoreCase))
                {
                    //存货编码
                    foreach (ReportTableColumnInfo childCol in col.Childs)
                    {
                        if (childCol.FieldName.Equals("InventoryCode", StringComparison.OrdinalIgnoreCase) && childCol.Display == true)
                        {
                            inventoryCodeExist = true;
                            continue;
                        }
                        else if (childCol.FieldName.Equals("Inventory", StringComparison.OrdinalIgnoreCase) && childCol.Display == true)
                        {
                            inventoryNameExist = true;
                            continue;
                        }
                    }
                }
            }

            // Visible columns are added in a fixed order: warehouse code, warehouse name (both
            // skipped in price mode "1"), inventory code, inventory name.
            if (warehouseCodeExist && priceMode != "1")
            {
                strOrderBy += "WarehouseCode,";
            }
            if (warehouseNameExist && priceMode != "1")
            {
                strOrderBy += "Warehouse,";
            }
            if (inventoryCodeExist)
            {
                strOrderBy += "InventoryCode,";
            }
            if (inventoryNameExist)
            {
                strOrderBy += "Inventory,";
            }

            // Grouped warehouse and inventory ids are added at the end.
            foreach (var item in lastedgroupInfos)
            {
                var colCode = item.ColumnName.ToLower();

                switch (colCode)
                {
                    case "idwarehouse":
                        strOrderBy += "IDWarehouse,";
                        break;
                    case "idinventory":
                        strOrderBy += "IDInventory,";
                        break;
                    // A grouped batch goes in front of everything gathered so far, so batch
                    // becomes the outermost sort key.
                    case "batch":
                        strOrderBy = "Batch," + strOrderBy;
                        break;
                    default:
                        break;
                }
            }

            // The fixed tail sorts each group by Period, then summary before detail, then account
            // date, order number, creation time and voucher code. For example, visible warehouse
            // and inventory codes, batch grouping and a price mode other than "1" give
            // 'Batch,WarehouseCode,InventoryCode,Period asc,eap_reportrowtype,AccountDate
            // asc,OrderNo,CreateTime,VoucherCode asc'. Price mode "1" also removes IDWarehouse.
            if (priceMode == "1")
            {
                strOrderBy = strOrderBy.Replace("IDWarehouse,", "") + "Period asc,eap_reportrowtype,AccountDate asc,OrderNo,CreateTime,VoucherCode asc";
            }
            else
            {
                strOrderBy = strOrderBy + "Period asc,eap_reportrowtype,AccountDate asc,OrderNo,CreateTime,VoucherCode asc";
            }

            // VoucherCode is part of the order only when the column is displayed.
            if (voucherExist == false)
            {
                strOrderBy = strOrderBy.Replace(",VoucherCode asc", "");
            }

            return strOrderBy;
        }

        /// <summary>
        /// Left empty, because GetReportSql has already created and filled the report table;
        /// nothing is built from the placeholder SQL it returns.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }


        /// <summary>
        /// priceMode caches the ST PriceMode account option and is overwritten through GetPriceMode
        /// by several methods. Only the value "1" changes behaviour, and the initial value behaves
        /// like any other value that is not "1".
        /// </summary>
        private string priceMode = "Inventory";
        /// <summary>
        /// This is the default passed to SCMHelper.GetSubUnit when choosing the Inventory sub-unit
        /// column.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// 取得账号设置小数位数
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; for example, ab'c
        /// becomes ab''c. A null value stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns the filter panel's choices into extra AND conditions, and the result is used in
        /// the summary WHERE, the detail WHERE and the $_WhereSqlForFilter$ marker.
        /// </summary>
        private string GetQueryContextWhereSQL(FilterContext filterContext)
        {
            string QueryContextWhereSQL = "";
            // The filter keys are read only on a filter search; otherwise only the drill link
            // conditions can be added.
            if (queryContext.FilterContext != null && queryContext.FilterContext.IsFilterSearch)
            {
                priceMode = this.GetPriceMode();

                foreach (string key in filterContext.FilterInfo.Keys)
                {
                    DataTable rTable = filterContext.FilterInfo[key];
                    // A filter table that is empty, or whose first cell is DBNull, adds nothing.
                    // Otherwise the first cell of the first row becomes an equality on the
                    // matching RDDetail column.
                    if (rTable != null && rTable.Rows.Count > 0 && !DBNull.Value.Equals(rTable.Rows[0].ItemArray[0]))
                    {
                        if (string.Compare(key, "inventory", StringComparison.OrdinalIgnoreCase) == 0)
                            if (rTable.Rows.Count > 0)
                            {
                                QueryContextWhereSQL = QueryContextWhereSQL + " and RDDetail.IDInventory='" + EscapeSql(rTable.Rows[0].ItemArray[0].ToString()) + "'";
                            }

                        // In price mode "1", warehouse filters are ignored, matching the missing
                        // warehouse dimension.
                        if (priceMode != "1")
                        {
                            if (string.Compare(key, "warehouse", StringComparison.OrdinalIgnoreCase) == 0)
                                if (rTable.Rows.Count > 0)
                                {
                                    QueryContextWhereSQL = QueryContextWhereSQL + " and RDDetail.IDWarehouse='" + EscapeSql(rTable.Rows[0].ItemArray[0].ToString()) + "'";
                                }
                        }

                        //批次号
                        if (string.Compare(key, "Batch", StringComparison.OrdinalIgnoreCase) == 0)
                            if (rTable.Rows.Count > 0)
                            {
                                QueryContextWhereSQL = QueryContextWhereSQL + " and RDDetail.Batch='" + EscapeSql(rTable.Rows[0].ItemArray[0].ToString()) + "'";
                            }
                    }


                }
            }



            //增加业务往来统计 判断是否穿透
            if (((ReportSqlContext)this.sqlContext).ReportSearchType == ReportSearchType.drill || sqlContext.ReportSearchType == ReportSearchType.DrillDetail)
            {
                // In drill mode from any source other than the inventory centre, the source
                // report's linkwheresql is added.
                if (((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"] != "InventoryCentre")
                {
                    IReportAssociate _reportAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;

                    this.queryContext.ReportName = ((ReportSqlContext)sqlContext).QueryString["SourceReportName"];

                    SerializableDictionary<string, string> sqlDict = _reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSqlOfDict;
                    QueryContextWhereSQL = QueryContextWhereSQL + sqlDict["linkwheresql"].ToString();


                }
            }


            return QueryContextWhereSQL;
        }

        /// <summary>
        /// Builds, for each filter key, the query that lists the values offered in the filter
        /// panel: the distinct warehouses, inventories or batches in the subsidiary book up to the
        /// report's end date. Each query applies the same search WHERE and data authority as the
        /// report.
        /// </summary>
        protected override Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            string selectFromSql = "";
            // The search WHERE is added after this method's own 'where', so its leading 'where
            // 1=1' and the filter marker are blanked out.
            string whereSQL = sqlResult.WhereSql.Replace("where 1=1", " ").Replace("$_WhereSqlForFilter$", " ");
            string currentWhereSql = " ";
            Dictionary<string, string> resultSqlMap = new Dictionary<string, string>();

            priceMode = this.GetPriceMode();

            GetBeginDate(((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems);
            DateTime endDate = GetEndDate(((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems);
            // Drill mode narrows the list the same way the report does. From the inventory centre
            // it keeps the given inventory up to the end of the login period; from other sources
            // it uses the associate's detail SQL plus its link conditions.
            if ((this.sqlContext.ReportSearchType == ReportSearchType.drill || sqlContext.ReportSearchType == ReportSearchType.DrillDetail))
            {
                if (((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"] == "InventoryCentre")
                {
                    AccountInfo accInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                    UserSession session = SessionManager.getSession();
                    UserInfo userInfo = (UserInfo)session["userInfo"];
                    PeriodDTO firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;
                    if (userInfo != null)
                    {
                        accInfo.GetPeriodInfo(userInfo.LoginDate, ref firstPeriod);
                    }

                    // The inventory centre case ends its range at the end of the period that holds
                    // the login date, replacing the end date from the search plan.
                    currentWhereSql = " where RDDetail.IDInventory ='" + EscapeSql(((ReportSqlContext)this.sqlContext).QueryString["IDInventory"]) + "'";
                    endDate = ((SMPeriodDTO)firstPeriod).EndDate;
                }
                else
                {

                    IReportAssociate _reportAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;


                    this.queryContext.ReportName = ((ReportSqlContext)sqlContext).QueryString["SourceReportName"];

                    currentWhereSql = _reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSql;

                    SerializableDictionary<string, string> sqlDict = _reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSqlOfDict;
                    currentWhereSql = currentWhereSql + sqlDict["linkwheresql"].ToString();
                }


            }
            else
            {
                currentWhereSql = " where 1=1 ";
            }

            // Only an upper date bound is applied, so values used only before the report's start
            // are listed too.
            currentWhereSql += " and RDDetail.VoucherDate<='" + ReportDateHelper.GetEndDate(endDate) + "'";

            currentWhereSql += whereSQL;
            // This join set is fixed here instead of taken from the join map, and it joins receipt
            // lines through voucherDetailIDFlowUnite.
            string selectFromCommon = @" from ST_SubsidiaryBook as RDDetail 
                    INNER JOIN AA_Inventory AS Inventory ON RDDetail.idinventory=Inventory.id 
                    Left  JOIN AA_InventoryClass AS InventoryClass ON Inventory.idInventoryClass=InventoryClass.id 
                    left join dbo.AA_Project as Project on RDDetail.IDProject = Project.id 
                    left join dbo.AA_ProjectClass as Project_ProjectClass on Project.idclass = Project_ProjectClass.id 
                    Left  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id 
                    Left  JOIN AA_Unit AS BaseUnit ON RDDetail.idBaseUnit=BaseUnit.id 
                    Left join (select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37') as Brand ON Brand.ID=Inventory.productInfo 
                    left join ST_RDRecord RDRecord on RDDetail.voucherID=RDRecord.id 
                    left join ST_RDRecord_b RDRecord_b on RDDetail.voucherDetailIDFlowUnite=RDRecord_b.id ";

            // The select list is chosen by key. A key matching none of the three keeps the select
            // chosen for an earlier key.
            foreach (string key in filterContext.FilterInfo.Keys)
            {
                if (string.Compare(key, "warehouse", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectFromSql = @" select distinct RDDetail.Idwarehouse as id ,warehouse.Code,(warehouse.code+' '+warehouse.name) as value  ";
                }
                if (string.Compare(key, "inventory", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectFromSql = @" select distinct RDDetail.idinventory as id ,inventory.Code,(inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) as value ";
                }

                if (string.Compare(key, "Batch", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectFromSql = @" select distinct RDDetail.Batch as id ,RDDetail.Batch as value ";
                }

                // Each key maps to its own statement, and warehouse and inventory lists are sorted
                // by code.
                resultSqlMap[key] = selectFromSql + selectFromCommon + currentWhereSql + sqlResult.DataAuthSql
                    + (key.ToLower().Equals("warehouse") ? "  order by warehouse.Code asc " : "")
                    + (key.ToLower().Equals("inventory") ? "  order by inventory.Code asc " : "");
            }
            return resultSqlMap;
        }


        /// <summary>
        /// Works out the start date of the search. A chosen begin period yields that period's
        /// DBegin; for example, 2023-03 and 2023.03 both give period 3 of 2023. A voucher begin
        /// date is clamped to the system begin date, and otherwise the system begin date is used.
        /// </summary>
        public static DateTime GetBeginDate(SearchPlanItemCollection info)
        {
            AccountInfo accInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO firstPeriod = accInfo.GetFirstPeriodInfo() as PeriodDTO;

            DateTime ret;

            // The Period item takes precedence whenever it is selected, even if a voucher date is
            // also filled in.
            if (info["Period"] != null && info["Period"].Selected)
            {
                if (info["Period"].BeginValue.Length > 0)
                {
                    string period = info["Period"].BeginValue;
                    PeriodDTO beginPeriod = new PeriodDTO();
                    ret = DateTime.Parse(info["Period"].BeginValue);
                    if (period.Contains("-"))
                    {
                        string[] ss = period.Split('-');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref beginPeriod);

                        ret = ((SMPeriodDTO)beginPeriod).DBegin;
                    }
                    else
                    {
                        string[] ss = period.Split('.');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref beginPeriod);

                        ret = ((SMPeriodDTO)beginPeriod).DBegin;
                    }
                }
                else
                {
                    // If the period is selected with no begin value, the date steps forward from
                    // the first period up to two times and takes the DBegin of the furthest period
                    // that exists.
                    ret = ((SMPeriodDTO)firstPeriod).BeginDate;

                    firstPeriod = accInfo.GetNextPeriodInfo(firstPeriod) as PeriodDTO;
                    if (firstPeriod != null)
                    {
                        ret = ((SMPeriodDTO)firstPeriod).DBegin;
                        firstPeriod = accInfo.GetNextPeriodInfo(firstPeriod) as PeriodDTO;

                        if (firstPeriod != null)
                        {
                            ret = ((SMPeriodDTO)firstPeriod).DBegin;
                        }
                    }
                }
            }
            else if (info["VoucherDate"] != null && info["VoucherDate"].BeginValue.Length > 0)
            {
                // A voucher begin date earlier than the system begin date is raised to it.
                if (Convert.ToDateTime(info["VoucherDate"].BeginValue) < DateTime.Parse(ReportDateHelper.GetSysBeginDate()))
                {
                    ret = DateTime.Parse(ReportDateHelper.GetSysBeginDate());
                }
                else
                {
                    ret = Convert.ToDateTime(info["VoucherDate"].BeginValue);
                }
            }
            else
            {
                // With no usable begin in the plan, the result is the system begin date.
                ret = DateTime.Parse(ReportDateHelper.GetSysBeginDate());
            }

            return ret;
        }



        /// <summary>
        /// Counterpart of GetBeginDate for the end of the search. GetFilterSqlDic uses it as the
        /// upper bound of the filter value lists.
        /// </summary>
        private DateTime GetEndDate(SearchPlanItemCollection info)
        {
            AccountInfo accInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO lastPeriod = accInfo.GetLastPeriodInfo() as PeriodDTO;
            DateTime ret;

            // A chosen end period gives its DEnd, with either separator. A selected period with no
            // end value uses the last period's EndDate.
            if (info["Period"] != null && info["Period"].Selected)
            {
                if (info["Period"].EndValue.Length > 0)
                {
                    string period = info["Period"].EndValue;
                    PeriodDTO beginPeriod = new PeriodDTO();
                    if (period.Contains("-"))
                    {
                        string[] ss = period.Split('-');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref beginPeriod);

                        ret = ((SMPeriodDTO)beginPeriod).DEnd;
                    }
                    else
                    {
                        string[] ss = period.Split('.');
                        accInfo.GetPeriodInfo(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), ref beginPeriod);

                        ret = ((SMPeriodDTO)beginPeriod).DEnd;
                    }
                }
                else
                {
                    ret = ((SMPeriodDTO)lastPeriod).EndDate;
                }
            }
            else if (info["VoucherDate"] != null && info["VoucherDate"].EndValue.Length > 0)
            {
                // A voucher end date is used exactly as entered, with no clamping.
                ret = Convert.ToDateTime(info["VoucherDate"].EndValue);
            }
            else
            {
                // With no usable end in the plan, the result is the system end date.
                ret = DateTime.Parse(ReportDateHelper.GetSysEndDate());
            }

            return ret;
        }


        /// <summary>
        /// Builds the alias map stored in sqlContext.FieldsAndLeftTablesMappingInfo. Each entry
        /// gives the table or subquery, the join keyword, the alias it hangs from and the ON
        /// condition. Only RDDetail, the ST_SubsidiaryBook source, has the last argument set to
        /// "true".
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetRDSInventoryDetailLeftJoinDictionary()
        {

            Dictionary<string, Dictionary<string, string>> rdsInventoryDetailLeftJoinDictionary =
                new Dictionary<string, Dictionary<string, string>>();
            // Every other alias joins to RDDetail directly or through Inventory, Partner, Project
            // or RDRecord, so those parents come first in any join chain.
            rdsInventoryDetailLeftJoinDictionary["RDDetail"] = ReportSqlBuilder.GetLeftTableMapping
                ("ST_SubsidiaryBook", " from", "", "", "true");

            rdsInventoryDetailLeftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping
                (" AA_Person ", " Left JOIN ", "RDDetail", "RDDetail.idClerk=Clerk.id", "false");

            rdsInventoryDetailLeftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Inventory ", " INNER JOIN ", "RDDetail", "RDDetail.idinventory=Inventory.id", "false");

            rdsInventoryDetailLeftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_InventoryClass ", " Left  JOIN ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");

            // Warehouse and VoucherType use inner joins here, so rows without them drop out once
            // those aliases are used.
            rdsInventoryDetailLeftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Warehouse ", " inner  JOIN ", "RDDetail", "RDDetail.idwarehouse=Warehouse.id", "false");

            rdsInventoryDetailLeftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Department", " Left  JOIN ", "RDDetail", "RDDetail.iddepartment=Department.id", "false");

            rdsInventoryDetailLeftJoinDictionary["Partner"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Partner ", " Left  JOIN ", "RDDetail", "RDDetail.idpartner=Partner.id", "false");
            rdsInventoryDetailLeftJoinDictionary["PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_PartnerClass ", " LEFT  JOIN ", "Partner", "Partner.idpartnerClass=PartnerClass.id", "false");
            rdsInventoryDetailLeftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Unit ", " Left  JOIN ", "RDDetail", "RDDetail.idBaseUnit=BaseUnit.id", "false");
            rdsInventoryDetailLeftJoinDictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping
                ("SM_VoucherType", " INNER JOIN ", "RDDetail", "RDDetail.idvouchertypeflowunite= VoucherType.id", "false");
            rdsInventoryDetailLeftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_BusiType", " Left  JOIN ", "RDDetail", "RDDetail.idbusitypeflowunite=BusinessType.id", "false");

            rdsInventoryDetailLeftJoinDictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_Project", " Left  JOIN ", "RDDetail", "RDDetail.IDProject = Project.id", "false");
            rdsInventoryDetailLeftJoinDictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");

            rdsInventoryDetailLeftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping
                ("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' ) ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            rdsInventoryDetailLeftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping
                ("ST_RDRecord  ", " left join ", "RDDetail", "RDDetail.voucherID=RDRecord.id", "false");
            rdsInventoryDetailLeftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping
                ("ST_RDRecord_b  ", " left join ", "RDDetail", "RDDetail.voucherDetailID=RDRecord_b.id", "false");
            rdsInventoryDetailLeftJoinDictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping
                ("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            return rdsInventoryDetailLeftJoinDictionary;

        }


        /// <summary>
        /// Builds sqlContext for this report and fills SpecialFields for the summary select, whose
        /// expressions read scratch-table columns under the alias RDDetail. Document-level fields
        /// such as voucher, clerk, partner, department and dates are blank or null because a
        /// balance row has none. Quantities and amount are sums, and Period is the stored label
        /// cast to CHAR(7).
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = new DetailReportSqlContextBuilder(c).GenerateReportSqlContext();

            // The join map and data authority mapping are attached before any SQL is generated
            // from the context.
            sqlContext.FieldsAndLeftTablesMappingInfo = GetRDSInventoryDetailLeftJoinDictionary();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();


            GroupColumnInfo groupByProjectColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.IDProject");
            groupByProjectColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("projectClassID");

            bool groupBybarCode = false;
            // Brand is kept on summary rows only when Brand.id is a group column.
            GroupColumnInfo groupBybarCodeColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("Brand.id");
            if (groupBybarCodeColInfo != null)
            {
                groupBybarCode = true;
            }

            //是否参与分组条码
            bool groupbarCode2 = false;
            GroupColumnInfo groupbar2ColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("InventoryBarCode");
            if (groupbar2ColInfo != null)
            {
                groupbarCode2 = true;
            }

            // Refreshes priceMode here, so GetReportSql sees the current option value.
            priceMode = this.GetPriceMode();
            string voucherType = "";
            voucherType = BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_Common_Report7");


            // Summary rows are not tied to a voucher, so the voucher type shows a fixed resource
            // text and there is no record link.
            sqlContext.SpecialFields.Add("IDRDRecord", "null");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "''");
            sqlContext.SpecialFields.Add("VoucherType", "'" + voucherType + "'");

            sqlContext.SpecialFields.Add("VoucherDate", "null");
            // The scratch Period column already holds the 'yyyy.pp' label, and CHAR(7) keeps it in
            // the same form as the detail rows.
            sqlContext.SpecialFields.Add("Period", "cast(RDDetail.Period as CHAR(7))");
            // Price mode "1" hides all warehouse columns; otherwise they pass through from the
            // scratch table.
            if (priceMode == "1")
            {
                sqlContext.NoShowFields.Add("IDWarehouse");
                sqlContext.NoShowFields.Add("Warehouse");
                sqlContext.NoShowFields.Add("WarehouseCode");
            }
            else
            {
                sqlContext.SpecialFields.Add("IDWarehouse", "IDWarehouse");
                sqlContext.SpecialFields.Add("Warehouse", "Warehouse");
                sqlContext.SpecialFields.Add("WarehouseCode", "WarehouseCode");
            }
            sqlContext.SpecialFields.Add("InventoryCode", "RDDetail.InventoryCode");
            sqlContext.SpecialFields.Add("Inventory", "RDDetail.Inventory");
            sqlContext.SpecialFields.Add("IDInventory", "RDDetail.IDInventory");
            sqlContext.SpecialFields.Add("InventoryShorthand", "RDDetail.InventoryShorthand");
            sqlContext.SpecialFields.Add("Specification", "RDDetail.Specification");
            if (groupBybarCode)
            {
                sqlContext.SpecialFields.Add("Brand", "RDDetail.Brand");
                sqlContext.SpecialFields.Add("IDBrand", "RDDetail.IDBrand");
            }
            else
            {
                sqlContext.SpecialFields.Add("Brand", "''");
                sqlContext.SpecialFields.Add("IDBrand", "null");
            }


            // Units are wrapped in max() because the summary GROUP BY does not include them.
            sqlContext.SpecialFields.Add("BaseUnitCode", "max(BaseUnitCode)");
            sqlContext.SpecialFields.Add("BaseUnit", "Max(BaseUnit)");

            sqlContext.SpecialFields.Add("SubUnit", "Max(SubUnit)");


            sqlContext.SpecialFields.Add("DepartmentCode", "''");
            sqlContext.SpecialFields.Add("Department", "''");
            sqlContext.SpecialFields.Add("IDDepartment", "null");


            sqlContext.SpecialFields.Add("BusiTypeCode", "''");
            sqlContext.SpecialFields.Add("BusinessType", "''");
            sqlContext.SpecialFields.Add("IDBusinessType", "null");

            sqlContext.SpecialFields.Add("ClerkCode", "''");
            sqlContext.SpecialFields.Add("Clerk", "''");
            sqlContext.SpecialFields.Add("IDClerk", "null");

            sqlContext.SpecialFields.Add("IDPartnerClass", "null");
            sqlContext.SpecialFields.Add("PartnerClass", "''");
            sqlContext.SpecialFields.Add("PartnerClassCode", "''");

            sqlContext.SpecialFields.Add("PartnerCode", "''");
            sqlContext.SpecialFields.Add("Partner", "''");
            sqlContext.SpecialFields.Add("IDPartner", "null");
            sqlContext.SpecialFields.Add("backVoucher", "0");
            sqlContext.SpecialFields.Add("ExpiryDate", "null");
            sqlContext.SpecialFields.Add("ProductionDate", "null");
            sqlContext.SpecialFields.Add("ExpiredUnit", "null");
            sqlContext.SpecialFields.Add("Expired", "null");
            sqlContext.SpecialFields.Add("VoucherCode", "''");

            sqlContext.SpecialFields.Add("SaleOrderCode", "null");


            //自由项过滤
            sqlContext.SpecialFields.Add("FreeItem0", "''");
            sqlContext.SpecialFields.Add("FreeItem1", "''");
            sqlContext.SpecialFields.Add("FreeItem2", "''");
            sqlContext.SpecialFields.Add("FreeItem3", "''");
            sqlContext.SpecialFields.Add("FreeItem4", "''");
            sqlContext.SpecialFields.Add("FreeItem5", "''");
            sqlContext.SpecialFields.Add("FreeItem6", "''");
            sqlContext.SpecialFields.Add("FreeItem7", "''");
            sqlContext.SpecialFields.Add("FreeItem8", "''");
            sqlContext.SpecialFields.Add("FreeItem9", "''");

            //自定义项
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc1", "Inventorypriuserdefnvc1");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc2", "Inventorypriuserdefnvc2");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc3", "Inventorypriuserdefnvc3");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc4", "Inventorypriuserdefnvc4");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc5", "Inventorypriuserdefnvc5");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm1", "Inventorypriuserdefdecm1");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm2", "Inventorypriuserdefdecm2");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm3", "Inventorypriuserdefdecm3");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm4", "Inventorypriuserdefdecm4");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm5", "Inventorypriuserdefdecm5");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc6", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm5", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm6", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm4", "null");

            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "null");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "null");
            sqlContext.SpecialFields.Add("ArrivalAmount", "null");
            sqlContext.SpecialFields.Add("ArrivalPrice", "null");
            sqlContext.SpecialFields.Add("ArrivalSubPrice", "null");

            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "null");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "null");
            sqlContext.SpecialFields.Add("DispatchAmount", "null");
            sqlContext.SpecialFields.Add("DispatchPrice", "null");
            sqlContext.SpecialFields.Add("DispatchSubPrice", "null");

            // Balances are summed over all scratch rows of a group: opening or carried rows, zero
            // skeleton rows and adjustment rows. For example, a carried quantity of 10 plus a
            // skeleton row of 0 gives 10.
            sqlContext.SpecialFields.Add("BaseQuantity", "sum(BaseQuantity)");
            sqlContext.SpecialFields.Add("SubQuantity", "sum(SubQuantity)");
            sqlContext.SpecialFields.Add("Amount", "sum(Amount)");
            sqlContext.SpecialFields.Add("Price", "0");
            sqlContext.SpecialFields.Add("SubPrice", "0");

            sqlContext.SpecialFields.Add("SaleOrderID", "null");


            //项目
            sqlContext.SpecialFields.Add("Project", "null");
            sqlContext.SpecialFields.Add("IDProject", "null");

            sqlContext.SpecialFields.Add("Batch", "null");

            //合计 项目大类列
            sqlContext.SpecialFields.Add("projectClassName", "null");
            sqlContext.SpecialFields.Add("projectClassID", "null");

            bool groupByInventoryClass = false;
            GroupColumnInfo groupByInventoryClassColInfo = this.sqlContext.GroupColInfoCollection.GetGroupInfo("IDInventoryClass");
            if (groupByInventoryClassColInfo != null)
            {
                groupByInventoryClass = true;
            }

            // When grouping by inventory class, level mappings are added for i from 1 to 14,
            // stopping at the first level already mapped.
            if (groupByInventoryClass)
            {
                for (int i = 1; i < 15; i++)
                {
                    if (this.sqlContext.SpecialFields.ContainsKey("IDInventoryClass_lev" + i) || this.sqlContext.SpecialFields.ContainsKey("InventoryClassCode_lev" + i) || this.sqlContext.SpecialFields.ContainsKey("InventoryClass_lev" + i))
                    {
                        break;
                    }
                    this.sqlContext.SpecialFields.Add("IDInventoryClass_lev" + i, "InventoryClass.InventoryClassID_lev" + i);
                    this.sqlContext.SpecialFields.Add("InventoryClassCode_lev" + i, "InventoryClass.InventoryClassCode_lev" + i);
                    this.sqlContext.SpecialFields.Add("InventoryClass_lev" + i, "InventoryClass.InventoryClassName_lev" + i);
                }
            }
            else
            {
                // Without class grouping, the class name and id pass through from the scratch
                // table.
                sqlContext.SpecialFields.Add("InventoryClass", "InventoryClass");
                sqlContext.SpecialFields.Add("IDInventoryClass", "IDInventoryClass");
            }


            // The barcode appears on summary rows only when InventoryBarCode is a group column;
            // otherwise it is ''.
            if (groupbarCode2)
            {
                sqlContext.SpecialFields.Add("InventoryBarCode", "isnull(RDDetail.InventoryBarCode,'')");
            }
            else
            {
                sqlContext.SpecialFields.Add("InventoryBarCode", "''");

            }

            sqlContext.SpecialFields.Add("docid", "null");
            sqlContext.SpecialFields.Add("docno", "''");
            sqlContext.NoShowFields.Add("IDInventory");
            return sqlContext;
        }


        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {

            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["WarehouseDTO"] = "RDDetail.idwarehouse";
            dataAuthFieldMapping["InventoryDTO"] = "RDDetail.idinventory";
            return dataAuthFieldMapping;
        }

        /// <summary>
        /// Reads the ST PriceMode account option. The value "1" removes the warehouse dimension
        /// from grouping, ordering, filtering and display throughout this class.
        /// </summary>
        private string GetPriceMode()
        {
            var accOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO curPriceModeDTO = accOptionService.GetAccountInfo("ST", "PriceMode");
            return curPriceModeDTO.Value;
        }

        /// <summary>
        /// When printing with a filter, fills header items from the filtered inventory before the
        /// base model is built.
        /// </summary>
        protected override void CreateReportModel()
        {
            //增加自定义项
            if (queryContext.PrintContext != null && queryContext.PrintContext.IsFilterPrint
                    && queryContext.FilterContext.FilterInfo != null && queryContext.FilterContext.FilterInfo.Count > 0)
            {
                bool IsNotbillCard = false;
                // A filter set with exactly two entries counts without checking the keys;
                // otherwise an "Inventory" key is required.
                if (queryContext.FilterContext.FilterInfo.Count == 2)
                {
                    IsNotbillCard = true;
                }
                else
                {
                    foreach (KeyValuePair<string, DataTable> pair in queryContext.FilterContext.FilterInfo)
                    {
                        if (pair.Key == "Inventory")
                        {
                            IsNotbillCard = true;
                            break;
                        }
                    }
                }
                // The carried items shown for this report and user are filled by
                // HandleTable_UserDef and then copied into the print context by display name.
                if (IsNotbillCard)
                {
                    IReportCarriedItem reportService = ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;

                    carriedItems = reportService.GetShowedDefinedCarriedItems(queryContext.ReportName, ((ReportSqlContext)sqlContext).UserID);
                    carriedItems = this.HandleTable_UserDef(carriedItems, queryContext.FilterContext.FilterInfo);
                    queryContext.PrintContext.CarriedItems_User_Def = Handle_CarriedItems_UserDef(queryContext.PrintContext.CarriedItems_User_Def, carriedItems);
                }
            }
            base.CreateReportModel();
        }
        /// <summary>
        /// Copies values onto print items by matching ShowedName. The first match wins, unmatched
        /// items keep their value, and a null list is returned as null.
        /// </summary>
        private List<ReportDataItem> Handle_CarriedItems_UserDef(List<ReportDataItem> Cud, IList<CarriedItemInfo> userDefs)
        {
            if (Cud != null)
            {
                foreach (ReportDataItem item in Cud)
                {
                    foreach (CarriedItemInfo userDef in userDefs)
                    {
                        if (item.ShowedName == userDef.ShowedName)
                        {
                            item.ShowedValue = userDef.ShowedValue;
                            break;
                        }
                    }
                }
            }
            return Cud;
        }

        /// <summary>
        /// Adds conditions that the search plan does not produce itself, and is skipped when the
        /// WHERE already mentions Inventory.Disabled.
        /// </summary>
        private string AddFilterOpe(string whereSQL)
        {
            //处理过滤方案
            if (this.sqlContext.SearchPlanItems["Inventory.Disabled"] != null && !whereSQL.Contains("Inventory.Disabled"))
            {
                // A begin value of "1" removes the item from the plan, so disabled inventories
                // stay in. Any other value excludes them, and a null Disabled counts as enabled.
                if (this.sqlContext.SearchPlanItems["Inventory.Disabled"].BeginValue == "1")
                {
                    this.sqlContext.SearchPlanItems.Remove(this.sqlContext.SearchPlanItems["Inventory.Disabled"]);
                }
                else
                {
                    whereSQL += " and (Inventory.Disabled = 0 or Inventory.Disabled is null) ";
                }
            }

            //添加 有效期过滤
            var expirySql = SCMHelper.GetExpiryWhereSql(((ReportSqlContext)this.sqlContext));
            // The expiry condition from SCMHelper is always added.
            whereSQL += expirySql;



            return whereSQL;
        }
        /// <summary>
        /// Fills the Specification, InventoryCode and BaseUnit header values from the inventory
        /// whose id is in the "id" column of the first row of the "Inventory" filter table.
        /// </summary>
        private IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs, FilterInfo filterInfo)
        {
            string id = "";
            InventoryDTO inv = new InventoryDTO();

            // Once an id is found it stays set, so later keys look up the same inventory again. If
            // no Inventory entry has rows, inv ends null.
            foreach (KeyValuePair<string, DataTable> pair in filterInfo)
            {
                if (pair.Key == "Inventory" && pair.Value.Rows.Count > 0)
                {
                    id = pair.Value.Rows[0]["id"].ToString();
                }
                if (id != "")
                {
                    inv = GetInventoryDTOByCode(id);
                }
                else
                {
                    inv = null;
                }
            }
            // If there is no inventory, the items are returned unchanged. Otherwise null
            // properties become empty strings, and the base unit shows the unit's Name.
            if (inv != null)
            {
                foreach (CarriedItemInfo userDef in userDefs)
                {
                    if (userDef.ItemKey == "Specification")
                    {
                        if (inv.Specification != null)
                        {
                            userDef.ShowedValue = inv.Specification;
                        }
                        else
                        {
                            userDef.ShowedValue = "";
                        }
                    }
                    if (userDef.ItemKey == "InventoryCode")
                    {
                        if (inv.Code != null)
                        {
                            userDef.ShowedValue = inv.Code;
                        }
                        else
                        {
                            userDef.ShowedValue = "";
                        }
                    }
                    if (userDef.ItemKey == "BaseUnit")
                    {
                        if (inv.Unit != null)
                        {
                            userDef.ShowedValue = inv.Unit.Name;
                        }
                        else
                        {
                            userDef.ShowedValue = "";
                        }
                    }
                }


            }
            return userDefs;
        }

        /// <summary>
        /// Looks up an inventory by id through IInventoryService.FindList. It returns the first
        /// match, or null for an empty id or no match.
        /// </summary>
        private InventoryDTO GetInventoryDTOByCode(string id)
        {
            if (id != "")
            {
                IInventoryService service = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;
                // The id is escaped before it is quoted into the query text.
                IList list = service.FindList("InventoryDTO.id = '" + EscapeSql(id) + "'");
                if (list.Count > 0)
                {
                    return list[0] as InventoryDTO;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
