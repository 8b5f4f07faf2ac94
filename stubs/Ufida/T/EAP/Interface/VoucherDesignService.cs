// Stand-in for the platform's voucher design service: the free items are the rows of eap_freeitem.
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public class VoucherDesignService : IVoucherDesignService
    {
        /// <summary>The free item of that name, null if there is none.</summary>
        public FreeItemInfo GetFreeItemInfoByName(string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", name);
            object length = session.findValue("select maxlength from eap_freeitem where name = @name");
            return length == null ? null : new FreeItemInfo { Name = name, MaxLength = Convert.ToInt32(length) };
        }

        // The card designer's saves (010): the stand-in keeps no voucher templates, so they are refused.
        public void UpdateVoucherInfo(TabInfo tabInfo, System.Collections.Generic.List<LabelControlInfo> labelControls)
        {
            throw new NotSupportedException("IVoucherDesignService.UpdateVoucherInfo is not in the stand-in");
        }

        public void UpdateVoucherInfo(TableInfo tableInfo, System.Collections.Generic.List<TableColumnInfo> columns)
        {
            throw new NotSupportedException("IVoucherDesignService.UpdateVoucherInfo is not in the stand-in");
        }

        public void AllUpdateTitleAndVisable(string dtoProp, string dtoName, string voucherName, string title)
        {
            throw new NotSupportedException("IVoucherDesignService.AllUpdateTitleAndVisable is not in the stand-in");
        }
    }
}
