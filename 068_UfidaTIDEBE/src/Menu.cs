/*
 * Stores menu entries that form a tree keyed by code. Each menu names its parent's code in
 * SupMenuID and carries a Grade depth, an InID path of codes joined by underscores, and an
 * EndGrade leaf flag. Create and Update compute Grade and InID from the parent found by
 * getSuperDTO, write the row with generated SQL, and then call OnCreated, which marks the parent
 * as no longer a leaf. Create and Update themselves call OnCreating or OnUpdating, which run
 * Validate and a code uniqueness query before the database is touched.
 */
using System;
using System.Collections;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.MetaInfo.Enums;

namespace Ufida.T.IDE.BE
{
    public class Menu : BusinessEntityTemplate<MenuInfoDTO>
    {
        public Menu()
            : base()
        {
        }

        protected override void Create() {
            OnCreating();
            DBSession session = DBSessionFactory.getDBSession();
            // A new menu has no children yet, so it starts as a leaf; OnCreated later clears its
            // parent's flag.
            base.DTO.EndGrade=true;
            MenuInfoDTO superDTO = getSuperDTO(base.DTO.SupMenuID);
            string superInID=null;
            if (superDTO != null) {
                superInID = superDTO.InID;
            }
            // Depth is one more than the parent's, or 0 when no parent is found. InID extends the
            // parent's path: a parent with InID "_01" and grade 0, plus Code "0102", gives
            // "_01_0102" at grade 1. With no parent row found, InID becomes SupMenuID + "_" +
            // Code, so a null SupMenuID gives "_0102".
            base.DTO.Grade = (superDTO == null ?0:superDTO.Grade + 1);
            base.DTO.InID = superInID == null ? base.DTO.SupMenuID + "_" + base.DTO.Code : superInID + "_" + base.DTO.Code;
            string sql = NewDTOSqlHelper.getCreateString(session, base.DTO, null, new OqlCommand());
            // The column named order is bracket-quoted because ORDER is a reserved SQL word.
            sql = sql.Replace(",order,", ",[order],");
            session.beginTransaction();
            try
            {
                session.executeNonQuery(sql);
            }
            finally
            {
                session.endTransaction();
            }
            OnCreated();

        }

        private MenuInfoDTO getSuperDTO(string superID) {
            // Looks up the parent by code, reading only inid and grade. A null code becomes an
            // empty string, and single quotes are doubled so the value stays inside the SQL
            // literal. The first match is returned, or null when there is none.
            IList supers=FindList("inid,grade"," code='"+(superID ?? string.Empty).Replace("'", "''")+"'");
            if (supers != null && supers.Count > 0) {
                return supers[0] as MenuInfoDTO;
            }
            return null;
        }

        protected override void Update()
        {
           
            OnUpdating();
            var session = DBSessionFactory.getDBSession();
            //1、COA-126243 当编辑快捷键时，设置为空
            if (!string.IsNullOrEmpty(base.DTO.ShortCut))  
              base.DTO.ShortCut = ""; 
            MenuInfoDTO superDTO = getSuperDTO(base.DTO.SupMenuID);
            // InID is rebuilt only when a parent code is set and the stored path is missing or
            // does not end with SupMenuID_Code, as after a change of parent; Grade is recomputed
            // on every update.
            if (!string.IsNullOrEmpty(base.DTO.SupMenuID) && (base.DTO.InID==null ||!base.DTO.InID.EndsWith(base.DTO.SupMenuID + "_" + base.DTO.Code)))   
            {
                string superInID=null;
                if (superDTO != null)
                {
                    superInID = superDTO.InID;
                }
                base.DTO.InID = superInID == null ? base.DTO.SupMenuID + "_" + base.DTO.Code : superInID + "_" + base.DTO.Code;
            }
            base.DTO.Grade=(superDTO==null?0: superDTO.Grade+1);
            string strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, base.DTO, false, null, null);
            if (strSql != null)
            {
                strSql = strSql.Replace(",order,", ",[order],");
                session.beginTransaction();
                try
                {
                    session.executeNonQuery(strSql);
                }
                finally
                {
                    session.endTransaction();
                }
                // OnCreated runs here too, so a newly chosen parent is marked as not being a leaf;
                // both hooks run only when an update statement was produced.
                OnCreated();
                OnUpdated();

            }
        }

        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, aggregateField);
        }

        protected override void OnCreating()
        {
            this.Validate();
            #region 菜单编码唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            cmd.OPathStr = "code";
            // Codes must be unique across all menus because getSuperDTO and OnCreated locate
            // parents by code; a duplicate raises a plain Exception.
            if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cmd))
            {
                throw new Exception("菜单编码不能重复");
            }
            #endregion
        }
        protected override void OnCreated() {

            if (!string.IsNullOrEmpty(base.DTO.SupMenuID)) {
                int totalCount=0;
                // The parent is found by its Code, its EndGrade is set to false, and it is saved
                // through the same generated-update path as Update. Nothing happens for a
                // top-level menu or when no parent row matches.
                MenuInfoDTO supMenu=FindFirst(ref totalCount, new MenuInfoDTO(), " Code='" + base.DTO.SupMenuID.Replace("'", "''") + "'", 0);
                if(supMenu!=null){
                    supMenu.EndGrade=false;
                    DBSession session = DBSessionFactory.getDBSession();
                    string strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, supMenu, false, null, null);
                    if (strSql != null)
                    {
                        strSql = strSql.Replace(",order,", ",[order],");
                        session.beginTransaction();
                        try
                        {
                            session.executeNonQuery(strSql);
                        }
                        finally
                        {
                            session.endTransaction();
                        }

                    }
                }
            }
        }

        protected override void OnUpdating()
        {
            this.Validate();
            #region 菜单编码唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            cmd.OPathStr = "code";
            if (new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cmd))
            {
                throw new Exception("菜单编码不能重复");
            }
            #endregion
        }

        protected override void Validate()
        {
            //菜单编码
            if (base.DTO.Code == null || base.DTO.Code.Trim().Length == 0)
            {
                throw new Exception("菜单编码不能为空，请重新输入！");
            }

            if (this.DTO.Code.Trim().Length > 50)
            {
                throw new Exception("菜单编码的长度不能超过50位，请重新输入！");
            }
            //菜单名称
            if (this.DTO.Name == null || this.DTO.Name.Trim().Length == 0)
            {
                throw new Exception("菜单名称不能为空，请重新输入！");
            }

            if (this.DTO.Name.Trim().Length > 100)
            {
                throw new Exception("菜单名称的长度不能超过100位，请重新输入！");
            }
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
    }
}
