using System.Collections;
using System.Collections.Generic;
using Ufida.T.AAII;
using Ufida.T.AAII.DTO;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Component;
using Ufida.T.BD.DTO;
using Ufida.T.BD.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer.Manager;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Service.Query;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SCM.Base;
using Ufida.T.SM.Base;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.ST.BE;
namespace Ufida.T.ST.Report.Service
{
    public partial class RDSSummaryRpt : SumReportTemplateBase
    {
        ///<summary>
        ///是否仓库结构报表
        ///</summary>
        private bool isHWareHouse = false;
        
        ///<summary>
        ///是否货品类别结构
        ///</summary>
        private bool isHInventoryClass = false;
        
        ///<summary>
        ///是否往来单位结构
        ///</summary>
        private bool isHPartnerClass = false;
        
        ///<summary>
        ///是否部门结构
        ///</summary>
        private bool isHDepartment = false;
        
        ///<summary>
        ///是否销售方式报表
        ///</summary>
        private bool isHRDStyle = false;
        
        ///<summary>
        ///是否单据类型
        ///</summary>
        private bool isHVoucherType = false;
        
        ///<summary>
        ///是否具体单据类型
        ///</summary>
        private bool isHBusinessType = false;
        
        ///<summary>
        ///是否业务类型
        ///</summary>
        private bool isHMarketingOrgan = false;
        
        ///<summary>
        ///val[0]字段FName,val[1]字段FType,val[2]值FDefaultValue,val[3]标题FTitle
        ///</summary>
        private IList<GroupColumnInfo> groupColumnInfo;
        
        ///<summary>
        ///单据所属组织
        ///</summary>
        private string idUnit;

    }
}
