/*
 * Guards the creation, update and deletion of DTO packages, which form a parent/child tree through
 * IdParent. Each new instance first repairs the IsEndNode leaf flag across the whole package table
 * when any row lacks it, and OnDeleting later relies on that flag. Validate checks the name, title
 * and namespace text. OnCreating and OnUpdating call it and then query for duplicate names, and
 * for duplicate titles under the same parent, turning any duplicate into a BusinessException.
 * OnUpdating also refuses a package that is set as its own parent.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MetaInfo.Enums;

namespace Ufida.T.IDE.BE
{
    public class DTOPackageBE : BusinessEntityTemplate<DTOPackageDTO>
    {
        public DTOPackageBE()
        {
            // Runs on every construction, so the leaf flags are fixed before any rule below reads
            // them.
            this.InitPackageEndNode();
        }

        private void InitPackageEndNode()
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Only rows with a null IsEndNode trigger the rebuild, but the rebuild then rewrites
            // every row; when all rows already have a value the table is left alone.
            string strSql = "select 1 from eap_package where IsEndNode is null";
            Ufida.T.EAP.Data.UFTable table = dbSession.findTable(strSql);
            if (table.Count > 0)
            {
                // The two updates must run in this order: first every package is marked a leaf,
                // then each one that appears as some row's idParent is reset to 0. For example,
                // with A as the parent of B, A ends at 0 and B at 1.
                strSql = "update eap_package set IsEndNode = 1";
                DBSessionFactory.getDBSession().executeNonQuery(strSql);
                strSql = "update eap_package set IsEndNode = 0 where id in (select idParent from eap_package where idParent is not null)";
                DBSessionFactory.getDBSession().executeNonQuery(strSql);
            }
        }

        protected override void Validate()
        {
            // Base validation runs first; the checks below all work on trimmed text, so
            // surrounding spaces neither count toward a length limit nor let a blank value pass.
            base.Validate();
            #region DTO包属性验证
            //DTO包名称
            if (this.DTO.Name == null || this.DTO.Name.Trim().Length == 0)
            {
                throw new BusinessException("DTO名称不允许为空！", new Exception("DTO名称不允许为空！"));
            }

            if (this.DTO.Name.Trim().Length > 50)
            {
                throw new BusinessException("DTO名称长度不超过50！", new Exception("DTO名称长度不超过50！"));
            }

            // Both the half-width ';' and the full-width '；' semicolon are refused in the name.
            if (this.DTO.Name.Trim().Contains(";"))
            {
                throw new BusinessException("DTO名称不允许包含半角分号！", new Exception("DTO名称不允许包含半角分号！"));
            }

            if (this.DTO.Name.Trim().Contains("；"))
            {
                throw new BusinessException("DTO名称不允许包含全角分号！", new Exception("DTO名称不允许包含全角分号！"));
            }
            //DTO包标题
            if (this.DTO.Title == null || this.DTO.Title.Trim().Length == 0)
            {
                throw new BusinessException("DTO包标题不允许为空！",new Exception("DTO包标题不允许为空！"));
            }
            if(this.DTO.Title.Trim().Length >100)
            {
                throw new BusinessException("DTO包标题长度不超过100！",new Exception("DTO包标题长度不超过100！"));
            }
            //命名空间
            if (this.DTO.Ns == null || this.DTO.Ns.Trim().Length == 0)
            {
                throw new BusinessException("命名空间不允许为空！", new Exception("命名空间不允许为空！"));
            }
            if(this.DTO.Ns.Trim().Length >100)
            {
                throw new BusinessException("命名空间长度不超过100!", new Exception("命名空间长度不超过100!"));
            }


            string Path = "";
            //从底层往上排序级次
            DTOPackageDTO dtoPack = this.DTO as DTOPackageDTO;
            DTOPackageDTO superpack = null;
            // The parent package is loaded by IdParent only when the DTO carries a Parent object.
            if (dtoPack.Parent != null)
                superpack = FindById(dtoPack.IdParent) as DTOPackageDTO;
            if ("" != Path)
            {
                Path = Path + "_" + this.DTO.ID;
            }
            else {
                Path = this.DTO.ID.ToString();
            }
            // The path is split on '_', and more than 15 segments, meaning more than 15 levels,
            // raises a BusinessException.
            string[] ss = Path.Split('_');
            if (ss.Length > 15)
            {
                throw new BusinessException("分类级次最大限制为15级", new Exception("分类级次最大限制为15级"));
            }
            #endregion
            // The customer-development flag is processed only after every check has passed.
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
        protected override void OnCreating()
        {
            // Validation runs before the uniqueness queries, so a malformed name or title fails
            // before any lookup is made.
            this.Validate();
            #region 包名唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            try
            {
                cmd.OPathStr = "name";
                // A true result from the persister means another package already uses this name. A
                // PlatformException with code DTOManage1003 is read the same way; any other
                // PlatformException is caught, and the next check runs.
                if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cmd))
                    throw new BusinessException("DTO包名不允许重复！", new Exception("DTO包名不允许重复！"));
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003")
                    throw new BusinessException("DTO包名不允许重复！", new Exception("DTO包名不允许重复！"));
            }
            #endregion
            #region 表名(包标题)
            // The same command object is reused with a new path. The title must be unique only
            // among packages that share the same idParent, so siblings cannot share a title while
            // packages under different parents can.
            cmd.OPathStr = "idParent,Title";
            try
            {
                if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cmd))
                    throw new BusinessException("DTO包标题不允许重复！", new Exception("DTO包标题不允许重复！"));
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003")
                    throw new BusinessException("DTO包标题不允许重复！", new Exception("DTO包标题不允许重复！"));
            }
            #endregion
            base.OnCreating();
        }

        protected override void OnUpdating()
        {
            this.Validate();
            #region 包名唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            try
            {
                cmd.OPathStr = "name";
                // Same checks as on create, but the update variant of the uniqueness query is
                // used.
                if (new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cmd))
                    throw new BusinessException("DTO包名不允许重复！", new Exception("DTO包名不允许重复！"));
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003")
                    throw new BusinessException("DTO包名不允许重复！", new Exception("DTO包名不允许重复！"));
            }
            #endregion
            #region 表名(包标题)
            cmd.OPathStr = "idParent,title";
            try
            {
                if (new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cmd))
                    throw new BusinessException("DTO包标题不允许重复！", new Exception("DTO包标题不允许重复！"));
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003")
                    throw new BusinessException("DTO包标题不允许重复！", new Exception("DTO包标题不允许重复！"));
            }
            #endregion
            //自己不能设为自己的上级
            if (this.DTO.Parent!=null)
            {
                // IDs are compared as strings, so a package whose Parent carries its own ID is
                // refused.
                if (((DTOPackageDTO)this.DTO.Parent).ID.ToString() == this.DTO.ID.ToString())
                {
                    throw new BusinessException("自己不能设为自己的上级！", new Exception("自己不能设为自己的上级！"));
                }
            }
        }

        protected override void OnDeleting()
        {
            string epn = string.Empty;
            // A package that CheckRef reports as still referenced cannot be deleted.
            if (new NewDTOPersister().CheckRef(out epn, this.DTO))
            {
                throw new BusinessException("已使用的记录:包名为" + this.DTO.Name + "不允许删除！", new Exception("已使用的记录:包名为" + this.DTO.Name + "不允许删除！"));
            }
            // IsEndNode false means the package still has children, a value kept current by
            // InitPackageEndNode, so only leaf packages can be deleted.
            if (this.DTO.IsEndNode == false)
            {
                throw new BusinessException("所属下级中存在被引用分类，不能删除！",new Exception("所属下级中存在被引用分类，不能删除！"));
            }
            Utility.ProcessCustomerDevelopFlag(DTO);

        }
    }
}
