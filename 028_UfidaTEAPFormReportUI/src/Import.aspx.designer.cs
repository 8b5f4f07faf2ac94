namespace Ufida.T.EAP.FormReport.UI
{
    public partial class FormReport_Import
    {
        /// <summary>提示信息</summary>
        protected global::System.Web.UI.WebControls.Label Label1;

        /// <summary>导入按钮</summary>
        protected global::System.Web.UI.WebControls.Button Button1;

        /// <summary>上传文件</summary>
        protected global::System.Web.UI.WebControls.FileUpload UploadTemplate;
    }
}
