/*
 * Reads and writes report carried items, stored as rows of Eap_ReportCarriedItem, and their
 * per-solution links in Eap_ReportUserCarriedItem. It builds SQL text with quotes doubled by
 * SqlText. FindById, GetList and Convert turn rows into CarriedItemInfo objects, while Update and
 * Delete write single rows by ID. Create attaches a new item to the public default solution that
 * shares the given solution's name and links it to the given solution; the delete paths remove
 * link rows before items. GetIsSearchCarriedItem, CheckExists and SetIsSearchCarriedItem test or
 * toggle an item for a report name through its public default solution.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.IDE.BP
{
    public class CarriedItemInfoBP :
        Ufida.T.BAP.BusinessApplication.Entity.BusinessEntityBpBase<Ufida.T.IDE.BE.CarriedItemInfoBE,    CarriedItemInfo
        >, Ufida.T.IDE.Interface.ICarriedItemInfo
    {

        public override CarriedItemInfo FindById(object id)
        {
            // A null or empty ID returns null without querying.
            if (id == null || string.IsNullOrEmpty(id.ToString()))
                return null;
            DBSession db = DBSessionFactory.getDBSession();
            string sql = string.Format("select * from Eap_ReportCarriedItem where [ID]='{0}'", SqlText(id.ToString()));
            System.Data.DataTable dt = db.findDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
                return null;
            // Only the first matching row is converted.
            CarriedItemInfo dto = Convert(dt.Rows[0]);
            return dto;
        }


        public override void Update(CarriedItemInfo dto)
        {
            // Writes only the display name, column, report name and the three flags; other columns
            // keep their stored values.
            string sql = "update Eap_ReportCarriedItem set [DisplayName]='" + SqlText(dto.DisplayName) + "',";
            sql += "[ColumnName]='" + SqlText(dto.ColumnName) + "',";
            sql += "[ReportName]='" + SqlText(dto.ReportName) + "',";
            // Booleans are concatenated through bool.ToString, giving 'True' or 'False', which
            // Convert reads back case-insensitively.
            sql += "[MustDisplay]='" + dto.MustDisplay + "',";
            sql += "[IsSystem]='" + dto.IsSystem + "',";
            sql += "[Display]='" + dto.Display + "' ";
            sql += " where [ID]='" + SqlText(dto.ID.ToString()) + "'";

            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery(sql);
        }

        /// <summary>
        /// Maps one row to a CarriedItemInfo, using "" for null text, 0 for null numbers and false
        /// for null flags. A flag is true only when its text lowercases to "true", so 'True' and
        /// 'TRUE' read as true while '1' reads as false. Numeric columns go through int.Parse, so
        /// non-integer text throws.
        /// </summary>
        private CarriedItemInfo Convert(System.Data.DataRow dr)
        {
            CarriedItemInfo dto = new CarriedItemInfo();
            dto.ID = dr["id"] != DBNull.Value ? dr["id"].ToString() : "";
            dto.Name = dr["name"] != DBNull.Value ? dr["name"].ToString() : "";
            dto.Code = dr["code"] != DBNull.Value ? dr["code"].ToString() : "";
            dto.ReportName = dr["ReportName"] != DBNull.Value ? dr["ReportName"].ToString() : "";
            dto.ItemType = dr["ItemType"] != DBNull.Value ? int.Parse(dr["ItemType"].ToString()) : 0;
            dto.ItemKey = dr["ItemKey"] != DBNull.Value ? dr["ItemKey"].ToString() : "";
            dto.Position = dr["Position"] != DBNull.Value ? int.Parse(dr["Position"].ToString()) : 0;
            dto.FilterItemID = dr["FilterItemID"] != DBNull.Value ? dr["FilterItemID"].ToString() : "";
            dto.IsSystem = dr["IsSystem"] != DBNull.Value ? dr["IsSystem"].ToString().ToLower() == "true" : false;
            dto.MustDisplay = dr["MustDisplay"] != DBNull.Value ? dr["MustDisplay"].ToString().ToLower() == "true" : false;
            dto.Display = dr["Display"] != DBNull.Value ? dr["Display"].ToString().ToLower() == "true" : false;
            dto.DisplayName = dr["DisplayName"] != DBNull.Value ? dr["DisplayName"].ToString() : "";
            dto.DisplayValue = dr["DisplayValue"] != DBNull.Value ? dr["DisplayValue"].ToString() : "";
            dto.ShowIndex = dr["ShowIndex"] != DBNull.Value ? int.Parse(dr["ShowIndex"].ToString()) : 0;
            dto.ColumnName = dr["ColumnName"] != DBNull.Value ? dr["ColumnName"].ToString() : "";
            dto.UpdatedBy = dr["UpdatedBy"] != DBNull.Value ? dr["UpdatedBy"].ToString() : "";
            dto.Ideap_reportsolution = dr["Ideap_reportsolution"] != DBNull.Value ? dr["Ideap_reportsolution"].ToString() : "";
            return dto;

        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        public void Delete(object id)
        {
            // ToString is called on id, so id must not be null.
            string sql = string.Format("delete from Eap_ReportCarriedItem where [ID]='{0}'", SqlText(id.ToString()));
            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery(sql);
        }


        /// <summary>
        /// 创建携带项,在UserCarriedItem中也会创建
        /// </summary>
        /// <param name="SolutionID">报表方案</param>
        /// <param name="columnName">携带项列名</param>
        /// <param name="displayName">携带项显示名称</param>
        /// <param name="display">是否显示</param>
        /// <param name="mustDisplay">是否必须显示</param>
        /// <param name="isSystem">是否为系统定义的携带项</param>
        public void Create(string SolutionID, string columnName, string displayName, bool display, bool mustDisplay, bool isSystem)
        {
            ReportSolutionBP bp = new ReportSolutionBP();
            // The given solution must exist; its name is then used to find the public default
            // solution.
            ReportSolution solution = bp.FindById(SolutionID);
            if (solution == null)
                throw new Exception("SolutionID 不存在");

            ReportUserCarriedItemDTO userCarriedItemDto = new ReportUserCarriedItemDTO();
            userCarriedItemDto.SolutionID = solution.ID;
            //找到公共默认
            ReportSolution psolution = bp.FindByNamePublicDefault(solution.Name);
            // The item is stored against the public default solution (its name and ID), while the
            // link row below keeps the caller's SolutionID.
            if (psolution == null)
                throw new Exception("不存在公共默认的报表：" + solution.Name);
            CarriedItemInfo carretiemInfoDto = new CarriedItemInfo();
            carretiemInfoDto.ID = Guid.NewGuid();
            carretiemInfoDto.ReportName = psolution.Name;
            carretiemInfoDto.Ideap_reportsolution = psolution.ID;
            carretiemInfoDto.DisplayName = displayName;
            carretiemInfoDto.ColumnName = columnName;
            carretiemInfoDto.Display = display;
            carretiemInfoDto.MustDisplay = mustDisplay;
            carretiemInfoDto.IsSystem = isSystem;
            // The inherited Create stores the item first, so its ID exists before the link row
            // refers to it.
            this.Create(carretiemInfoDto);


            ReportUserCarriedItemBP userCarriedItemBp = new ReportUserCarriedItemBP();

            userCarriedItemDto.CarriedItemID = carretiemInfoDto.ID;
            userCarriedItemDto.Display = carretiemInfoDto.Display;
            userCarriedItemDto.DisplayName = carretiemInfoDto.DisplayName;
            userCarriedItemDto.DisplayValue = carretiemInfoDto.DisplayValue;
            userCarriedItemDto.NameAlign = 2;
            userCarriedItemBp.Create(userCarriedItemDto);
        }

        /// <summary>
        /// 删除方案下所有的携带项
        /// </summary>
        public void Delete(string SolutionID, string columnName)
        {
            ReportUserCarriedItemBP userCarriedItemBp = new ReportUserCarriedItemBP();

            // GetList returns null rather than an empty list when nothing matches, hence the null
            // check.
            List<CarriedItemInfo> carriedItemList = GetList(SolutionID, columnName);
            if (carriedItemList == null)
                return;

            foreach (CarriedItemInfo info in carriedItemList)
            {
                // Link rows are removed first, then the item they point to.
                userCarriedItemBp.DeleteByCarriedItemID(info.ID);
                Delete(info.ID);
            }

        }

        /// <summary>
        /// 返回所有的携带项
        /// </summary>
        public List<CarriedItemInfo> GetList(string SolutionID, string columnName)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Selects items with the given column name that are linked to the solution through any
            // user carried-item row.
            string sql = string.Format(@"
select * from Eap_ReportCarriedItem where id in (
select CarriedItemID from Eap_ReportUserCarriedItem where SolutionID='{0}')
and ColumnName='{1}'", SqlText(SolutionID), SqlText(columnName));
            System.Data.DataTable dt = db.findDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
                return null;
            List<CarriedItemInfo> list = new List<CarriedItemInfo>();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                list.Add(Convert(dr));
            }


            return list;
        }

        /// <summary>
        /// 是否为默认和签核显示的列
        /// </summary>
        public bool GetIsSearchCarriedItem(string ReportName, string ColumnName, string DisplayName)
        {
            // Requires a public default solution with this report name; without one the result is
            // false.
            string sql = string.Format(" select [id] from eap_reportsolution where name ='{0}' and isDefault=1 and isPublic=1", SqlText(ReportName));
            DBSession db = DBSessionFactory.getDBSession();
            object solutionId = db.findValue(sql);
            if (solutionId == null)
                return false;

            // The item check matches report, column and display name and does not filter on the
            // solution found above.
            sql = string.Format("select 1 from Eap_ReportCarriedItem where ReportName='{0}' and ColumnName='{1}' and DisplayName='{2}'",
              SqlText(ReportName), SqlText(ColumnName), SqlText(DisplayName));
            object obj = db.findValue(sql);
            return obj != null;
        }

        public void SetIsSearchCarriedItem(string ReportName, string ColumnName, string DisplayName, bool isDelete)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Delete mode ignores DisplayName: one batch removes the link rows and then the items
            // for this report and column.
            if (isDelete)
            {
                //删除携带项
                string sql = string.Format(@"
                delete from Eap_ReportUserCarriedItem where CarriedItemID in( select id from Eap_ReportCarriedItem where ReportName='{0}' and ColumnName='{1}') 
                delete from Eap_ReportCarriedItem where ReportName='{0}' and ColumnName='{1}'
                ", SqlText(ReportName), SqlText(ColumnName));
                db.execute(sql);
            }
            else
            {
                // Add mode does nothing when an item with the same report, column and display name
                // already exists.
                if (this.GetIsSearchCarriedItem(ReportName, ColumnName, DisplayName))
                {
                    return;
                }

                string sql = string.Format(" select [id] from eap_reportsolution where name ='{0}' and isDefault=1 and isPublic=1", SqlText(ReportName));
                object solutionId = db.findValue(sql);
                if (solutionId == null)
                    return;
                // Creates a displayed, must-display, non-system item; Create resolves the public
                // default again from this solution's name.
                this.Create(solutionId.ToString(), ColumnName, DisplayName, true, true, false);
            }

        }

        public bool CheckExists(string reportName, string columnName)
        {
            // Unlike GetIsSearchCarriedItem, this check ignores the display name and requires the
            // item to belong to the public default solution found here.
            string sql = string.Format(" select [id] from eap_reportsolution where name ='{0}' and isDefault=1 and isPublic=1", SqlText(reportName));
            DBSession db = DBSessionFactory.getDBSession();
            object solutionId = db.findValue(sql);
            if (solutionId == null)
                return false;

            sql = string.Format("select 1 from Eap_ReportCarriedItem where ReportName='{0}' and ColumnName='{1}'  and Ideap_reportsolution='{2}'",
              SqlText(reportName), SqlText(columnName), SqlText(solutionId.ToString()));
            object obj = db.findValue(sql);
            return obj != null;

        }
    }
}
