/*
 * Lists member types for a list page, hiding system preset records and filling a weekday summary
 * column from seven per-day flags. FindPage rewrites the requested columns and filter, calls the
 * base query, then rewrites each returned row. Two AJAX methods use a mutex service obtained when
 * the controller is built. One clears a task's lock; the other checks whether this page's function
 * is locked and returns the lock message. Init and RegisterClientEvent only defer to the base.
 */
using System;
using System.Data;
using System.Web;
using System.Dynamic;

using Ufida.T.EAP.Log;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataAccess;

using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Data;

using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;

using AjaxPro;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.LANVAVIA;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.Base.AjaxAction;
namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MemberTypeList")] 
    public class MemberTypeList : BaseInfoListController<IMemberType, MemberTypeDTO>
    {
        #region Method Rewrite

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(@"BaseInfo/DR/MemberType/Js/MemberTypeList.js");
        }

        /// <summary>
        /// Resolved once per controller instance during field initialisation and shared by both
        /// AJAX methods.
        /// </summary>
        private IMutex mutexService = ServiceFactory.getService(typeof(IMutex)) as IMutex;

        public override Ufida.T.EAP.Data.UFTable FindPage(string selectedFields, string whereOql)
        {
            // WeekDayDesc is not fetched as a column. It is swapped for an empty placeholder, and
            // the seven day flags are selected instead so the text can be built below. The match
            // is exact, including the leading comma and alias; any other spelling leaves the
            // select list unchanged.
            string findKey = ",MemberTypeDTO.WeekDayDesc AS WeekDayDesc";

            if (selectedFields.Contains(findKey))
            {
                selectedFields = selectedFields.Replace(findKey, " ,'' AS WeekDayDesc ");
                selectedFields += " ,MemberTypeDTO.IsMonday as IsMonday,MemberTypeDTO.IsTuesday as IsTuesday,MemberTypeDTO.IsWednesday as IsWednesday,MemberTypeDTO.IsThursday as IsThursday,MemberTypeDTO.IsFriday as IsFriday,MemberTypeDTO.IsSaturday as IsSaturday,MemberTypeDTO.IsSunday as IsSunday";
            }
            // The prefix ends in "and", so the incoming filter is joined to it. Default ordering
            // by code is added only when the filter has no "order by" of its own.
            whereOql = " IsSystem = 0 and " + whereOql;//不查询系统预置档案
            if (!whereOql.Contains("order by"))
            {
                whereOql += " order by MemberTypeDTO.Code asc";
            }
            UFTable ufTable = base.FindPage(selectedFields, whereOql);
            #region 调整可用星期的显示
            // Runs only when the select list mentions WeekDayDesc and the result has rows. Each
            // row then reads the day flag columns by name.
            if (selectedFields.Contains("WeekDayDesc") && ufTable.Count > 0 && ufTable.DataTable != null && ufTable.DataTable.Rows.Count > 0)
            {
                for (int i = 0; i < ufTable.DataTable.Rows.Count; i++)
                {
                    string weekDayDesc = "";
                    // Days are numbered 1 for Monday through 7 for Sunday. A day counts only when
                    // its flag's text is "1", and it adds its number followed by a semicolon.
                    if (ufTable.DataTable.Rows[i]["IsMonday"].ToString() == "1")
                    {
                        weekDayDesc += "1;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsTuesday"].ToString() == "1")
                    {
                        weekDayDesc += "2;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsWednesday"].ToString() == "1")
                    {
                        weekDayDesc += "3;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsThursday"].ToString() == "1")
                    {
                        weekDayDesc += "4;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsFriday"].ToString() == "1")
                    {
                        weekDayDesc += "5;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsSaturday"].ToString() == "1")
                    {
                        weekDayDesc += "6;";
                    }
                    if (ufTable.DataTable.Rows[i]["IsSunday"].ToString() == "1")
                    {
                        weekDayDesc += "7;";
                    }
                    // Trims the final separator. For example, Monday, Wednesday and Sunday give
                    // "1;3;7;", which becomes "1;3;7"; with no flags set the value is an empty
                    // string.
                    if (weekDayDesc != "")
                    {
                        weekDayDesc = weekDayDesc.Substring(0, weekDayDesc.LastIndexOf(";"));
                    }

                    ufTable.DataTable.Rows[i]["WeekDayDesc"] = weekDayDesc;
                }
            }
            #endregion
            return ufTable;
        }


        protected override void Init(ControllerContext context)
        {
            base.Init(context);
        }
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
        }
        #endregion
        #region Ajax Method

        [AjaxMethod]
        public bool ClearMutex(string taskID, string functionCode) {
            // Any exception from the service is caught and reported as false. True means the call
            // returned normally.
            bool bRes = true;
            try {
                mutexService.ClearMutex(taskID, functionCode);
            } catch {
                bRes = false;
            }
            return bRes;
        }

        [AjaxMethod]
        public string GetMutexInfo()
        {
            string strMsg = "";
            try
            {
                string requestURL = this.Request.Url.PathAndQuery;
                string bizObjectID = "AA1070";
                // The function code is the object ID with "06" appended. The task ID is derived
                // from the request path and query together with the page title.
                string functionCode = bizObjectID + "06";
                string taskID = mutexService.GetTaskID(requestURL, this.PageTitle, functionCode);
                bool mutextState = false;
                // A held lock surfaces as MutexException, and its message is returned to the
                // client; otherwise an empty string comes back. Other exception types propagate to
                // the caller.
                mutexService.IsMutex(taskID, functionCode, out mutextState);

                return strMsg;
            }
            catch (MutexException err)
            {
                return err.MutexMsg.MutexMessage();
            }
        }
        #endregion
    }
}
