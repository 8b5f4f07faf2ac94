/*
 * Backs the export solution list page. It adds its own script and a fixed page title, and passes
 * deletion straight to the base list controller.
 */
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.Attribute;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ExportMDSolutionList")]
    public class ExportMDSolutionListController : BaseInfoListController<IExportMDSolutionService, ExportMDSolutionDTO>
    {
        #region 界面元素初始化



        //导入Js文件
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // Adds ExportMDSolutionList.js after the scripts the base class registers.
            this.AddJsFile(this.ControllerConfigFolder + "../Js/ExportMDSolutionList.js");
        }

        #endregion

        #region 重写基类方式
        /// <summary>
        /// 删除导出数据包方案及子表数据
        /// </summary>
        /// <param name="dto">ExportMDSolutionDTO</param>
        public override void Delete(ExportMDSolutionDTO dto)
        {
            base.Delete(dto);
        }
        #endregion



        /// <summary>
        /// 页面名称
        /// </summary>
        protected override string PageTitle
        {
            // Fixed Chinese title for the list page.
            get { return "方案列表"; }
        }


    }
}
