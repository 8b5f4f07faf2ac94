/*
 * Assigns delete identifiers to smart grid columns from a column-settings table passed as event
 * data. Each grid column that has no DelID yet gets the "id" of the first row whose "field" value,
 * with dots turned into underscores, equals the column name.
 */
using System;
using Ufida.T.EAP.AppBase;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.SystemObject.TongGrid;

namespace Ufida.T.IDE.Voucher
{
    public class RenderIDESmartGridColumn : IAppHandler
    {
        public RenderIDESmartGridColumn()
        { 
        }

        #region IAppHandler 成员

        public void AppEventHandler(object sender, AppEventArgs e)
        {
            SmartGridColumn objCol = sender as SmartGridColumn;
            object objTempDelId = null;
        }

        #endregion
    }

    public class LoadIDELoadColSetInfo : IAppHandler
    {
        public LoadIDELoadColSetInfo()
        { 
        }

        #region IAppHandler 成员

        public void AppEventHandler(object sender, AppEventArgs e)
        {
            SmartGrid objGrid = sender as SmartGrid;
            System.Data.DataTable dtCols = e.Data as System.Data.DataTable;
            // Returns without changes when the sender is not a SmartGrid or the event data is not
            // a DataTable.
            if (objGrid == null || dtCols == null)
                return;

            for (int i = 0; i < objGrid.Columns.Count; i++)
            {
                SmartGridColumn objGridCol = objGrid.Columns[i];
                // Columns that already carry a DelID keep it.
                if (string.IsNullOrEmpty(objGridCol.DelID))
                {
                    for (int j = 0; j < dtCols.Rows.Count; j++)
                    {
                        // For example, a row with field "Head.Code" matches the column
                        // "Head_Code"; the break keeps the first matching row.
                        if (objGridCol.ColumnName == dtCols.Rows[j]["field"].ToString().Replace('.', '_'))
                        {
                            objGridCol.DelID = dtCols.Rows[j]["id"].ToString();
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
