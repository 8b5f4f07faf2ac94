/*
 * Computes the date and accounting-period bounds that report filters compare against, using the
 * AccountInfo service from ServiceFactory. GetBeginDate and GetEndDate start from a system default
 * and adjust it from the VoucherDate and Period items of the search plan; Period values are
 * "year.period" text split on '.'. The string overloads pin a date to the first or last second of
 * its day. The GetSys* methods return the first period, the first unclosed period, or a period up
 * to two past it, either as period DTOs or as two-decimal "year.period" text. No state is kept
 * between calls; each method that needs period data fetches the service again.
 */
using System;
using System.Web;
using Ufida.T.EAP.QueryExt.DTO;

/// <summary>
/// 报表日期格式化
/// 
/// 应用于收发汇总表，收发明细表。判断列表为空时，日期应取的值。即开始日期应为 上次取数开始日期；结束日期，应为最新启用会计期间的期初日期。
/// </summary>
public class ReportDateHelper
{
    /// <summary>
    /// 过滤条件比较的开始日期
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static DateTime GetBeginDate(SearchPlanItemCollection info)
    {
        // Resolved on each call; if ServiceFactory yields no AccountInfo, the as-cast gives null
        // and the next line throws NullReferenceException.
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstPeriodInfo();
        // The cast to the SM.PeriodSetting PeriodDTO exposes DBegin; if AccountInfo returns a
        // different PeriodDTO type the cast throws InvalidCastException. The first period's start
        // is the floor, and BeginDate only moves later after this.
        DateTime BeginDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DBegin;

        // A non-empty VoucherDate begin value replaces the default only when it is later, so the
        // result is the latest of all candidates.
        if (info["VoucherDate"] != null && info["VoucherDate"].BeginValue != "")
        {
            // Convert.ToDateTime parses with the current culture and throws FormatException on
            // text it cannot read.
            DateTime date = Convert.ToDateTime(info["VoucherDate"].BeginValue);
            if (date > BeginDate)
            {
                BeginDate = date;
            }
        }
        if (info["Period"] != null && info["Period"].BeginValue != "")
        {
            // The part before the '.' is the year and the part after is the period number. Text
            // without a '.' makes value[1] throw IndexOutOfRangeException.
            string[] value = info["Period"].BeginValue.Split('.');
            // GetPeriodInfo fills objPeriodDTO through ref, overwriting the first-period DTO
            // fetched above. Its DBegin is then compared with BeginDate, which may already have
            // been raised by VoucherDate.
            iAccountInfo.GetPeriodInfo(Convert.ToInt32(value[0]), Convert.ToInt32(value[1]), ref objPeriodDTO);
            if (((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DBegin > BeginDate)
            {
                BeginDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DBegin;
            }
        }
        return BeginDate;
    }

    /// <summary>
    /// 过滤条件比较的结束日期
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static DateTime GetEndDate(SearchPlanItemCollection info)
    {
        // DateTime.Now is kept only when VoucherDate or Period exists but neither has a non-empty
        // end value. When both items are absent, the block further down replaces it.
        DateTime EndDate = DateTime.Now;
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        // A fresh DTO for GetPeriodInfo to fill through ref.
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
        if (info["VoucherDate"] != null && info["VoucherDate"].EndValue != "")
        {
            EndDate = Convert.ToDateTime(info["VoucherDate"].EndValue);
        }
        // Period is checked after VoucherDate and nothing is compared, so when both have end
        // values the period's DEnd overwrites the voucher end date.
        if (info["Period"] != null && info["Period"].EndValue != "")
        {
            string[] value = info["Period"].EndValue.Split('.');
            iAccountInfo.GetPeriodInfo(Convert.ToInt32(value[0]), Convert.ToInt32(value[1]), ref objPeriodDTO);
            EndDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DEnd;
        }

        // This branch runs only when both items are absent. It starts at the EndDate of the first
        // unclosed period and then moves ahead through at most two following periods, taking each
        // one's DEnd and stopping at the first null from GetNextPeriodInfo. With two later
        // periods, the result is the DEnd of the second one.
        if (info["VoucherDate"] == null && info["Period"] == null)
        {
            objPeriodDTO = iAccountInfo.GetFirstNoTerminalProcessedPeriod();
            EndDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).EndDate;
            objPeriodDTO = iAccountInfo.GetNextPeriodInfo(objPeriodDTO);
            if (objPeriodDTO != null)
            {
                EndDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DEnd;
                objPeriodDTO = iAccountInfo.GetNextPeriodInfo(objPeriodDTO);
                if (objPeriodDTO != null)
                {
                    EndDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DEnd;
                }
            }
        }
        return EndDate;
    }

    /// <summary>
    /// 获取格式化的开始日期
    /// </summary>
    /// <param name="BeginDate">开始日期</param>
    /// <returns></returns>
    public static string GetBeginDate(DateTime BeginDate)
    {
        // The date part comes from BeginDate and the time is fixed text. In a custom format ':'
        // becomes the culture's time separator, so "00:00:00" only reads that way where the
        // separator is a colon.
        return BeginDate.ToString("yyyy-MM-dd 00:00:00");
    }

    /// <summary>
    /// 获取格式化的结束日期
    /// </summary>
    /// <param name="EndDate">结束日期</param>
    /// <returns></returns>
    public static string GetEndDate(DateTime EndDate)
    {
        // The time is fixed at the last whole second, so an inclusive comparison covers the whole
        // end day, except times after 23:59:59 that have fractional seconds.
        return EndDate.ToString("yyyy-MM-dd 23:59:59");
    }

    #region 按照单据日期过滤的判断

    /// <summary>
    /// 系统日期开始时间
    /// </summary>
    /// <returns></returns>
    public static string GetSysBeginDate()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstPeriodInfo();
        // The first period's DBegin is pinned to the start of its day, in the same format as
        // GetBeginDate(DateTime).
        return ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DBegin.ToString("yyyy-MM-dd 00:00:00");
    }

    /// <summary>
    /// 系统日期结束时间
    /// </summary>
    /// <returns></returns>
    public static string GetSysEndDate()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetLastPeriodInfo();
        // GetLastPeriodInfo is used here, not the first unclosed period that GetSysEndPeriod and
        // GetEndDate start from, so the two kinds of end bound can differ.
        return ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO).DEnd.ToString("yyyy-MM-dd 23:59:59");
    }
    #endregion

    #region 按照期间区间的过滤数据参数判断

    /// <summary>
    /// 系统期间开始期间
    /// </summary>
    /// <returns></returns>
    public static string GetSysBeginPeriod()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstPeriodInfo();
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period = (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO;
        // IYear + 0.01 * IID is computed as a double, cast to decimal and formatted with two
        // decimals. Period 3 gives "<year>.03" and period 12 gives "<year>.12", so the text keeps
        // the same width and sorts like the period.
        return ((decimal)(period.IYear + 0.01 * period.IID)).ToString("0.00");
    }

    /// <summary>
    /// 系统期间结束期间
    /// </summary>
    /// <returns></returns>
    public static string GetSysEndPeriod()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstNoTerminalProcessedPeriod();
        // Steps forward at most twice and breaks when there is no next period. The result lies
        // between the first unclosed period and the second period after it.
        for (int i = 0; i <= 1; i++)
        {
            if (iAccountInfo.GetNextPeriodInfo(objPeriodDTO) == null)
            {
                break;
            }
            objPeriodDTO = iAccountInfo.GetNextPeriodInfo(objPeriodDTO);
        }
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period = (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO;
        return ((decimal)(period.IYear + 0.01 * period.IID)).ToString("0.00");
    }

    /// <summary>
    /// 系统首个未结账期间
    /// </summary>
    /// <returns></returns>
    public static string GetSysFirstNoTerminalPeriod()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstNoTerminalProcessedPeriod();
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period = (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)objPeriodDTO;
        // The two-decimal format keeps IID 10 as "<year>.10", so this text matches
        // GetSysBeginPeriod and GetSysEndPeriod when compared as strings.
        return ((decimal)(period.IYear + 0.01 * period.IID)).ToString("0.00");
    }

    /// <summary>
    /// Returns the same first period that GetSysBeginPeriod formats, as the DTO from AccountInfo.
    /// </summary>
    public static Ufida.T.EAP.DataStruct.Context.PeriodDTO GetSysBeginPeriodDTO()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        return iAccountInfo.GetFirstPeriodInfo();
    }

    public static Ufida.T.EAP.DataStruct.Context.PeriodDTO GetSysEndPeriodDTO()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        Ufida.T.EAP.DataStruct.Context.PeriodDTO objPeriodDTO = iAccountInfo.GetFirstNoTerminalProcessedPeriod();
        // As in GetSysEndPeriod, this advances at most two periods past the first unclosed one.
        // Each step calls GetNextPeriodInfo twice.
        for (int i = 0; i <= 1; i++)
        {
            if (iAccountInfo.GetNextPeriodInfo(objPeriodDTO) == null)
            {
                break;
            }
            objPeriodDTO = iAccountInfo.GetNextPeriodInfo(objPeriodDTO);
        }
        return objPeriodDTO;
    }

    /// <summary>
    /// Returns the same period that GetSysFirstNoTerminalPeriod formats, as a DTO and without the
    /// cast to the SM.PeriodSetting type.
    /// </summary>
    public static Ufida.T.EAP.DataStruct.Context.PeriodDTO GetSysFirstNoTerminalPeriodDTO()
    {
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo iAccountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
        return iAccountInfo.GetFirstNoTerminalProcessedPeriod();
    }
    #endregion

    ///<summary>
    /// 获取登录日期
    ///</summary>
    public static System.DateTime GetLoginDate()
    {
        // The login date comes from the stock module's ICommonOfStock service rather than
        // AccountInfo; a null lookup result throws on the next line.
        Ufida.T.ST.Interface.ICommonOfStock iCommonData = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ST.Interface.ICommonOfStock)) as Ufida.T.ST.Interface.ICommonOfStock;
        return iCommonData.GetLoginDate();
    }
}
