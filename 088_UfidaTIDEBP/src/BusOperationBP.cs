/*
 * Business service for business-operation records. Create and update first point each toolbar
 * button event at its parent operation, delete runs a direct statement, and three helpers run SQL
 * text through a database session.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Util;
using Ufida.T.IDE.Impl;
using Ufida.T.Rbac.DTO;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 业务操作BP
    /// </summary>
    public class BusOperationBP : BusinessEntityBpBase<BusOperationBE, BusOperationDTO>, IBusOperationService
    {
        /// <summary>
        /// Sets each child event's Idbusoperation to the operation's ID string, so children saved
        /// with the parent reference it.
        /// </summary>
        private void InitData(BusOperationDTO dto)
        {
            foreach (ToolbarButtonEventDTO toolbarDto in dto.ToolbarButtonEventDTOs)
            {
                toolbarDto.Idbusoperation = dto.ID.ToString();
            }
        }

        public override void Create(BusOperationDTO dto)
        {
            InitData(dto);
            base.Create(dto);
        }

        public override void Update(BusOperationDTO dto)
        {
            InitData(dto);
            base.Update(dto);
        }

        public IList FindExportList()
        {
            return Be.FindList("", "");
        }

        /// <summary>
        /// Deletes the EAP_BusOperation row by id with a direct statement instead of the base
        /// delete; this method does not touch the toolbar button event rows.
        /// </summary>
        public override void Delete(BusOperationDTO dto)
        {
            DBSession conn = DBSessionFactory.getDBSession();
            conn.executeNonQuery("delete EAP_BusOperation where id='" + dto.ID.ToString() + "'");
        }

        public override BusOperationDTO Copy(BusOperationDTO dto)
        {
            BusOperationDTO newDto = base.Copy(dto);
            return newDto;
        }

        /// <summary>
        /// 操作数据库操作接口
        /// </summary>
        /// <param name="sqlText">根据sql
        /// 语句执行insert/update/delete</param>
        public int ExcuteNoneQuery(string sqlText)
        {
            // Each helper gets a session from DBSessionFactory per call and returns that session's
            // result unchanged.
            DBSession conn = DBSessionFactory.getDBSession();
            return conn.executeNonQuery(sqlText);
        }

        public DataTable FindDataTable(string sqlText)
        {
            DBSession conn = DBSessionFactory.getDBSession();
            return conn.findDataTable(sqlText);
        }

        public object FindValue(string sqlText)
        {
            DBSession conn = DBSessionFactory.getDBSession();
            return conn.findValue(sqlText);

        }//FindValue
    }
}
