/*
 * Reads, updates and deletes rows of the Eap_ReportUserCarriedItem table as
 * ReportUserCarriedItemDTO objects, adding hand-built SQL to the generic entity base. Lookups go
 * either through the base FindList filter or through a direct select whose first row Convert maps
 * into a DTO. Every text value placed in SQL first passes through SqlText, and each write runs at
 * once on a session taken from DBSessionFactory.
 */
namespace Ufida.T.IDE.BP
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Ufida.T.BAP.BusinessApplication;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.IDE.Interface;

    public class ReportUserCarriedItemBP : BusinessEntityBpBase<Ufida.T.IDE.BE.ReportUserCarriedItemBE, ReportUserCarriedItemDTO>, IReportUserCarriedItemService
    {
        public ReportUserCarriedItemDTO FindByCarriedItemID(string CarriedItemID)
        {
            // Only the first match is returned, so the filter acts as a lookup by CarriedItemID;
            // with no rows the result stays null.
            IList list = this.FindList("ID,SolutionID,CarriedItemID,DIsplay,DisplayName,DisplayValue,ShowIndex,NameAlign", "CarriedItemID='" + SqlText(CarriedItemID) + "' ");
            ReportUserCarriedItemDTO dto = null;
            if (list.Count > 0)
            {
                dto = (ReportUserCarriedItemDTO)list[0];
            }
            return dto;
        }

        public override void Update(ReportUserCarriedItemDTO dto)
        {
            // Only DisplayName, DisplayValue, CarriedItemID and Display are written, so other
            // columns keep their stored values; the row is matched by ID.
            string str = "update Eap_ReportUserCarriedItem set [DisplayName]='" + SqlText(dto.DisplayName) + "',";
            str = str + "[DisplayValue]='" + SqlText(dto.DisplayValue) + "',";
            str = str + "[CarriedItemID]='" + SqlText(dto.CarriedItemID) + "',";
            // A bool prints as True or False, which Convert reads back by lowercasing it and
            // comparing with true.
            str = str + "[Display]='" + dto.Display.ToString() + "' ";
            str = str + " where [ID]='" + SqlText(dto.ID.ToString()) + "'";
            DBSession dBSession = DBSessionFactory.getDBSession();
            dBSession.executeNonQuery(str);
        }

        public override ReportUserCarriedItemDTO FindById(object id)
        {
            // A null or empty id returns null without querying the database.
            if ((id != null) && !string.IsNullOrEmpty(id.ToString()))
            {
                DBSession dBSession = DBSessionFactory.getDBSession();
                string sqltxt = string.Format("select * from Eap_ReportUserCarriedItem where [ID]='{0}'", SqlText(id.ToString()));
                DataTable table = dBSession.findDataTable(sqltxt);
                // When no row matches, null is returned rather than an empty DTO.
                if ((table != null) && (table.Rows.Count != 0))
                {
                    ReportUserCarriedItemDTO dto = this.Convert(table.Rows[0]);
                    return dto;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Maps one row by column name and turns DBNull into an empty string, 0 or false; int.Parse
        /// throws if NameAlign or ShowIndex holds non-integer text.
        /// </summary>
        private ReportUserCarriedItemDTO Convert(DataRow dr)
        {
            ReportUserCarriedItemDTO dto = new ReportUserCarriedItemDTO();
            dto.ID = (dr["id"] != DBNull.Value) ? dr["id"].ToString() : "";
            dto.Name = (dr["name"] != DBNull.Value) ? dr["name"].ToString() : "";
            dto.Code = (dr["code"] != DBNull.Value) ? dr["code"].ToString() : "";
            dto.SolutionID = (dr["SolutionID"] != DBNull.Value) ? dr["SolutionID"].ToString() : "";
            dto.CarriedItemID = (dr["CarriedItemID"] != DBNull.Value) ? dr["CarriedItemID"].ToString() : "";
            dto.NameAlign = (dr["NameAlign"] != DBNull.Value) ? int.Parse(dr["NameAlign"].ToString()) : 0;
            dto.Display = (dr["Display"] != DBNull.Value) ? (dr["Display"].ToString().ToLower() == "true") : false;
            dto.DisplayName = (dr["DisplayName"] != DBNull.Value) ? dr["DisplayName"].ToString() : "";
            dto.DisplayValue = (dr["DisplayValue"] != DBNull.Value) ? dr["DisplayValue"].ToString() : "";
            dto.ShowIndex = (dr["ShowIndex"] != DBNull.Value) ? int.Parse(dr["ShowIndex"].ToString()) : 0;
            dto.UpdatedBy = (dr["UpdatedBy"] != DBNull.Value) ? dr["UpdatedBy"].ToString() : "";
            return dto;
        }

        public void Delete(object id)
        {
            string sqlText = string.Format("delete from Eap_ReportUserCarriedItem where [ID]='{0}'", SqlText(id.ToString()));
            DBSession dBSession = DBSessionFactory.getDBSession();
            dBSession.executeNonQuery(sqlText);
        }

        /// <summary>
        /// Removes every row that has this CarriedItemID, not just one.
        /// </summary>
        public void DeleteByCarriedItemID(object CarriedItemid)
        {
            string sqlText = string.Format("delete from Eap_ReportUserCarriedItem where [CarriedItemID]='{0}'", SqlText(CarriedItemid.ToString()));
            DBSession dBSession = DBSessionFactory.getDBSession();
            dBSession.executeNonQuery(sqlText);
        }

        /// <summary>
        /// Null becomes an empty string; otherwise each single quote is doubled so the text fits
        /// inside a quoted SQL literal, for example O'Brien becomes O''Brien.
        /// </summary>
        private static string SqlText(object value)
        {
            if (value == null)
            {
                return "";
            }
            return value.ToString().Replace("'", "''");
        }
    }
}
