/*
 * Answers designer questions about a voucher by its name. Each method fetches the VoucherInfo from
 * the platform voucher service and reads tables, a tab ID, label controls or the backing DTO's ID
 * from it. When the voucher or the wanted part is not found, the method returns null. Reference
 * data is the one request passed straight to the entity.
 */
using System.Collections.Generic;
using System.Data;

using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using IVoucherService = Ufida.T.EAP.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the platform one

namespace Ufida.T.IDE.BP
{
	public class VoucherFieldBP : BusinessEntityBpBase<VoucherField, LabelControlInfo>, IVoucherFieldService
	{
        /// <summary>
        /// Resolved once per instance at construction. The as cast leaves the field null if the
        /// factory returns an object of another type.
        /// </summary>
        IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;

        IDTODictService dtoService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;

        IRefListService reflistService = ServiceFactory.getService(typeof(IRefListService)) as IRefListService;

        public IList<TableInfo> GetVoucherTableInfosByVoucherName(string voucherName)
        {
            VoucherInfo voucherInfo = voucherService.getVoucherInfo(voucherName);

            if (voucherInfo != null)
            {
                return voucherInfo.Tables;
            }
            return null;
        }

        public string GetVoucherIdByVoucherName(string voucherName)
        {
            VoucherInfo voucherInfo = voucherService.getVoucherInfo(voucherName);

            if (voucherInfo != null)
            {
                return voucherInfo.ID.ToString();
            }

            return null;
        }

        public string GetTabId(string voucherName, string tabName)
        {
            VoucherInfo voucherInfo = voucherService.getVoucherInfo(voucherName);

            if (voucherInfo != null)
            {
                if (voucherInfo.Tabs != null && voucherInfo.Tabs.Count > 0)
                {
                    // Tab names compare case-insensitively and the first match wins. A voucher
                    // with no tabs, or with no matching tab, yields null.
                    foreach (TabInfo tabInfo in voucherInfo.Tabs)
                    {
                        if (string.Compare(tabInfo.Name, tabName, true) == 0)
                        {
                            return tabInfo.ID.ToString();
                        }
                    }
                }

                return null;
            }

            return null;
        }

        public IList<LabelControlInfo> GetVoucherControls(string voucherName)
        {
            VoucherInfo voucherInfo = voucherService.getVoucherInfo(voucherName);

            if (voucherInfo != null)
            {
                // An empty control list is reported as null, the same as a missing voucher, so
                // callers need only one null check.
                if (voucherInfo.LabelControls != null && voucherInfo.LabelControls.Count > 0)
                {
                    return voucherInfo.LabelControls;
                }
                else
                    return null;
            }

            return null;
        }

        public DataRow GetRefData(string refobject,string codeName)
        {
            return Be.GetRefDataRow(refobject, codeName);
        }

        public string GetVoucherDtoIdByVoucherName(string voucherName)
        {
            VoucherInfo cinfo = voucherService.getVoucherInfo(voucherName);
            if (cinfo != null)
            {
                // Takes two lookups: the voucher's DtoName is resolved through the DTO dictionary
                // service, and only that DTO's Id is returned.
                DTOInfo dinfo = dtoService.getDtoByName(cinfo.DtoName);
                if (dinfo != null)
                    return dinfo.Id.ToString();
                else return null;
            }
            else return null;  

        }
	}
}
