// Stand-in implementation of the user-enumeration service (IEnumService): the items are rows of eap_enumitem. The import/export
// of enumerations is not stood in.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public class EnumService : IEnumService
    {
        /// <summary>The items of the enumeration, by code.</summary>
        public EnumItem[] GetEnumItems(string enumId, int kind)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@idenum", enumId);
            return session.findDataTable("select id, idenum, code, name from eap_enumitem where upper(idenum) = upper(@idenum) order by code").Rows.Cast<DataRow>()
                .Select(r => new EnumItem { Id = (string)r["id"], EnumId = (string)r["idenum"], Code = r["code"] as string, Name = r["name"] as string }).ToArray();
        }

        public IList ConcreteExportData(string voucherName, string condition) { throw NotStoodIn(); }
        public void ConcreteImportData(string voucherName, Domains.DTO dto) { throw NotStoodIn(); }
        public SystemObject.TongGrid.TableInfo GetEnumMetaData(string name) { throw NotStoodIn(); }

        private static NotSupportedException NotStoodIn()
        {
            return new NotSupportedException("The import and export of enumerations is not stood in here.");
        }
    }
}
