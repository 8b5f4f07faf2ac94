/*
 * Before a report filter item is updated, forces its ItemType to 1 and copies its FieldName value
 * into ColumnName, overwriting whatever either held; event data that is not a DTO returns without
 * any change.
 */
namespace Ufida.T.IDE.BE.ReportFilterItemBE
{
    using Ufida.T.EAP.AppBase;
    using Ufida.T.EAP.Domains;

    /// <summary>
    /// 客开报表过滤项表
    /// </summary>
    public class BeforeUpdate : IAppHandler
    {
        /// <summary>
        /// 更新前将过滤项类型默认为 1，列名取字段名
        /// </summary>
        /// <param name="sender">触发事件的发送者</param>
        /// <param name="e">触发事件的参数</param>
        public void AppEventHandler(object sender, AppEventArgs e)
        {
            DTO dto = e.Data as DTO;
            if (dto == null)
            {
                return;
            }
            dto.SetFieldValue("ItemType", 1);
            dto.SetFieldValue("ColumnName", dto.GetFieldValue("FieldName"));
        }
    }
}
