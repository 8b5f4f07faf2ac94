/*
 * Web view for configuring and using a connection to a standard database. Run stores the request
 * context and page, collects the page's controls into Ctls keyed by ControlType, wires the three
 * buttons, and on first load fills the form from the saved settings. The connect, save and load
 * paths share Session["stddbhs"], a Hashtable holding username, servername, pwd and dbname, so a
 * password left blank on a postback is taken from there. The export button writes a SQL file into
 * a per-user folder and registers script that asks the client to fetch it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Ufida.T.EAP.LANVAVIA.Base;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;
using System.Collections;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.MVC;
using System.IO;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.IDE.LANVAVIA
{
  
    /// <summary>
    /// 标准库
    /// </summary>
    public class StdDBView : TView, IStdDBView, ITView
	{

        #region 页面控件定义      
        /// <summary>
        /// Filled once by InitBaseControls. Dictionary.Add throws on a repeated key, and
        /// FindControl yields null for an id missing from the page, which later casts and member
        /// access turn into a NullReferenceException.
        /// </summary>
        private Dictionary<ControlType, Control> ctls = new Dictionary<ControlType, Control>();
        public Dictionary<ControlType, Control> Ctls
        {
            get { return ctls; }
            set { ctls = value; }
        }
        #endregion

        #region 型定义
        private System.Web.UI.Page curPage;
        private RequestContext context;

         public System.Web.UI.Page CurPage
         {
             get { return curPage; }
             set { curPage = value; }
         }
    
         public RequestContext Context
         {
             get { return context; }
             set { context = value; }
         }

        #endregion

         public virtual void Run(RequestContext requestContext)
         {
             try
             {
                 // Order matters here. Init reads entries from Ctls, so InitControls must fill it
                 // first, and LoadData writes into the controls that Init has wired. Any exception
                 // is shown to the user through HandleException instead of escaping.
                 context = requestContext;
                 curPage = context.Page;
                 UIPage = context.Page;
                 InitControls();
                 Init();
                 LoadData();

             }
             catch (Exception exc)
             {
                 HandleException(exc);
             }
         }
        protected virtual void InitControls()
        {
           
            InitBaseControls();
        }
        protected virtual void InitBaseControls()
        {
            
            Ctls.Add(ControlType.lblserver,  curPage.FindControl("lblserver"  ) );
            Ctls.Add(ControlType.txtserver,  curPage.FindControl("txtserver"  ) );
            Ctls.Add(ControlType.lblusername,  curPage.FindControl("lblusername"  ) );
            Ctls.Add(ControlType.txtusername, curPage.FindControl("txtusername") );
            Ctls.Add(ControlType.lblpwd,  curPage.FindControl("lblpwd"  ) );
            Ctls.Add(ControlType.txtpwd,  curPage.FindControl("txtpwd"  ) );
            Ctls.Add(ControlType.btnconn,  curPage.FindControl("btnconn"  ) );
            Ctls.Add(ControlType.lbldb,  curPage.FindControl("lbldb"  ) );
            Ctls.Add(ControlType.ddldb,  curPage.FindControl("ddldb"  ) );
            Ctls.Add(ControlType.btnok,  curPage.FindControl("btnok"  ) );
            Ctls.Add(ControlType.btnexportdiffsql, curPage.FindControl("btnexportdiffsql"));
            Ctls.Add(ControlType.lblstatus,  curPage.FindControl("lblstatus"  ) );
        }


        protected virtual void Init()
        {
            // Handlers are attached on every request, on first load and on postback alike.
            UIPage = curPage;
            (Ctls[ControlType.btnok] as Button).Click += new EventHandler(btnok_click);
            (Ctls[ControlType.btnconn] as Button).Click += new EventHandler(btnconn_click);
            (Ctls[ControlType.btnexportdiffsql] as Button).Click += new EventHandler(exportdiffsql_click);
            this.RegisterJS();
            this.AddStyleFile2View();
        }

        protected virtual void btnconn_click(object sender, EventArgs e)
        {
            IStdDbService view = ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
            Hashtable ht = new Hashtable();
            // The typed credentials form the request for the database list. The dbname saved in
            // the session, if any, is used only to preselect an entry.
            ht["username"] = (Ctls[ControlType.txtusername] as TextBox).Text;
            ht["servername"] = (Ctls[ControlType.txtserver] as TextBox).Text;
            ht["pwd"] = (Ctls[ControlType.txtpwd] as TextBox).Text ;


            Hashtable targetht = Session["stddbhs"] as Hashtable;
            string dbnameTarget = string.Empty;
            if (targetht != null)
            {
                dbnameTarget = targetht["dbname"] as string;
            }
            IList<string> list = null;
            try
            {
                // If the connection fails, the status shows the failure message and the session is
                // left unchanged.
                list = view.GetDbNameList(ht);
            }
            catch(Exception)
            {
                (Ctls[ControlType.lblstatus] as Label).Text = "连接不成功！";
                return;
            }

            // The success message appears only when at least one database name came back.
            if (list != null && list.Count > 0)
            {
                (Ctls[ControlType.lblstatus] as Label).Text = "连接成功！";
            }
            // i tracks the index of the item just added. Names are matched ignoring case, so a
            // saved "StdDb" selects "stddb" wherever it lands, and with several matches the last
            // one wins.
            int i = -1;
            DropDownList ddl = Ctls[ControlType.ddldb] as DropDownList;
            ddl.Items.Clear();
            foreach (string del in list)
            {
                i++;
                ListItem li = new ListItem (del,del);
                ddl.Items.Add(li);
                if (String.Compare(del, dbnameTarget, true) == 0)
                {
                    ddl.SelectedIndex = i;
                }

            }
            // The selected name is stored only when the list has a selection. The new hashtable
            // then replaces the session entry, so its pwd becomes whatever was typed.
            if (ddl.SelectedItem != null && ddl.SelectedItem.Text != null)
            {
                ht["dbname"] = ddl.SelectedItem.Text;
            }

            Session["stddbhs"] = ht;
            
        }

        protected virtual void btnok_click(object sender, EventArgs e)
        {

            Hashtable ht = new Hashtable();
            ht["username"] = (Ctls[ControlType.txtusername] as TextBox).Text;
            ht["servername"] = (Ctls[ControlType.txtserver] as TextBox).Text;
            ht["pwd"] = (Ctls[ControlType.txtpwd] as TextBox).Text ;
            // A blank password box falls back to the password kept in the session, so the user can
            // save again without retyping it.
            if (string.IsNullOrEmpty( ht["pwd"] as string))
            {
                Hashtable temp = Session["stddbhs"] as Hashtable;
                if (temp != null)
                {
                    ht["pwd"] = temp["pwd"];
                }
            }
            // dbname comes from the dropdown's selected value, which either connecting or the
            // first load has filled.
            ht["dbname"] = (Ctls[ControlType.ddldb] as DropDownList).SelectedValue;
           
            IStdDbService view = ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
            // The session is updated only when the service reports the save succeeded; after a
            // failure the previous settings stay there.
            bool result = view.Save(ht);
            if (result)
            {
                (Ctls[ControlType.lblstatus] as Label).Text = "保存配置成功！";
                Session["stddbhs"] = ht;
            }
            else
            {
                (Ctls[ControlType.lblstatus] as Label).Text = "保存配置失败！";
            }

        }

        protected virtual void exportdiffsql_click(object sender, EventArgs e)
        {

            // The export inputs come from the page's query string, not from form controls.
            string dtoname = curPage.Request.QueryString["dtoname"];
            string wheresql = curPage.Request.QueryString["wheresql"];
            string title = curPage.Request.QueryString["title"];
            DoExportSqlFile(title,dtoname,wheresql);
        }

        public void DoExportSqlFile(string dtotitle,string dtoname,string wheresql)
        {

            IStdDbService view = ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
            // Export is refused with a status message until the service reports a working
            // connection.
            if (!view.IsConnSuccess())
            {
                (Ctls[ControlType.lblstatus] as Label).Text = "数据库连接失败,请先保存配置信息！";
                return ;
            }
            try
            {
                //生成Sql文件
                UserInfo userInfo = (UserInfo)HttpContext.Current.Session["UserInfo"];
                // Files go into ~/ListExportTemp followed by the user id taken from the UserInfo
                // in the session. CreateDirectory returns the existing folder when it is already
                // there.
                string userId = userInfo.UserID;
                string filePath = System.Web.HttpContext.Current.Server.MapPath("~/ListExportTemp/" + userId);

                System.IO.DirectoryInfo dInfo = System.IO.Directory.CreateDirectory(filePath);


                // The title becomes a file name by dropping "/" and every invalid file-name
                // character, so "Orders/Items?" becomes "OrdersItems" and is saved as
                // OrdersItems.sql.
                string fileTitle1 = dtotitle.Replace("/", "");
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    fileTitle1 = fileTitle1.Replace(invalidChar.ToString(), "");
                }
                string fileTitle = fileTitle1 + ".sql";
                filePath = dInfo.FullName + "/" + fileTitle;

                // The directory path gets exactly one trailing separator before the prefix test,
                // so a folder named "u1" does not accept a file resolved into "u10". A path
                // outside the folder throws, and the catch below reports it as a failed export.
                string dirFullPath = Path.GetFullPath(dInfo.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(filePath).StartsWith(dirFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("dtotitle");
                }

                System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                // An existing file is deleted first because OpenWrite does not truncate, so
                // leftover bytes would follow shorter new content. The seek to the end therefore
                // lands at position 0.
                if (fInfo.Exists)
                {
                    fInfo.Delete();
                }

                using (System.IO.FileStream fs = fInfo.OpenWrite())
                {
                    // Content is written in GB2312: a header comment line with the current time
                    // and date, then the difference SQL the service generates for the DTO and
                    // where clause.
                    System.IO.StreamWriter w = new System.IO.StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                    w.BaseStream.Seek(0, SeekOrigin.End);
                    w.Write("--- Sql Entry : ");
                    w.Write("{0} {1} \r\n", System.DateTime.Now.ToLongTimeString(), System.DateTime.Now.ToLongDateString());
                    w.Write(view.GetExportDiffMetaSql(dtoname, wheresql) + "\n");
                    w.Flush();
                    w.Close();
                }

                // The file name is JavaScript-encoded before it goes inside the quoted argument of
                // the client call to $$ServerExport.
                string script = "$$ServerExport('" + HttpUtility.JavaScriptStringEncode(fileTitle1 + ".sql") + "');";
                ClientScript.RegisterClientScriptBlock(this.GetType(), null, script, true);
            }
            catch (Exception expr)
            {
                // Any failure in the export shows an alert and a failure status. The success
                // status is set only after the whole try block completes.
                this.HandleException(expr);
                (Ctls[ControlType.lblstatus] as Label).Text = "导出数据失败！";
                return;
            }
            (Ctls[ControlType.lblstatus] as Label).Text = "导出成功！";
        }

        protected virtual void LoadData()
        {
            // Only a first request reads the saved settings, and an empty or all-blank result
            // leaves the form untouched. The password is written into the value attribute rather
            // than Text, and the loaded table becomes the session entry.
            if (!curPage.IsPostBack)
            {
                IStdDbService view = ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
                Hashtable ht = new Hashtable();
                ht = view.Load();
                if (ht == null || ht.Count == 0) return;
                string username = ht["username"] as string;
                string servername = ht["servername"] as string;
                string dbname = ht["dbname"] as string;
                string pwd = ht["pwd"] as string;
                if (string.IsNullOrEmpty(servername) && string.IsNullOrEmpty(username) && string.IsNullOrEmpty(pwd) && string.IsNullOrEmpty(dbname)) return;
                (Ctls[ControlType.txtusername] as TextBox).Text = username;
                (Ctls[ControlType.txtserver] as TextBox).Text  = servername;
                (ctls[ControlType.txtpwd]  as TextBox ).Attributes.Add("value", pwd);
                Session["stddbhs"] = ht;
                
                DropDownList ddl = Ctls[ControlType.ddldb] as DropDownList;
                // When the dropdown has no items, the saved dbname is added and selected, so
                // saving works without reconnecting.
                if(ddl.Items.Count==0)
                {
                    ListItem li = new ListItem(dbname, dbname);
                    ddl.Items.Add(li);
                    ddl.SelectedIndex = 0;

                }
                
            }
            else
            {
                // On a postback with an empty password box, the value attribute is reset to empty
                // when session settings exist. When the box holds text, that text is copied into
                // the value attribute if the two differ.
                if (string.IsNullOrEmpty((Ctls[ControlType.txtpwd] as TextBox).Text))
                {
                    Hashtable ht = Session["stddbhs"] as Hashtable;
                    if (ht != null)
                    {
                        string pwd_view = string.Empty;
                        (ctls[ControlType.txtpwd] as TextBox).Attributes.Add("value", pwd_view);
                    }
                }
                else
                {
                    string hiddenpwd = (Ctls[ControlType.txtpwd] as TextBox).Text;
                    string pwdview = (ctls[ControlType.txtpwd] as TextBox).Attributes["value"];
                    if (0 != string.Compare(pwdview, hiddenpwd))
                    {
                        (ctls[ControlType.txtpwd] as TextBox).Attributes.Add("value", hiddenpwd);
                    }
                }
              
            }


        }

        protected virtual void RegisterJS()
        {
            this.RegisterAjax2View();
            this.AddJsFile2View();
        }
         protected virtual void AddJsFile2View()
         {
             AddJsFile("JS/Challenger.js");
              AddJsFile("BAPView/Js/Bap-vsdoc.js");
            AddJsFile("BAPView/Js/List-vsdoc.js");
         }

        protected virtual void RegisterAjax2View()
        {
            // Registers this view's runtime type with AjaxPro so its Ajax methods can be called
            // from page script.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(GetType());
        }

        protected virtual void AddStyleFile2View()
        {
            // Styles are registered on the current page by a throwaway BasePage instance.
            BasePage basePage = new BasePage();
            basePage.RegCtlCss(curPage);

        }

        protected virtual void HandleException(Exception exc)
        {
            string tmpmsg = string.Empty;

            // The inner exception's message is preferred, so when an exception wraps a service
            // error, that error's text is shown. Only one level is unwrapped.
            if (exc.InnerException != null)
            {
                tmpmsg = exc.InnerException.Message;
            }
            else
            {
                tmpmsg = exc.Message;
            }

            this.MessageAlert(tmpmsg);
        }

        protected void MessageAlert(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // The message is JavaScript-encoded before it goes into the quoted PageAlert call.
                // The fixed key MC_Alert means only the first alert registered in a request is
                // emitted.
                curPage.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "MC_Alert", "PageAlert('" + HttpUtility.JavaScriptStringEncode(message) + "');", true);
            }
        }

        protected void RegisterAjaxTypeToPage()
        {
        }

        protected void RegisterScriptToClientPage()
        {
        }

        private void AddJsFile2ViewByConfig()
        {
        }
    }
}
