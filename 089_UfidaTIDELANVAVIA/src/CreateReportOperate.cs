/*
 * Builds a new report menu on top of BaseCreateOperate. After the base constructor has cloned the
 * menu, InitReportContext fills a ReportParamContext from fields of the original menu DTO. It also
 * points the cloned menu's RequestUrl at the report page. Check_New rejects missing report
 * settings by listing every missing item in a single exception. Create_New then hands the context
 * to IProcessService.CreateReport, and the base class deletes the saved menu if that call fails.
 * The copy hooks do nothing.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 驻入报表的菜单新建操作
    /// </summary>
    public class CreateReportOperate : BaseCreateOperate
    {
        /// <summary>
        /// 初始化，报表的上下文 ReportParamContext.
        /// </summary>
        private EAP.MetaInfo.ReportParamContext _reportCtx = null;

        /// <summary>
        /// 构造函数，传递三个参数
        /// </summary>
        /// <param name="orgMenuDto"></param>
        /// <param name="orgSysId"></param>
        /// <param name="orgMId"></param>
        public CreateReportOperate(EAP.MetaInfo.MenuInfoDTO orgMenuDto, string orgSysId, string orgMId)
            : base(orgMenuDto, orgSysId, orgMId)
        {
            // Runs after the base constructor, so PersistMenuDto already holds the cloned menu
            // that the context will reference.
            InitReportContext();
        }

        /// <summary>
        /// 获取单选框的值，如在菜单中设置了FavouriteFlag,则在菜单传递时，将该传递值（1，0）
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool GetCheckCtlValue(string name)
        {
            //覆盖“覆盖技控”的值，不传值
            if (!_orgMenuDto.Visibility)
                return true;
            string value = GetFieldValue(name);
            // A missing or empty field also counts as true.
            if (string.IsNullOrEmpty(value))
                return true;
            // bool.Parse accepts only "True" or "False" in any letter case. Any other text, such
            // as "1", throws a FormatException.
            return bool.Parse(value);
        }

        /// <summary>
        /// 给驻入报表的DTO赋值，从选中的菜单DOT取值，并创建新的RequestUrl,驻入特定的报表处理
        /// </summary>
        private void InitReportContext()
        {
            _reportCtx = new EAP.MetaInfo.ReportParamContext();
            _reportCtx.IsRptChart = GetCheckCtlValue("IsRptChart");
            _reportCtx.IsRptFilter = GetCheckCtlValue("IsRptFilter");
            _reportCtx.IsRptGroup = GetCheckCtlValue("IsRptGroup");
            _reportCtx.IsRptHorizon = GetCheckCtlValue("IsRptHorizon");
            //驻入报表的模块传递为IDE,可以保证IDE的菜单树的IDE下的子树会实时更新操作
            _reportCtx.ModuleCode = _orgSysId;
            _reportCtx.ReportType = GetEnumItem(GetFieldValue("idreporttype"));
            _reportCtx.ReportName = GetFieldValue("reportname");
            _reportCtx.MenuType = GetEnumItem(GetFieldValue("idmenutype"));
            _reportCtx.RptCopyFromType = GetEnumItem(GetFieldValue("idrptcopyfromtype"));
            _reportCtx.ReportSql = GetFieldValue("reportsql");
            _reportCtx.ReportCopyFrom = GetFieldValue("idreportcopyfrom");
            // Menudto refers to the same object as PersistMenuDto, so the RequestUrl set next
            // changes the DTO that CreateNewOperate later saves.
            _reportCtx.Menudto = PersistMenuDto;
            // For example, ReportName "SalesSum" gives
            // "BAPView/ReportWithSimpleSearch.aspx?ReportName=SalesSum". The name is appended as
            // it is.
            _reportCtx.Menudto.RequestUrl = "BAPView/ReportWithSimpleSearch.aspx?ReportName=" + _reportCtx.ReportName;
        }

        /// <summary>
        /// 数据合法性验证
        /// </summary>
        protected override void Check_New()
        {
            // Gathers every missing item before throwing. For example, with both report type and
            // name missing, errInfo is ",报表类型,报表名称", and the message becomes "请设置报表类型,报表名称".
            string errInfo = "";
            if (_reportCtx.ReportType == null)
                errInfo += ",报表类型";
            if (_reportCtx.RptCopyFromType == null)
                errInfo += ",数据源类型";
            else
            {
                //选择了第一项
                if (_reportCtx.RptCopyFromType.Code == "1")
                {
                    if (string.IsNullOrEmpty(_reportCtx.ReportCopyFrom))
                        errInfo += ",单据数据源";
                }
                else if (_reportCtx.RptCopyFromType.Code == "2")
                {
                    if (string.IsNullOrEmpty(_reportCtx.ReportSql))
                        errInfo += ",报表Sql ";
                }
            }

            if (string.IsNullOrEmpty(_reportCtx.ReportName))
                errInfo += ",报表名称";
            if (errInfo != "")
                throw new Exception("请设置" + errInfo.Trim(','));
        }

        /// <summary>
        /// 驻入报表新建的处理
        /// </summary>
        protected override void Create_New()
        {
            // Called only after the menu has been saved. An exception here makes the base class
            // delete that menu again.
            IProcessService service = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            service.CreateReport(_reportCtx);
        }


        /// <summary>
        /// 复制新建的验证处理，暂时不做任何校验
        /// </summary>
        protected override void Check_Copy()
        {
        }
        /// <summary>
        /// 复制新建的实现方法，暂时不做任何处理
        /// </summary>
        protected override void Create_Copy()
        {
        }
    }
}
