// Stand-in implementation of the user-enumeration service (IEnumService): the items are rows of eap_enumitem. The import/export
// of enumerations is not stood in. Each enumeration read is kept in the platform's enumeration cache (DataCache.EnumCache).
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
        public EnumItem[] getEnumValues(string enumId, string where)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("idenum", enumId);
            var items = new System.Collections.Generic.List<EnumItem>();
            foreach (DataRow row in session.findDataTable("select id, code, name from eap_enumitem where idenum=@idenum"
                + (string.IsNullOrEmpty(where) ? "" : " and (" + where + ")") + " order by code").Rows)
                items.Add(new EnumItem { Id = row["id"] as string, EnumId = enumId, Code = row["code"] as string, Name = row["name"] as string });
            return items.ToArray();
        }

        /// <summary>The items of the enumeration by name (eap_enum.name) that meet the condition on eap_enumitem, at most count.</summary>
        public System.Collections.Generic.IList<EnumItem> getEnumValuesByName(string enumName, string where, int count)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", enumName);
            System.Data.DataTable table = session.findDataTable("select id, code, name from eap_enumitem where idenum in (select id from eap_enum where name=@name)"
                + (string.IsNullOrEmpty(where) ? "" : " and (" + where + ")") + " order by code limit " + count);
            var items = new System.Collections.Generic.List<EnumItem>();
            foreach (System.Data.DataRow row in table.Rows)
                items.Add(new EnumItem { Id = row["id"].ToString(), Code = row["code"] as string, Name = row["name"] as string });
            return items;
        }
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

        /// <summary>The item of that id, null if none.</summary>
        public EnumItem getEnumItem(string id)
        {
            return Items("upper(i.id) = upper(@v1)", id, null).FirstOrDefault();
        }

        /// <summary>The item of that code in the enumeration of that name (eap_enum.name), null if none.</summary>
        public EnumItem GetEnumItembyCode(string enumName, string code)
        {
            return Items("upper(e.name) = upper(@v1) and i.code = @v2", enumName, code).FirstOrDefault();
        }

        public EnumItem getEnumValue(string enumName, string code)
        {
            return GetEnumItembyCode(enumName, code);
        }

        public EnumItem getEnumItembyEnumNameItemName(string enumName, string itemName)
        {
            return Items("upper(e.name) = upper(@v1) and i.name = @v2", enumName, itemName).FirstOrDefault();
        }

        /// <summary>The enumeration of that name with its items, null if there is none.</summary>
        public EnumObj getEnumByName(string enumName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", enumName);
            DataTable table = session.findDataTable("select id, name, title from eap_enum where upper(name) = upper(@name)");
            if (table.Rows.Count == 0)
                return null;
            var result = new EnumObj { ID = table.Rows[0]["id"], Name = table.Rows[0]["name"] as string, Title = table.Rows[0]["title"] as string };
            result.Items.AddRange(Items("upper(e.name) = upper(@v1)", enumName, null));
            // what is read is kept in the enumeration cache, in place of an older copy
            lock (Ufida.UESP.Platform.Core.Pub.DataCache.EnumCache.EnumList)
            {
                Ufida.UESP.Platform.Core.Pub.DataCache.EnumCache.EnumList.RemoveAll(e => string.Equals(Convert.ToString(e.ID), Convert.ToString(result.ID), StringComparison.OrdinalIgnoreCase));
                Ufida.UESP.Platform.Core.Pub.DataCache.EnumCache.EnumList.Add(result);
            }
            return result;
        }

        public EnumObj getEnumByEnumName(string enumName)
        {
            return getEnumByName(enumName);
        }

        public EnumObj getEnum(string enumId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", enumId);
            return getEnumByName(session.findValue("select name from eap_enum where upper(id) = upper(@id)") as string);
        }

        public EnumObj getEnum(string enumId, bool fromCache)
        {
            return getEnum(enumId);
        }

        /// <summary>The enumeration holds the values of a free item (eap_enum.isfreevalue = 1).</summary>
        public bool IsFreeValuebyEnumId(string enumId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", enumId);
            return Convert.ToInt32(session.findValue("select coalesce(max(isfreevalue), 0) from eap_enum where upper(id) = upper(@id)")) == 1;
        }

        public int GetMaxPosition(string enumId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@idenum", enumId);
            return Convert.ToInt32(session.findValue("select coalesce(max(position), 0) from eap_enumitem where upper(idenum) = upper(@idenum)"));
        }

        /// <summary>The next code: one more than the greatest numeric code of the enumeration, as wide as it (at least 2 digits).</summary>
        public string GetNewEnumCode(string enumId)
        {
            int max = 0, width = 2;
            foreach (EnumItem item in GetEnumItems(enumId, 0))
            {
                int code;
                if (int.TryParse(item.Code, out code) && code >= max)
                {
                    max = code;
                    width = Math.Max(width, item.Code.Length);
                }
            }
            return (max + 1).ToString().PadLeft(width, '0');
        }

        public void addEnumValue(string enumId, EnumItem item)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", item.Id);
            session.addParamenter("@idenum", enumId);
            session.addParamenter("@code", item.Code);
            session.addParamenter("@name", item.Name);
            session.addParamenter("@position", item.Position);
            session.addParamenter("@isextend", item.IsExtend);
            session.executeNonQuery("insert into eap_enumitem (id, idenum, code, name, position, isextend) values (@id, @idenum, @code, @name, @position, @isextend)");
        }

        private static EnumItem[] Items(string where, string v1, string v2)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@v1", v1);
            session.addParamenter("@v2", v2);
            return session.findDataTable("select i.id, i.idenum, i.code, i.name from eap_enumitem i left join eap_enum e on upper(e.id) = upper(i.idenum) where " + where + " order by i.code").Rows.Cast<DataRow>()
                .Select(r => new EnumItem { Id = (string)r["id"], EnumId = r["idenum"] as string, Code = r["code"] as string, Name = r["name"] as string }).ToArray();
        }

        private static NotSupportedException NotStoodIn()
        {
            return new NotSupportedException("The import and export of enumerations is not stood in here.");
        }
    }
}
