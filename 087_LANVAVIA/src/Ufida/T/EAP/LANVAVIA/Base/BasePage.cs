/*
 * A base page that keeps the chosen theme name in session and adds a stylesheet link from that
 * theme's folder to the page header. On each request's PreLoad it registers the common stylesheet,
 * using an empty client script block as a marker so the same file is linked once per page type.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Interface;
using System.Web;
namespace Ufida.T.EAP.LANVAVIA.Base
{
    public class BasePage : System.Web.UI.Page
    {
        private string themeName="Ufida";
        /// <summary>
        /// A session Skin value, when set, overrides the Ufida default on each read; the setter
        /// writes the value back to the session.
        /// </summary>
        public string ThemeName
        {
            get
            {
                if (Session["Skin"] != null)
                {
                    this.themeName = Session["Skin"].ToString();

                }
                return this.themeName;
            }
            set
            {
                this.themeName = value;
                Session["Skin"] = this.themeName;
            }
        }
       
        /// <summary>
        /// 加载样式
        /// </summary>
        /// <param name="p"></param>
        public void RegCtlCss(System.Web.UI.Page p)
        {
            if (p == null) return;
            RegCtlCss(p, "common");
        }


        public string SkinPath
        {
            get
            {
                // With the default theme this yields ~/App_Themes/Ufida/, so the common file is
                // ~/App_Themes/Ufida/common.css.
                return "~/App_Themes/" + this.ThemeName + "/";
                
            }
        }
        /// <summary>
        /// 加载样式
        /// </summary>
        /// <param name="p"></param>
        /// <param name="cssfile"></param>
        public void RegCtlCss(System.Web.UI.Page p, string cssfile)
        {
            if (p == null) return;
            if (this.Page.ClientScript.IsClientScriptBlockRegistered(p.GetType(), "regcss_" + cssfile))
                return;
            HtmlLink hlk = new HtmlLink();
            string url = SkinPath + cssfile + ".css";
            hlk.Attributes.Add("type", "text/css");
            hlk.Attributes.Add("rel", "stylesheet");
            hlk.Attributes.Add("href", url);
            if (p.Header != null && !p.Header.Controls.Contains(hlk))
            {
                p.Header.Controls.Add(hlk);
                p.ClientScript.RegisterClientScriptBlock(p.GetType(), "regcss_" + cssfile, "", false);
            }
        }



        /// <summary>
        /// 重写PRELOAD事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            this.RegCtlCss(this.Page);
        }

    }

}
