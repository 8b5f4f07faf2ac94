/*
 * Serves the list page for DTO log records. It loads the page's client script and sets a match-all
 * where-clause on first load. For each Ajax request it rebuilds the search SQL, either from
 * defaults or from the client. An Ajax method writes the stored SQL text of the selected records
 * into a per-user file and returns that file's path.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.IDE.LANVAVIA
{
    using System.IO;
    using AjaxPro;


    /// <summary>
    /// 档案列表
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.DTOLogList")]
    public class DTOLogListController : BaseInfoListController<IDTOLogService, DTOLogDTO>
    {
        /// <summary>
        /// 引入JS文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/DTOLogList.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            if (!IsPostBack)
            {
                // This runs only on the first request; on postbacks the value already held is
                // kept.
                DefaultWhereSql = " (1=1) ";
            }
        }

        private void ProcessSQL()
        {
        }


        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            // The default is match-all plus the inherited OrderSql. A client-supplied SearchSql
            // replaces both and gets a fixed ordering by idDTO, then createtime.
            SearchSql = "1=1 ";
            SearchSql += OrderSql;
            if (data.ContainsKey("SearchSql"))
            {
                SearchSql = data["SearchSql"].ToString();
                SearchSql += " order by idDTO,createtime ";
            }
        }

        /// <summary>
        /// 导出档案SQL脚本
        /// </summary>
        /// <param name="inID"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string exsqltext(string inID)
        {
            // IDs arrive joined by '|', possibly with a trailing one; for example, "a|b|" becomes
            // ["a","b"].
            inID = inID.TrimEnd('|');
            string[] ids = inID.Split('|');

            string userid = UserInfo.UserID;

            // Each user gets a folder under ~/ListExportTemp, created if missing. The file name is
            // fixed, so each export replaces that user's previous file.
            string tmpFolder = HttpContext.Current.Server.MapPath("~/ListExportTemp/" + userid);
            DirectoryInfo di = Directory.CreateDirectory(tmpFolder);
            string fileName = @"DtoCreatesqltext.sql";

            tmpFolder = di.FullName + "/" + fileName;
            FileInfo fi = new FileInfo(tmpFolder);
            if (fi.Exists)
            {
                fi.Delete();
            }
            FileStream fs = fi.OpenWrite();
            using (fs)
            {
                StreamWriter streamWriter = new StreamWriter(fs);
                // The file was just deleted, so writing starts at offset 0 anyway. The header
                // carries the current time and then the date.
                streamWriter.BaseStream.Seek(0, SeekOrigin.End);
                streamWriter.Write("--- Sql Entry : ");
                streamWriter.Write("{0} {1} \r\n",
                    DateTime.Now.ToLongTimeString(),
                    DateTime.Now.ToLongDateString());
                foreach (string currentId in ids)
                {
                    // Each record's Sqltext is written in the order the IDs were given, one per
                    // line.
                    DTOLogDTO dtolog = FindById(currentId);
                    streamWriter.Write(dtolog.Sqltext.ToString() + "\n");
                }
                streamWriter.Flush();
                streamWriter.Close();

            }

            // The return value is the physical server path built from MapPath, not a URL.
            return tmpFolder;

        }

    }
}
