/*
 * Customizes how store records are imported and exported. AlterTemplate reshapes the store voucher
 * template before it is used. It removes the StoreType.Shop entry from the StoreType drop-down,
 * hides read-only settle-style columns and the IsUsedText POS column, and hides the
 * RoundStoreDetails table. ImportData only forwards to the base import and returns its log.
 * ConcreteImportData rejects each store unless CashierCheckAccountWay returns true, then passes it
 * to DoMarketingOrgans, ValidateImportStore and Create, in that order. Export returns the store
 * service's list for the given condition.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.DTS.DTO;
using Ufida.T.BAP.Web.ImportExport;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.AA.DR;

namespace Ufida.T.AA.DR.LANVAVIA.ImportExport
{
    /// <summary>
    /// 门店导入
    /// </summary>
    public class StoreImportCustomize : BaseIOData, IAlterTemplateInRunTime
    {
        /// <summary>
        /// Both services are resolved once per instance and shared by the template and
        /// import/export methods below; the as-cast yields null instead of throwing if the returned
        /// object is not of the expected interface.
        /// </summary>
        IEnumService iEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        IStore iStoreService = ServiceFactory.getService(typeof(IStore)) as IStore;

        #region IAlterTemplateInRunTime接口实现

        /// <summary>
        /// 动态改变模板
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public VoucherInfo AlterTemplate(string voucherName)
        {
            IVoucherService vService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo voucherInfo = vService.getVoucherInfo(voucherName);
            LabelControlInfo labelControlInfoTemp = new LabelControlInfo();

            // Stops at the first control whose ControlID is StoreType; if none matches,
            // labelControlInfoTemp stays the fresh LabelControlInfo created above.
            foreach (LabelControlInfo lc in voucherInfo.LabelControls)
            {
                if (lc.ControlID == "StoreType")
                {
                    labelControlInfoTemp = lc;
                    break;
                }
            }

            //请不要连续改变某一个模板对象的同一个对象属性，这种修改方式可能无效
            //删除门店类型为大本营
            if (labelControlInfoTemp != null)
            {
                // Copies every enum item except the one whose Id equals StoreType.Shop, compared
                // ignoring case under the current culture; e.g. items A, Shop, B leave A, B.
                List<EnumItem> enumItemList = new List<EnumItem>();
                EnumObj enumTemp = iEnumService.getEnumByName(labelControlInfoTemp.EnumName);
                foreach (EnumItem eItem in enumTemp.Items)
                {
                    if (!eItem.Id.Equals(StoreType.Shop, StringComparison.CurrentCultureIgnoreCase))
                    {
                        enumItemList.Add(eItem);
                    }
                }

                // Stores the filtered list as the dynamic field named Dynamic_ plus the enum name,
                // so the template offers the reduced list instead of the full enum.
                labelControlInfoTemp.SetDynamicFieldValue(@"Dynamic_" + labelControlInfoTemp.EnumName, enumItemList);
            }
            foreach (EAP.SystemObject.TableInfo tableInfo in voucherInfo.Tables)
            {
                if (tableInfo.Name == "SettleStyleDetails")
                {
                    //不接受导入业务控制
                    foreach (EAP.SystemObject.TableColumnInfo col in tableInfo.Columns)
                    {
                        // In SettleStyleDetails every read-only column is hidden, so only editable
                        // columns appear in the import template.
                        if (col.ReadOnly)
                        {
                            col.Visible = false;
                        }
                    }
                }
                else if (tableInfo.Name == "POSDetails")
                {
                    foreach (EAP.SystemObject.TableColumnInfo col in tableInfo.Columns)
                    {
                        // Only the first IsUsedText column is hidden; the loop stops after it.
                        if (col.FieldName == "IsUsedText")
                        {
                            col.Visible = false;
                            break;
                        }
                    }
                }
                else if (tableInfo.Name == "RoundStoreDetails")
                {
                    // RoundStoreDetails is hidden as a whole table rather than column by column.
                    tableInfo.Visible = false;
                }
            }
            // Returns the same VoucherInfo instance the service gave, modified in place.
            return voucherInfo;
        }

        /// <summary>
        /// 动态改变表体模板
        /// </summary>
        /// <param name="name">表编码</param>
        /// <returns></returns>
        public EAP.SystemObject.TongGrid.TableInfo AlterTemplateMetaData(string name)
        {
            // Always returns null; no body grid metadata is altered here.
            return null;
        }

        #endregion

        #region IBaseIOData接口实现

        //接受导入之后操作
        public override OperateLogs ImportData(string voucherName, System.Collections.IList dtos)
        {
            OperateLogs log = base.ImportData(voucherName, dtos);

            return log;
        }

        // 重写导入具体做法
        public override void ConcreteImportData(string voucherName, EAP.Domains.DTO dto)
        {
            // The account-option check runs before any per-row work, so when it fails every row is
            // rejected with the same business error and nothing is created.
            if (!CashierCheckAccountWay())
            {
                throw new BusinessException("AADR_Store_Error_00031");
            }
            StoreDTO store = dto as StoreDTO;
            // The marketing-organ step takes store by ref and may replace the instance, so
            // validation and creation must run after it on whatever it leaves.
            iStoreService.DoMarketingOrgans(ref store);//专卖关系处理
            iStoreService.ValidateImportStore(store);//验证
            iStoreService.Create(store);
        }


        #region 方法CashierCheckAccountWay
        #region 柜组门店日结设置
        /// <summary>
        /// 柜组门店日结设置操作方式
        /// </summary>
        /// <returns>是否按月统一结账bool</returns>
        public bool CashierCheckAccountWay()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO dtoWay = service.GetAccountInfo("RE", "CashierCheckAccount");
            // Returns true whenever the RE/CashierCheckAccount option value differs from this
            // fixed GUID, compared ignoring case; only an exact match returns false and blocks
            // import.
            if (string.Compare(dtoWay.Value, "940C7764-5762-45D1-9751-54F08EC463DB", true) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #endregion

        // 重写导出具体做法
        public override System.Collections.IList ConcreteExportData(string voucherName, string condition)
        {
            // Passes an empty field list and the caller's condition straight to FindList; the list
            // it returns is what gets exported.
            return iStoreService.FindList("", condition);
        }

        #endregion

    }
}
