// Stand-in for the platform's user-defined field service (Ufida.T.EAP.VoucherDesign.Interface.IUserDefineService). The user-defined
// fields of a DTO are its properties named priuserdef... (its own) and pubuserdef... (public: one definition for all DTOs, by head
// (1) or body (2)) in the DTO dictionary (eap_dto, eap_dtoproperty); their definitions are kept in eap_userdefineitem. A field is
// used on a voucher when the voucher template has a head field (type 1) or a column of a grid of the DTO (type 2) of that name;
// saving puts the used fields on the template, with the definition's settings, and takes the others off.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.VoucherDesign.Interface
{
    public class UserDefineService : IUserDefineService
    {
        /// <summary>The public fields used on any of the vouchers (names comma-separated), each once.</summary>
        public IList<UserDefineItemInfo> GetUsedPubUserDefineItems(string voucherNames)
        {
            var used = new List<UserDefineItemInfo>();
            foreach (VoucherInfo voucher in Vouchers(voucherNames))
                foreach (UserDefineItemInfo item in Definitions("ispublic = 1"))
                    if (UsedOn(voucher, item, null) && !used.Any(u => u.Type == item.Type && Same(u.FieldName, item.FieldName)))
                        used.Add(item);
            return used;
        }

        /// <summary>The voucher's own head fields that it uses.</summary>
        public IList<UserDefineItemInfo> GetUsedPriUserDefineItems(string voucherName)
        {
            VoucherInfo voucher = Vouchers(voucherName).FirstOrDefault();
            return voucher == null ? new List<UserDefineItemInfo>() : GetUserDefineItems(voucher, voucher.DtoName).Where(i => !i.IsPublic && i.beUsed).ToList();
        }

        /// <summary>The voucher's own body fields that it uses, on the grid of that name (any grid when none is named).</summary>
        public IList<UserDefineItemInfo> GetUsedPriUserDefineItems_VoucherDetail(string voucherName, string detailName)
        {
            VoucherInfo voucher = Vouchers(voucherName).FirstOrDefault();
            if (voucher == null)
                return new List<UserDefineItemInfo>();
            return voucher.Tables.Where(t => string.IsNullOrEmpty(detailName) || Same(t.Name, detailName)).Select(t => t.DtoName).Distinct()
                .SelectMany(dto => GetUserDefineItems(voucher, dto)).Where(i => !i.IsPublic && i.beUsed && i.Type == 2).ToList();
        }

        /// <summary>The public field definitions of the kind (1 head, 2 body; -1 both).</summary>
        public IList<UserDefineItemInfo> GetPubUserDefineItems(int type)
        {
            return Definitions("ispublic = 1" + (type == -1 ? "" : " and type = @p0"), type).ToList();
        }

        /// <summary>The user-defined fields of the DTO on the voucher (head when it is the voucher's DTO, else body): the definition kept,
        /// else one made from the DTO's property; used or not on the voucher, with its field id and tab there.</summary>
        public IList<UserDefineItemInfo> GetUserDefineItems(VoucherInfo voucher, string dtoName)
        {
            int type = Same(dtoName, voucher.DtoName) ? 1 : 2;
            var items = new List<UserDefineItemInfo>();
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("dto", dtoName);
            foreach (DataRow property in session.findDataTable("select p.name, p.title, p.type, p.fieldlength from eap_dtoproperty p join eap_dto d on d.id = p.iddto"
                + " where d.name = @dto and (lower(p.name) like 'priuserdef%' or lower(p.name) like 'pubuserdef%') order by p.sortno, p.name").Rows)
            {
                string name = property["name"].ToString();
                bool isPublic = name.StartsWith("pub", StringComparison.OrdinalIgnoreCase);
                UserDefineItemInfo item = (isPublic ? Definitions("ispublic = 1 and type = @p0 and lower(fieldname) = lower(@p1)", type, name)
                    : Definitions("ispublic = 0 and dtoname = @p0 and lower(fieldname) = lower(@p1)", dtoName, name)).FirstOrDefault();
                if (item == null)
                {
                    bool isDecimal = name.IndexOf("decm", StringComparison.OrdinalIgnoreCase) >= 0;
                    item = new UserDefineItemInfo
                    {
                        ID = Guid.NewGuid(), FieldName = name, Type = type, IsPublic = isPublic, IsDecimal = isDecimal,
                        Title = property["title"] as string ?? name, OriginalTitle = property["title"] as string ?? name,
                        FieldType = isDecimal ? "Decimal" : "String", ValueFrom = "UserInput", Visible = true, AllowNone = true,
                        MaxLength = property["fieldlength"] == DBNull.Value ? 0 : Convert.ToInt32(property["fieldlength"])
                    };
                }
                item.beUsed = UsedOn(voucher, item, dtoName);
                LabelControlInfo label = type == 1 ? voucher.LabelControls.Find(l => Same(l.FieldName, item.FieldName)) : null;
                if (label != null)
                {
                    item.CtlID = label.ID == null ? null : label.ID.ToString();
                    item.TabPageName = label.TabPageName;
                }
                items.Add(item);
            }
            return items;
        }

        public void SaveUserDefineItems(VoucherInfo voucher, string dtoName, IList<UserDefineItemInfo> items)
        {
            SaveUserDefineItems(voucher, dtoName, items, false);
        }

        /// <summary>Keeps the definitions and puts the fields on the voucher's template (head, or the grids of the DTO) or takes them off;
        /// the paired voucher (the same items saved for a voucher of the same kind) keeps the definitions as they are.</summary>
        public void SaveUserDefineItems(VoucherInfo voucher, string dtoName, IList<UserDefineItemInfo> items, bool paired)
        {
            foreach (UserDefineItemInfo item in items)
            {
                // the page sends the field by its name alone: the name tells public from own and number from text
                item.IsPublic = item.FieldName.StartsWith("pub", StringComparison.OrdinalIgnoreCase);
                item.IsDecimal = item.FieldName.IndexOf("decm", StringComparison.OrdinalIgnoreCase) >= 0;
                if (!paired)
                    Keep(item, dtoName);
                if (item.Type == 1)
                    PlaceOnHead(voucher, item);
                else
                    foreach (TableInfo table in voucher.Tables.Where(t => Same(t.DtoName, dtoName)))
                        PlaceInGrid(voucher, table, item);
            }
            ((IVoucherService)Aop.ServiceFactory.getService(typeof(IVoucherService))).SaveVoucherInfo(voucher);
        }

        /// <summary>Nothing is kept for the session here.</summary>
        public void ClearCurSession()
        {
        }

        /// <summary>Whether the DTO's property (the DTO by id) is a date.</summary>
        public bool IsDateTime(string idDto, string fieldName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("dto", idDto);
            session.addParamenter("field", fieldName);
            string type = session.findValue("select type from eap_dtoproperty where iddto = @dto and lower(name) = lower(@field)") as string;
            return string.Equals(type, "Date", StringComparison.OrdinalIgnoreCase) || string.Equals(type, "DateTime", StringComparison.OrdinalIgnoreCase);
        }

        private static void PlaceOnHead(VoucherInfo voucher, UserDefineItemInfo item)
        {
            LabelControlInfo label = voucher.LabelControls.Find(l => Same(l.FieldName, item.FieldName));
            if (!item.beUsed)
            {
                if (label != null)
                {
                    voucher.LabelControls.Remove(label);
                    voucher.Tabs.ForEach(t => t.LabelControls.Remove(label));
                }
                return;
            }
            if (label == null)
            {
                TabInfo tab = voucher.Tabs.Find(t => Same(t.Name, item.TabPageName)) ?? voucher.Tabs.Find(t => !t.FootTab);
                label = new LabelControlInfo
                {
                    ID = Guid.NewGuid().ToString(), Name = item.FieldName, FieldName = item.FieldName, DtoProp = item.FieldName, ControlID = item.FieldName,
                    ControlType = "TextBox", OriginalTitle = item.OriginalTitle, ShowSysField = true, AllowUserDef = true, Enable = true,
                    TabID = tab == null ? null : tab.ID, TabPageName = tab == null ? item.TabPageName : tab.Name,
                    CtlIndex = voucher.LabelControls.Select(l => l.CtlIndex).DefaultIfEmpty(0).Max() + 1
                };
                voucher.LabelControls.Add(label);
            }
            label.Title = item.Title;
            label.FieldType = item.FieldType;
            label.Visible = item.Visible;
            label.AllowNone = item.AllowNone;
            label.EditReadOnly = item.EditReadOnly;
            label.RecordValue = item.RecordValue;
            label.MaxLength = item.MaxLength;
            label.Precision = item.Precision;
            label.DefaultValue = item.DefaultValue;
            label.EnumName = item.EnumName;
            label.RefDTOName = item.RefDTOName;
            label.RefLinkField = item.RefLinkField;
            label.RefShowField = item.RefShowField;
        }

        private static void PlaceInGrid(VoucherInfo voucher, TableInfo table, UserDefineItemInfo item)
        {
            TableColumnInfo column = table.Columns.Find(c => Same(c.FieldName, item.FieldName));
            if (!item.beUsed)
            {
                if (column != null)
                    table.Columns.Remove(column);
                return;
            }
            if (column == null)
            {
                column = new TableColumnInfo
                {
                    ID = Guid.NewGuid().ToString(), Name = item.FieldName, FieldName = item.FieldName, DtoProp = item.FieldName, ColumnType = "TextBox",
                    OriginalTitle = item.OriginalTitle, ShowSysField = true, AllowUserDef = true, IsUserDef = true, TableID = table.ID, VoucherID = voucher.ID,
                    ColIndex = table.Columns.Select(c => c.ColIndex).DefaultIfEmpty(0).Max() + 1
                };
                table.Columns.Add(column);
            }
            column.Title = item.Title;
            column.FieldType = item.FieldType;
            column.Visible = item.Visible;
            column.AllowNull = item.AllowNone;
            column.ReadOnly = item.EditReadOnly;
            column.MaxLength = item.MaxLength;
            column.Precision = item.Precision;
            column.DefaultValue = item.DefaultValue;
            column.EnumName = item.EnumName;
            column.RefDtoName = item.RefDTOName;
            column.RefLinkField = item.RefLinkField;
            column.RefShowField = item.RefShowField;
        }

        private static bool UsedOn(VoucherInfo voucher, UserDefineItemInfo item, string dtoName)
        {
            if (item.Type == 1)
                return voucher.LabelControls.Any(l => Same(l.FieldName, item.FieldName));
            return voucher.Tables.Any(t => (dtoName == null || Same(t.DtoName, dtoName)) && t.Columns.Any(c => Same(c.FieldName, item.FieldName)));
        }

        private static IEnumerable<VoucherInfo> Vouchers(string voucherNames)
        {
            var service = (IVoucherService)Aop.ServiceFactory.getService(typeof(IVoucherService));
            return (voucherNames ?? "").Split(',').Where(n => n.Trim().Length > 0).Select(n => service.getVoucherInfo(n.Trim())).Where(v => v != null);
        }

        private static readonly PropertyInfo[] kept = typeof(UserDefineItemInfo).GetProperties().Where(p => p.Name != "beUsed" && p.Name != "Apply" && p.Name != "CtlID").ToArray();

        /// <summary>The kept definitions the condition selects (its values @p0, @p1, ...).</summary>
        private static IEnumerable<UserDefineItemInfo> Definitions(string where, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            foreach (DataRow row in session.findDataTable("select * from eap_userdefineitem where " + where + " order by fieldname").Rows)
            {
                var item = new UserDefineItemInfo();
                foreach (PropertyInfo property in kept)
                    if (row.Table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                        property.SetValue(item, property.PropertyType == typeof(Guid) ? new Guid(row[property.Name].ToString())
                            : property.PropertyType == typeof(bool) ? Convert.ToInt32(row[property.Name]) != 0 : Convert.ChangeType(row[property.Name], property.PropertyType), null);
                yield return item;
            }
        }

        /// <summary>Writes the definition in place of the one kept (a public one is the same for every DTO).</summary>
        private static void Keep(UserDefineItemInfo item, string dtoName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("type", item.Type);
            session.addParamenter("field", item.FieldName);
            session.addParamenter("dto", item.IsPublic ? null : dtoName);
            session.executeNonQuery("delete from eap_userdefineitem where type = @type and lower(fieldname) = lower(@field) and "
                + (item.IsPublic ? "ispublic = 1" : "ispublic = 0 and dtoname = @dto"));
            session = DBSessionFactory.getDBSession();
            var columns = new List<string> { "dtoname" };
            session.addParamenter("dtoname", item.IsPublic ? null : dtoName);
            foreach (PropertyInfo property in kept)
            {
                object value = property.GetValue(item, null);
                columns.Add(property.Name.ToLower());
                session.addParamenter(property.Name.ToLower(), value is bool ? ((bool)value ? 1 : 0) : value is Guid ? value.ToString() : value);
            }
            session.executeNonQuery("insert into eap_userdefineitem (" + string.Join(", ", columns) + ") values (" + string.Join(", ", columns.Select(c => "@" + c)) + ")");
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
