// Stand-in for the platform's voucher helper (Ufida.T.EAP.WebController.VoucherHelper): InitDropDownGridColumns loads the reference
// drop-down column settings (eap_dropdowncolumnset: refkey, columns, matchmode, sortfield) into DropDownColumnSetCache, once.
// An instance lays a voucher (form) out in a container: a text box a head field of the voucher's template (IVoucherService; a field
// "A_B" is the property B of the DTO's property A), filled from the DTO set on it in the request, which GetDTO hands back with the
// posted values.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.DataCache;

namespace Ufida.T.EAP.WebController
{
    public class VoucherHelper
    {
        private readonly System.Web.UI.Control container;
        private readonly string voucherName;

        public VoucherHelper(System.Web.UI.Control container, string voucherName)
        {
            this.container = container;
            this.voucherName = voucherName;
        }

        public VoucherHelper(System.Web.UI.Control container, string voucherName, bool loadNow) : this(container, voucherName)
        {
        }

        private Ufida.T.EAP.SystemObject.VoucherInfo voucher;

        /// <summary>The voucher's layout: the one the page sets, else read when first asked for (a page adjusts its fields before
        /// LoadVoucher lays them out).</summary>
        public Ufida.T.EAP.SystemObject.VoucherInfo Voucher
        {
            get
            {
                if (voucher == null)
                    voucher = ReadVoucher();
                return voucher;
            }
            set { voucher = value; }
        }

        /// <summary>The template of the voucher (IVoucherService), an empty one when there is none.</summary>
        private Ufida.T.EAP.SystemObject.VoucherInfo ReadVoucher()
        {
            return Service.getVoucherInfo(voucherName) ?? new Ufida.T.EAP.SystemObject.VoucherInfo { Name = voucherName };
        }

        private static Ufida.T.EAP.Interface.IVoucherService Service
        {
            get { return (Ufida.T.EAP.Interface.IVoucherService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)); }
        }

        public void LoadVoucher()
        {
            foreach (Ufida.T.EAP.SystemObject.LabelControlInfo label in Voucher.LabelControls)
                container.Controls.Add(new System.Web.UI.WebControls.TextBox { ID = label.Name });
        }

        public void SetDTO(Ufida.T.EAP.Domains.DTO dto)
        {
            System.Web.HttpContext.Current.Items["VoucherHelper." + voucherName] = dto;
            foreach (Ufida.T.EAP.SystemObject.LabelControlInfo label in Voucher.LabelControls)
            {
                var box = (System.Web.UI.WebControls.TextBox)container.FindControl(label.Name);
                object value = dto;
                foreach (string part in label.FieldName.Split('_'))
                    value = value is Ufida.T.EAP.Domains.DTO ? ((Ufida.T.EAP.Domains.DTO)value).GetFieldValue(part) : null;
                box.Text = Convert.ToString(value);
                box.ReadOnly = label.AddReadOnly;
            }
        }

        public Ufida.T.EAP.Domains.DTO GetDTO()
        {
            var dto = (Ufida.T.EAP.Domains.DTO)System.Web.HttpContext.Current.Items["VoucherHelper." + voucherName];
            foreach (Ufida.T.EAP.SystemObject.LabelControlInfo label in Voucher.LabelControls)
            {
                if (label.AddReadOnly)
                    continue;
                string[] parts = label.FieldName.Split('_');
                Ufida.T.EAP.Domains.DTO owner = dto;
                for (int i = 0; i < parts.Length - 1 && owner != null; i++)
                    owner = owner.GetFieldValue(parts[i]) as Ufida.T.EAP.Domains.DTO;
                if (owner != null)
                    owner.SetFieldValue(parts[parts.Length - 1], ((System.Web.UI.WebControls.TextBox)container.FindControl(label.Name)).Text);
            }
            return dto;
        }

        /// <summary>The voucher template of that name (IVoucherService); one that has none is an error. The second argument names no
        /// cache here.</summary>
        public static Ufida.T.EAP.SystemObject.VoucherInfo getVoucherInfo(string voucherName, string cacheKey = null)
        {
            Ufida.T.EAP.SystemObject.VoucherInfo found = Service.getVoucherInfo(voucherName);
            if (found == null)
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("No voucher template is named '" + voucherName + "'");
            return found;
        }

        /// <summary>Drops the cached template of the voucher: no template is cached here.</summary>
        public static void ResetVoucher(string voucherName)
        {
        }

        public static void InitDropDownGridColumns()
        {
            if (DropDownColumnSetCache.RefDropDownColumns != null)
                return;
            var columns = new Dictionary<string, string>();
            var modes = new Dictionary<string, string>();
            var sorts = new Dictionary<string, string>();
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select refkey, columns, matchmode, sortfield from eap_dropdowncolumnset").Rows)
            {
                string key = row["refkey"].ToString().ToLower();
                columns[key] = row["columns"].ToString();
                if (row["matchmode"] != DBNull.Value)
                    modes[key] = row["matchmode"].ToString();
                if (row["sortfield"] != DBNull.Value)
                    sorts[key] = row["sortfield"].ToString();
            }
            DropDownColumnSetCache.RefDropDownMatchModes = modes;
            DropDownColumnSetCache.RefSortFields = sorts;
            DropDownColumnSetCache.RefDropDownColumns = columns;
        }

        private readonly Ufida.T.EAP.Voucher.WebComponent.WebVoucher webVoucher;
        private readonly Type dtoType;

        /// <summary>A helper that lays vouchers out in the voucher control, for DTOs of the type.</summary>
        public VoucherHelper(Ufida.T.EAP.Voucher.WebComponent.WebVoucher webVoucher, Type dtoType) : this((System.Web.UI.Control)webVoucher, (string)null)
        {
            this.webVoucher = webVoucher;
            this.dtoType = dtoType;
        }

        /// <summary>Lays the voucher template of that name out in the voucher control: a control of its type a head field, a grid a table
        /// with a column a table column.</summary>
        public void LoadVoucher(string voucherName)
        {
            Voucher = webVoucher.Voucher = Service.getVoucherInfo(voucherName) ?? new Ufida.T.EAP.SystemObject.VoucherInfo { Name = voucherName };
            foreach (Ufida.T.EAP.SystemObject.LabelControlInfo label in Voucher.LabelControls)
            {
                System.Web.UI.WebControls.WebControl control = NewControl(label.ControlType);
                control.ID = label.Name;
                webVoucher.LabelControls.Add(new Ufida.T.EAP.WebControls.LabelControl { ID = label.Name, ctlControl = control });
                webVoucher.Controls.Add(control);
            }
            foreach (Ufida.T.EAP.SystemObject.TableInfo table in Voucher.Tables)
            {
                var grid = new Ufida.T.EAP.WebControls.Grid.TongGrid { ID = table.Name };
                foreach (Ufida.T.EAP.SystemObject.TableColumnInfo column in table.Columns)
                {
                    Ufida.T.EAP.WebControls.Grid.TongColumn gridColumn = NewColumn(column.ColumnType, column.Name, column.Title);
                    gridColumn.ColumnName = column.Name;
                    gridColumn.Visible = column.Visible;
                    gridColumn.ReadOnly = column.ReadOnly;
                    grid.Columns.Add(gridColumn);
                }
                webVoucher.Grids.Add(grid);
                webVoucher.Controls.Add(grid);
            }
        }
        /// <summary>The control of the field's control type: the platform's edit control of that name (RefComboBox, NumTextBox, ...), a
        /// check box or radio button, else a plain edit box.</summary>
        private static System.Web.UI.WebControls.WebControl NewControl(string controlType)
        {
            Type edit = typeof(Ufida.T.EAP.WebControls.EditControl).Assembly.GetType("Ufida.T.EAP.WebControls." + controlType);
            Type check = typeof(System.Web.UI.WebControls.CheckBox).Assembly.GetType("System.Web.UI.WebControls." + controlType);
            if (edit != null && typeof(Ufida.T.EAP.WebControls.EditControl).IsAssignableFrom(edit))
                return (System.Web.UI.WebControls.WebControl)Activator.CreateInstance(edit);
            if (check != null && typeof(System.Web.UI.WebControls.CheckBox).IsAssignableFrom(check))
                return (System.Web.UI.WebControls.WebControl)Activator.CreateInstance(check);
            return new Ufida.T.EAP.WebControls.EditControl();
        }

        /// <summary>The grid column of the column type (TextBox: TextBoxColumn, RefComboBox: RefComboColumn, ...), else a plain one.</summary>
        private static Ufida.T.EAP.WebControls.Grid.TongColumn NewColumn(string columnType, string name, string title)
        {
            Type type = null;
            foreach (string typeName in string.IsNullOrEmpty(columnType) ? new string[0] : new[] { columnType, columnType.Replace("Box", "") })
                type = type ?? typeof(Ufida.T.EAP.WebControls.Grid.TongColumn).Assembly.GetType("Ufida.T.EAP.WebControls.Grid." + typeName + "Column");
            if (type == null || !typeof(Ufida.T.EAP.WebControls.Grid.TongColumn).IsAssignableFrom(type))
                type = typeof(Ufida.T.EAP.WebControls.Grid.TongColumn);
            return (Ufida.T.EAP.WebControls.Grid.TongColumn)Activator.CreateInstance(type, name, title);
        }

        /// <summary>Drops all cached voucher templates: no template is cached here.</summary>
        public static void Refresh()
        {
        }
    }
}
