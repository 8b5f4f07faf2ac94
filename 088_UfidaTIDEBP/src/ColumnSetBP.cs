/*
 * Serves column-set metadata: a query over the package-and-DTO tree, DTO generation and deletion
 * through the ColumnSet entity, and adding, updating and deleting column-set entries. Each entry
 * operation builds a manager for either a label control or a table column. The managers' shared
 * base constructor first loads the column-set solution by name and throws when none is found; the
 * chosen Add, Update or Delete is called afterwards.
 */
using System;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.IDE.BE;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.BP
{
    public class ColumnSetBP
        : BusinessEntityBpBase<ColumnSet, ColumnSetDTO>, IColumnSetService
    {

        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            //1：包        0：dto
            string sql = "";
            DBSession db = DBSessionFactory.getDBSession();
            // With no parent code, the filter 1=1 matches every package; otherwise it selects
            // packages whose idParent equals the code, with quotes doubled.
            if (string.IsNullOrEmpty(parentCode))
                sql = " 1=1 ";
            else
                sql = "idParent='" + parentCode.Replace("'", "''") + "'";

            // The same filter fills both {1} slots, so the result lists the matching packages and
            // the DTOs whose package matches; union also drops duplicate rows.
            string sql1 = "select ID,Name,title, 1 as EndGrade from eap_package p where {1} union select id,Name,title,0 from eap_DTO d where IDPackage in (select ID from eap_package p where {1} )";


            return db.findTable(string.Format(sql1, string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, sql));

        }



        public void CreateByDtoInfo(DTOObjDTO dto)
        {
        }

        public bool Copy(ParamContext pc)
        {
            bool result = false;

            return result;
        }



        public void AddColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo)
        {
            // Construction loads the solution and throws before Add runs if the name matches none.
            ColumnSetAUDManage audManage = new AUDManageByLabelControlInfo(columnSetName, relationDetailName, fieldInfo);
            audManage.Add();
        }

        public void UpdateColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo)
        {
            ColumnSetAUDManage audManage = new AUDManageByLabelControlInfo(columnSetName, relationDetailName, fieldInfo);
            audManage.Update();
        }

        public void DeleteColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo)
        {
            ColumnSetAUDManage audManage = new AUDManageByLabelControlInfo(columnSetName, relationDetailName, fieldInfo);
            audManage.Delete();
        }

        /// <summary>
        /// Same flow as the label-control overloads, but driven by a table column and without a
        /// relation detail name.
        /// </summary>
        public void AddColumnSetInfo(string columnSetName, TableColumnInfo columnInfo)
        {
            ColumnSetAUDManage audManage = new AUDManageByTableColumnInfo(columnSetName, columnInfo);
            audManage.Add();
        }

        public void UpdateColumnSetInfo(string columnSetName, TableColumnInfo columnInfo)
        {
            ColumnSetAUDManage audManage = new AUDManageByTableColumnInfo(columnSetName, columnInfo);
            audManage.Update();
        }

        public void DeleteColumnSetInfo(string columnSetName, TableColumnInfo columnInfo)
        {
            ColumnSetAUDManage audManage = new AUDManageByTableColumnInfo(columnSetName, columnInfo);
            audManage.Delete();
        }
        public ColumnSetDTO GenerateDTO(DTOPropertyDTO propertyDto)
        {
            ColumnSet be = new ColumnSet();
            return be.GenerateDTO(propertyDto);
        }

        public void Delete(string id)
        {
            ColumnSet be = new ColumnSet();
            // If FindById yields null, setting Status throws before anything is deleted.
            ColumnSetDTO dto = be.FindById(id);
            dto.Status = Ufida.T.EAP.Domains.DTOStatus.Deleted;
            be.Delete(dto);
        }
    }
    /// <summary>
    /// Base for the entry managers: holds the solution found by name and a ColumnSetBP for
    /// subclasses to use.
    /// </summary>
    abstract class ColumnSetAUDManage
    {
        public ColumnSetSolutionDTO _solutionDto = null;
        public ColumnSetBP bp = new ColumnSetBP();

        /// <summary>
        /// This is the only constructor, so every subclass must chain to it, and no manager exists
        /// without a loaded solution.
        /// </summary>
        public ColumnSetAUDManage(string columnSetName)
        {
            this._solutionDto = GetColumnSetSolutionDto(columnSetName);
            if (this._solutionDto == null)
                throw new Exception("根据ColumnSetName：" + columnSetName + " 没有找到对应的ColumnSetSolutionDTO");
        }
        public abstract void Add();
        public abstract void Update();
        public abstract void Delete();

        #region private function
        private ColumnSetSolutionDTO GetColumnSetSolutionDto(string columnSetName)
        {
            IColumnSetSolutionService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
            int recordCount = 0;
            // Takes the first solution whose name equals columnSetName, with quotes doubled.
            return service.FindFirst(ref recordCount, new ColumnSetSolutionDTO(), " name='" + SqlText(columnSetName) + "'");
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }



        #endregion

    }

}
