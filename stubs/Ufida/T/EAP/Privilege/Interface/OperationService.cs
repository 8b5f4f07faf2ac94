// Stand-in for the platform's operation service (implements Ufida.T.EAP.Privilege.Interface.IOperationService): a menu's buttons at a
// position are the rows of eap_menuoperation (menucode, position, id, parentid, operationname, title, visibility, sortno); the signed-in
// user (Session["UserInfo"]) is given those he has the right of, as the menus: an administrator all, another user those of his rows in
// eap_functionauth (user, menu code, operation).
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

        /// <summary>The visible buttons the signed-in user has the right of, each with its sub-buttons of that kind.</summary>
        public IList GetButtons(string menuCode, int position)
        {
            var buttons = new List<ToolButtonInfo>();
            var byId = new Dictionary<string, ToolButtonInfo>();
            DataTable rows = GetOperation(menuCode, position).DataTable;
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo;
            var rights = new HoldFunctionAuthService();
            foreach (DataRow row in rows.Rows)
            {
                if (Convert.ToInt32(row["Visibility"]) == 0 || user == null || !user.IsAdmin && !rights.IsHasAuth(user.UserID, menuCode, Convert.ToString(row["OperationName"])))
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
