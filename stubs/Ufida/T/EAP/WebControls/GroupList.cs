// Stand-in for the platform's grouped list control (Ufida.T.EAP.WebControls.GroupList): the rows of ListDataSource grouped by
// their IDClass column under the rows of GroupDataSource (matched on its ID column). Each item is its template with {field}
// put in for each of its fields; a template or field list written "{group.X}" is the group row's column X. Each group is its
// title and its items put into GroupContentTemplate's {0}.
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Ufida.T.EAP.WebControls
{
    public class GroupList : Control
    {
        private string html = string.Empty;

        public string ItemContentTemplate { get; set; }
        public string ItemContentFields { get; set; }
        public string GroupContentTemplate { get; set; }
        public string GroupTitleField { get; set; }
        public DataTable ListDataSource { get; set; }
        public DataTable GroupDataSource { get; set; }
        public bool SkipEmptyGroup { get; set; }

        public override void DataBind()
        {
            StringBuilder all = new StringBuilder();
            foreach (DataRow group in GroupDataSource.Rows)
            {
                string template = FromGroup(ItemContentTemplate, group);
                string[] fields = FromGroup(ItemContentFields, group).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder items = new StringBuilder();
                int count = 0;
                foreach (DataRow row in ListDataSource.Rows)
                {
                    if (!ListDataSource.Columns.Contains("IDClass") || ("" + row["IDClass"]) != ("" + group["ID"]))
                        continue;
                    string item = template;
                    foreach (string field in fields)
                        item = item.Replace("{" + field + "}", ListDataSource.Columns.Contains(field) ? "" + row[field] : "");
                    items.Append(item);
                    count++;
                }
                if (count == 0 && SkipEmptyGroup)
                    continue;
                all.Append("<div class='groupTitle'>").Append(group[GroupTitleField]).Append("</div>");
                all.Append(string.IsNullOrEmpty(GroupContentTemplate) ? items.ToString() : string.Format(GroupContentTemplate, items));
            }
            html = all.ToString();
            base.DataBind();
        }

        private static string FromGroup(string value, DataRow group)
        {
            if (value != null && value.StartsWith("{group.") && value.EndsWith("}"))
                return "" + group[value.Substring(7, value.Length - 8)];
            return value ?? "";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id='" + HttpUtility.HtmlAttributeEncode(ClientID) + "'>");
            writer.Write(html);
            writer.Write("</div>");
        }
    }
}
