/*
 * Drives a stock summary report whose measure columns are chosen from search-plan flags.
 * InitColumn builds a four-by-four grid of business kind (opening, inbound, outbound, balance) by
 * measure (base quantity, sub quantity, price, amount). It combines row and measure flags and
 * saves the result as per-user column visibility through the report service. That work is skipped
 * when the solution's Userdefined text starts with the column-click marker, which
 * SetSpecialReportColumn writes and saves. A hook registered before condition expressions hides
 * group and table columns for each dimension flagged true in the query result. Drill-down passes
 * AA6050 links through unchanged and turns the rest into voucher URLs.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.WCFServiceTest.ContractReportService;
using Ufida.T.EAP.Report.Model;
using Ufida.T.BAP.WCFServiceTest.CommonService;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Report.DTO;
using ReportSolution = Ufida.T.EAP.ReportModel.ReportSolution;
using System.Collections;
using Ufida.T.ST.Report.LANVAVIA.Util;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class RDSSummaryRpt : ReportWithSimpleSearch, IBeforeAssociate
    {
        protected override bool ReportSolutionChange
        {
            get
            {
                return true;
            }
        }

        public override void InitColumn()
        {
            // The ordinal prefix test looks for the exact marker SetSpecialReportColumn writes.
            // When it matches, the visibility stored earlier is kept and none of the service calls
            // below run; a null Userdefined never matches.
            if (Context.ReportSolution.Userdefined != null && Context.ReportSolution.Userdefined.StartsWith("EapReport_Userdefined:NoClear;ReportColumnClick", StringComparison.Ordinal))
            {
                return;
            }

            IList<string> ShowColumns = new List<string>();
            IList<string> HideColumns = new List<string>();
            // Rows are business kinds and columns are measures. IsSelected uses the same [row,
            // measure] indices, so both arrays must keep the same four-by-four shape.
            string[,] strMeasure = {
                {"BeginBaseQuantity","BeginSubQuantity","BeginPrice","BeginAmount"},//期初数量、期初辅数量、期初单价、期初金额
                {"ArrivalBaseQuantity","ArrivalSubQuantity","ArrivalPrice","ArrivalAmount"},//入库数量、入库辅数量、入库单价、入库金额
                {"DispatchBaseQuantity","DispatchSubQuantity","DispatchPrice","DispatchAmount"},//出库数量、出库辅数量、出库单价、出库金额
                {"BaseQuantity","SubQuantity","Price","Amount"},//结存数量、结存辅数量、结存单价、结存金额
            };

            // All cells start false; the four row passes below assign every cell, and the four
            // measure passes then narrow or reset whole columns.
            bool[,] IsSelected = new bool[4, 4];

            //判断是否设置期初数据
            if (this.Context.SearchPlanInfo.SearchPlanItems["IsPeriodStart"] != null)
            {
                // A present IsPeriodStart item selects the opening row only when its BeginValue is
                // exactly the string 1; an absent item selects the row. The IsReceive, IsDispatch
                // and IsStock blocks follow the same rule for their rows.
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[0, i] = (this.Context.SearchPlanInfo.SearchPlanItems["IsPeriodStart"].BeginValue == "1") ? true : false;
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[0, i] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsReceive"] != null)
            {

                for (int i = 0; i < 4; i++)
                {
                    IsSelected[1, i] = (this.Context.SearchPlanInfo.SearchPlanItems["IsReceive"].BeginValue == "1") ? true : false;
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[1, i] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsDispatch"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[2, i] = (this.Context.SearchPlanInfo.SearchPlanItems["IsDispatch"].BeginValue == "1") ? true : false;
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[2, i] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsStock"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[3, i] = (this.Context.SearchPlanInfo.SearchPlanItems["IsStock"].BeginValue == "1") ? true : false;
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[3, i] = true;
                }
            }
            #region 按指标和业务种类设置列的显示
            // A present measure item is ANDed into each row's result. An absent one sets the whole
            // column to true, even in a row switched off above; for example, IsReceive 0 with no
            // IsPrice item still shows ArrivalPrice.
            if (this.Context.SearchPlanInfo.SearchPlanItems["IsBaseQuantity"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Example: with IsReceive 1 and IsBaseQuantity 0, cell [1,0] becomes true &
                    // false, which is false, so ArrivalBaseQuantity goes to HideColumns.
                    IsSelected[i, 0] = IsSelected[i, 0] & ((this.Context.SearchPlanInfo.SearchPlanItems["IsBaseQuantity"].BeginValue == "1") ? true : false);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 0] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsSubQuantity"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 1] = IsSelected[i, 1] & ((this.Context.SearchPlanInfo.SearchPlanItems["IsSubQuantity"].BeginValue == "1") ? true : false);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 1] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsPrice"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 2] = IsSelected[i, 2] & ((this.Context.SearchPlanInfo.SearchPlanItems["IsPrice"].BeginValue == "1") ? true : false);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 2] = true;
                }
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsAmount"] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 3] = IsSelected[i, 3] & ((this.Context.SearchPlanInfo.SearchPlanItems["IsAmount"].BeginValue == "1") ? true : false);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    IsSelected[i, 3] = true;
                }
            }
            #endregion

            // Each of the 16 cells lands in exactly one of the two lists, so together they cover
            // every measure column once.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (IsSelected[i, j])
                    {
                        ShowColumns.Add(strMeasure[i, j]);
                    }
                    if (!IsSelected[i, j])
                    {
                        HideColumns.Add(strMeasure[i, j]);
                    }
                }
            }

            // Each list is sent only when non-empty, so the service is called at most twice: once
            // to show and once to hide.
            if (ShowColumns.Count != 0)
            {
                // Visibility is stored per user under the trimmed ReportName query-string value,
                // so that value must be present in the query string.
                this.Context.ReportService.SetTableColsVisibleToUser(this.Context.QueryString["ReportName"].Trim(), this.Context.UserID, ShowColumns, true);
            }

            if (HideColumns.Count != 0)
            {
                this.Context.ReportService.SetTableColsVisibleToUser(this.Context.QueryString["ReportName"].Trim(), this.Context.UserID, HideColumns, false);
            }

            ReportSolutionChange = true;
        }

        public override void InitReportControl()
        {
            // Set after the base initialization, so the base cannot switch it back on during this
            // call.
            base.InitReportControl();
            this.Context.ReportHelper.AutoMatrix = false;

        }

        void RDSSummaryRpt_Pre_SearchBtnClick(object sender, EventArgs e)
        {
            string repName = "ST_RDSSummaryRpt";
            object userid = Ufida.T.BAP.Util.LoginInfoHelper.GetUserID();
            Ufida.T.EAP.Report.Interface.IReportService rs = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Report.Interface.IReportService)) as Ufida.T.EAP.Report.Interface.IReportService;
            ReportSolution rsol = TReportControler.GetReportSolutionFromName(repName, userid);
            rsol.Userdefined = "";
            rs.EditReportSolution(rsol);
        }

        protected override void AddDelegateMethodToReportHelper()
        {
            // Each += adds one more subscription, so registering twice would run the hiding pass
            // twice.
            this.Context.ReportHelper.Instance.onChangeColumnInfoOrGroupInfoBeforeConExp += new ChangeColumnInfoOrGroupInfoBeforeConExp(my_ChangeColumnInfoOrGroupInfoBeforeConExp);
        }

        /// <summary>
        /// Every dimension follows one pattern. A flag from QueryResult.UserDefinedInfo counts only
        /// when it is exactly the lowercase string true. Matching group columns then get Gather
        /// false and matching table columns get Display false. With a null QueryResult, nothing is
        /// changed.
        /// </summary>
        private void my_ChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> listGCI, IList<ReportTableColumnInfo> listRTC)
        {
            bool HideInventory = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHWareHouse"] != null)
            {
                HideInventory = this.QueryResult.UserDefinedInfo["isHWareHouse"] == "true" ? true : false;

            }
            if (HideInventory)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    // Warehouse fields match by exact name, while the leveled dimensions below
                    // match with Contains, so every _lev field of a dimension is hidden together.
                    if (gc.FieldName == "IDWarehouse")
                    {
                        gc.Gather = false;
                    }
                }

                // Only the top-level table columns in listRTC are examined; child columns are not
                // visited.
                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName == "WarehouseInfo" 
                        || reporTableCol.FieldName == "Warehouse"
                        || reporTableCol.FieldName == "WarehouseCode"
                        || reporTableCol.FieldName == "IDWarehouse")
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideVoucherType = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHVoucherType"] != null)
            {
                HideVoucherType = this.QueryResult.UserDefinedInfo["isHVoucherType"] == "true" ? true : false;

            }
            if (HideVoucherType)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    if (gc.FieldName == "VoucherType")
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName == "VoucherType")
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideBusinessType = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHBusinessType"] != null)
            {
                HideBusinessType = this.QueryResult.UserDefinedInfo["isHBusinessType"] == "true" ? true : false;

            }
            if (HideBusinessType)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    if (gc.FieldName == "BusinessType")
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName == "BusinessType")
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideRDStyle = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHRDStyle"] != null)
            {
                HideRDStyle = this.QueryResult.UserDefinedInfo["isHRDStyle"] == "true" ? true : false;

            }
            if (HideRDStyle)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    // The group test and the table test use different fragments (IDRDStyle_lev and
                    // RDStyleInfo_lev), so each must track the report's actual field names
                    // separately.
                    if (gc.FieldName.Contains("IDRDStyle_lev"))
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName.Contains("RDStyleInfo_lev"))
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideDepartment = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHDepartment"] != null)
            {
                HideDepartment = this.QueryResult.UserDefinedInfo["isHDepartment"] == "true" ? true : false;

            }
            if (HideDepartment)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    if (gc.FieldName.Contains("IDDepartment_lev"))
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    // Because Contains is used, Department_lev also matches IDDepartment_lev, so a
                    // table column carrying the group field name is hidden too; the partner and
                    // inventory class blocks behave the same way.
                    if (reporTableCol.FieldName.Contains("Department_lev"))
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HidePartnerClass = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHPartnerClass"] != null)
            {
                HidePartnerClass = this.QueryResult.UserDefinedInfo["isHPartnerClass"] == "true" ? true : false;

            }
            if (HidePartnerClass)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    if (gc.FieldName.Contains("IDPartnerClass_lev"))
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName.Contains("PartnerClass_lev"))
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideInventoryClass = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHInventoryClass"] != null)
            {
                HideInventoryClass = this.QueryResult.UserDefinedInfo["isHInventoryClass"] == "true" ? true : false;

            }
            if (HideInventoryClass)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    if (gc.FieldName.Contains("IDInventoryClass_lev"))
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    if (reporTableCol.FieldName.Contains("InventoryClass_lev"))
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
            bool HideMarketingOrgan = false;
            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo["isHMarketingOrgan"] != null)
            {
                HideMarketingOrgan = this.QueryResult.UserDefinedInfo["isHMarketingOrgan"] == "true" ? true : false;

            }
            if (HideMarketingOrgan)
            {
                foreach (GroupColumnInfo gc in listGCI)
                {
                    // Contains is case-sensitive, so the lowercase marketingOrgan prefix must
                    // match the field names exactly.
                    if (gc.FieldName.Contains("marketingOrganID_lev"))
                    {
                        gc.Gather = false;
                    }
                }

                foreach (ReportTableColumnInfo reporTableCol in listRTC)
                {
                    // Both the code and the name columns of the marketing organ levels are hidden,
                    // while the group side matches on the ID field.
                    if (reporTableCol.FieldName.Contains("marketingOrganCode_lev"))
                    {
                        reporTableCol.Display = false;
                    }
                    if (reporTableCol.FieldName.Contains("marketingOrganName_lev"))
                    {
                        reporTableCol.Display = false;
                    }

                }
            }
        }
        /// <summary>
        /// Callable from client script through the AjaxPro attribute. It keeps any text from the
        /// first UserDefined onward, puts the column-click marker in front of it and saves the
        /// solution, so the next InitColumn returns early. Example: abc;UserDefined=x becomes
        /// EapReport_Userdefined:NoClear;ReportColumnClickUserDefined=x. A second call gives the
        /// same text, since the marker's Userdefined differs in case from UserDefined. The urlInfo
        /// argument is not read.
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public void SetSpecialReportColumn(Ufida.T.BAP.Web.Util.UrlInfo urlInfo)
        {
            string str = "";
            if (this.Context.ReportSolution.Userdefined.Contains("UserDefined"))
            {
                str = this.Context.ReportSolution.Userdefined.Substring(this.Context.ReportSolution.Userdefined.IndexOf("UserDefined"));
            }
            this.Context.ReportSolution.Userdefined = "EapReport_Userdefined:NoClear;ReportColumnClick" + str;
            this.Context.ReportService.EditReportSolution(this.Context.ReportSolution);
        }
        #region "下联"
        /// <summary>
        /// AA6050 links come back unchanged as URL text, code and title; every other code is
        /// converted to a voucher URL by ST_ReportUrlHelper.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title) 
        { 
            if (code == "AA6050")
            { 
                return new String[3] { url.ToString(), code, title };
            } 
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }

        /// <summary>
        /// Explicit interface implementation, reached when the report is called through
        /// IBeforeAssociate. Its body matches the public method above, so a change to one needs the
        /// same change in the other.
        /// </summary>
        string[] IBeforeAssociate.BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            if (code == "AA6050")
            {
                return new String[3] { url.ToString(), code, title };
            }
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
        #endregion
    
    }
}
