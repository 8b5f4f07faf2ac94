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
    }
}
