/*
 * Server page that, on every load, fetches tasks from the IMutex service, drops rows whose
 * FunctionTag starts with "appid" in any letter case, and binds the rest to GridView. The base
 * page gets its controls through the keyed map from CollectControls and the view name
 * "baseInfoListView"; controller creation is passed to the base class unchanged.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using Ufida.T.BAP.Web.Base;
using AjaxPro;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UI
{
    public class TaskManage : TongPage, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected Label AccountNameLabel;
        protected Ufida.T.EAP.WebControls.RefComboBox Account;
        protected Label UserLabel;
        protected Ufida.T.EAP.WebControls.RefComboBox User;
        protected Label StatusLabel;
        protected Ufida.T.EAP.WebControls.RefComboBox Status;
        protected Button Search;
        protected Ufida.T.EAP.WebControls.Grid.TongGrid grid;
        protected GridView GridView;
        protected PlaceHolder tipsContainer;
        protected Button Save;
        protected Ufida.T.EAP.WebControls.DropDownComboList DropDownComboList1;
        protected HtmlForm form1;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }


        /// <summary>
        /// Keys are the names the base page uses to find controls; Dictionary.Add throws on a
        /// duplicate key, so each key may appear only once.
        /// </summary>
        protected override Dictionary<string, System.Web.UI.Control> CollectControls()
        {

            Dictionary<string, System.Web.UI.Control> _controls = new Dictionary<string, System.Web.UI.Control>();

            _controls.Add("grid", grid);
            _controls.Add("accountLabel", AccountNameLabel);
            _controls.Add("userLabel", UserLabel);
            _controls.Add("user", User);
            _controls.Add("statusLabel", StatusLabel);
            _controls.Add("status", Status);
            _controls.Add("account", Account);
            _controls.Add("searchButton", Search);
            _controls.Add("tips", tipsContainer);

            _controls.Add("dropDownList", DropDownComboList1);
            _controls.Add("save", Save);
            return _controls;
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on postbacks too, so the grid is refetched and rebound on every request.
            ShowTask();
        }

        protected override IController GetController(ControllerContext ctx)
        {
            return base.GetController(ctx);
        }

        protected override string ViewName
        {
            get
            {
                return "baseInfoListView";
            }
        }

        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        private void ShowTask()
        {
            IMutex Service = (IMutex)ServiceFactory.getService(typeof(IMutex));
            // Only the DataTable of the returned result is used; TaskState.All is passed as the
            // state argument.
            DataTable dataTable = Service.GetTasks(true, null, null, TaskState.All, null, true).DataTable;

            if (dataTable != null && dataTable.Rows.Count != 0)
            {
                // Walks backward so RemoveAt never shifts a row still to be checked; with 3 rows,
                // removing index 2 leaves indices 0 and 1 in place.
                for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
                {
                    // Null and DBNull are tested first so ToString runs only on real values;
                    // lowering the text makes "AppId" match as well.
                    if (dataTable.Rows[i]["FunctionTag"] != DBNull.Value && dataTable.Rows[i]["FunctionTag"] != null &&
                        dataTable.Rows[i]["FunctionTag"].ToString().ToLower().StartsWith("appid"))
                    {
                        dataTable.Rows.RemoveAt(i);
                    }
                }
            }

            // A null table is still bound; the check above only skips the filtering.
            GridView.DataSource = dataTable;
            GridView.DataBind();
        }
    }
}
