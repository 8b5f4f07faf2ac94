// Stand-in for the platform's operation service (implements Ufida.T.EAP.Privilege.Interface.IOperationService): a menu's buttons at a
// position are the rows of eap_menuoperation (menucode, position, id, parentid, operationname, title, visibility, sortno).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class OperationService : IOperationService
    {
        public UFTable GetOperation(string menuCode, int position)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("code", menuCode ?? "");
            session.addParamenter("position", position);
            return new UFTable(session.findDataTable("select id as \"ID\", parentid as \"ParentId\", operationname as \"OperationName\", title as \"Title\","
                + " visibility as \"Visibility\" from eap_menuoperation where menucode = @code and position = @position order by sortno"));
        }

        /// <summary>The visible buttons, each with its visible sub-buttons.</summary>
        public IList GetButtons(string menuCode, int position)
        {
            var buttons = new List<ToolButtonInfo>();
            var byId = new Dictionary<string, ToolButtonInfo>();
            DataTable rows = GetOperation(menuCode, position).DataTable;
            foreach (DataRow row in rows.Rows)
            {
                if (Convert.ToInt32(row["Visibility"]) == 0)
                    continue;
                var button = new ToolButtonInfo();
                button.SetData(row);
                byId[Convert.ToString(row["ID"])] = button;
            }
            foreach (DataRow row in rows.Rows)
            {
                ToolButtonInfo button, parent;
                if (!byId.TryGetValue(Convert.ToString(row["ID"]), out button))
                    continue;
                if (row["ParentId"] != DBNull.Value && byId.TryGetValue(Convert.ToString(row["ParentId"]), out parent))
                    parent.Items.Add(button);
                else
                    buttons.Add(button);
            }
            return buttons;
        }
    }
}
