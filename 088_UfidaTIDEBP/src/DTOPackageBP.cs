/*
 * Business logic for entity packages, which form a tree through IdParent. Create, Update and
 * Delete wrap the base operations. Before saving, Create derives the path InID and marks the new
 * package as a leaf. After each base write, the affected parent's IsEndNode flag is recomputed by
 * counting its stored children, so these hooks must run after the base call. FindTableByParent and
 * FindDTOTableByParent return one tree level at a time, and the second mixes packages with DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BP
{
    //实体包BP
    public class DTOPackageBP : BusinessEntityBpBase<DTOPackageBE, DTOPackageDTO>, IDTOPackageService
    {

        /// <summary>
        /// 处理父实体包属性
        /// </summary>
        private void ManageParentAttribute(DTOPackageDTO parnetDto)
        {
            // A parent's IsEndNode is derived rather than set by callers: it is true exactly when
            // no package names it as idparent at the time of the query.
            NewDTOPersister persister = new NewDTOPersister();
            if (parnetDto != null)
            {
                // Reads the children currently stored, so the caller's change must already be
                // saved.
                IList returnValue = FindList("DTOPackageDTO.idparent='" + parnetDto.ID.ToString() + "'");
                if (returnValue.Count > 0)
                {
                    //存在孩子节点，则设为非叶子节点
                    parnetDto.IsEndNode = false;
                }
                else
                {
                    //不存在孩子节点，则设为叶子节点
                    parnetDto.IsEndNode = true;
                }
                persister.Update(parnetDto);
            }
        }

        /// <summary>
        /// 当实体包新建时
        /// </summary>
        private void Created(DTOPackageDTO PackageDTO)
        {
            if (PackageDTO != null)
            {
                if (PackageDTO.IdParent != null)
                {
                    // The parent is reloaded so that its flag is recomputed from stored data and
                    // written back whole.
                    DTOPackageDTO parnetDto = this.FindById(PackageDTO.IdParent);
                    ManageParentAttribute(parnetDto);
                }
            }
        }

        /// <summary>
        /// 当实体包修改时
        /// </summary>
        private void Updated(DTOPackageDTO PackageDTO, DTOPackageDTO oldParent)
        {
            if (PackageDTO != null)
            {
                if (PackageDTO.IdParent != null)
                {
                    // Update loads the old parent before the base write; comparing it with the
                    // dto's Parent decides whether the package has moved.
                    if (oldParent != null)
                    {
                        //原父实体包不为空，则判断新父实体包和原父实体包是否相同,不同则处理
                        if (!oldParent.Equals(PackageDTO.Parent))
                        {
                            // On a move both ends change: the old parent may have lost its last
                            // child, and the new one gains a child.
                            this.ManageParentAttribute(oldParent);
                            DTOPackageDTO parnetDto = this.FindById(PackageDTO.IdParent);
                            this.ManageParentAttribute(parnetDto);
                        }
                    }
                    else
                    {
                        //原父实体包为空，直接处理新父实体包
                        DTOPackageDTO parnetDto = this.FindById(PackageDTO.IdParent);
                        this.ManageParentAttribute(parnetDto);
                    }
                }
                else if (oldParent != null)
                {
                    //新父实体包为空，则需要处理原父实体包
                    this.ManageParentAttribute(oldParent);
                }
                if (!PackageDTO.IsEndNode)
                {
                    //存在孩子节点
                    IList returnValue = FindList("DTOPackageDTO.idparent='" + PackageDTO.ID.ToString() + "'");

                }
            }
        }

        /// <summary>
        /// 当实体包删除时
        /// </summary>
        private void Deleted(DTOPackageDTO PackageDTO)
        {
            if (PackageDTO != null)
            {
                if (PackageDTO.IdParent != null)
                {
                    // Runs after base.Delete, so the deleted package no longer counts and its
                    // parent becomes a leaf if it was the only child.
                    DTOPackageDTO parnetDto = this.FindById(PackageDTO.IdParent);
                    ManageParentAttribute(parnetDto);
                }
            }
        }

        public Ufida.T.EAP.Data.UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string whereString = "";
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // An empty parentCode selects the top level; otherwise parentCode has its quotes
            // doubled and is matched against idparent.
            if (string.IsNullOrEmpty(parentCode))
                whereString = " idparent IS NULL ";
            else
                whereString = "idparent='" + parentCode.Replace("'", "''") + "'";
            // selectedFields goes into the select list unchanged; null or empty means all columns.
            return session.findTable(string.Format("select {0} from eap_package where {1} order by [name]",
                    string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, whereString));
        }

        public Ufida.T.EAP.Data.UFTable FindDTOTableByParent(string selectedFields, string parentCode)
        {
            // Packages get IsEndNode 0 and DTOs get 1, with a DTO's IDPackage in the parent role,
            // so one query lists both the child packages and the DTOs of a package, and DTOs are
            // always leaves.
            string tableName = @" (SELECT ID,Name,title,0 IsEndNode,idParent FROM eap_package UNION select id,Name,title,1 IsEndNode,IDPackage AS idParent from eap_DTO) T ";
            string whereString = "";
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            if (string.IsNullOrEmpty(parentCode))
                whereString = " idparent IS NULL ";
            else
                whereString = "idparent='" + parentCode.Replace("'", "''") + "'";
            return session.findTable(string.Format("select DISTINCT {0} from " + tableName + " where {1} order by [name]",
                    string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, whereString));
        }

        public System.Collections.IList FindList(string whereOql)
        {
            // Delegates to the base two-argument overload with an empty first argument.
            return FindList("", whereOql);
        }

        public override void Create(DTOPackageDTO dto)
        {
            string inID = "";
            // The parent is loaded when only its ID is set, because its InID is needed.
            if (dto.IdParent != null && dto.Parent == null)
            {
                dto.Parent = FindById(dto.IdParent);
            }
            if (dto.IdParent != null && dto.Parent != null)
            {
                inID = dto.Parent.InID.ToString();
            }

            // E.g. a parent with InID "A_B" and a new package with ID "C" give "A_B_C"; a
            // top-level package, or one whose parent is not found, gets just "C".
            if (inID != "")
            {
                inID = inID + "_" + dto.ID.ToString();
            }
            else
            {
                inID = dto.ID.ToString();
            }

            dto.InID = inID;
            // A new package has no children yet, so it starts as a leaf.
            dto.IsEndNode = true;
            base.Create(dto);
            // Must follow base.Create so that the parent's child count includes the new package.
            Created(dto);
        }

        public override void Update(DTOPackageDTO dto)
        {
            // Both reads come before base.Update, because afterwards the stored record already
            // shows the new parent.
            DTOPackageDTO oldDto = FindById(dto.ID.ToString());
            DTOPackageDTO oldParent = (oldDto != null && oldDto.IdParent != null) ? FindById(oldDto.IdParent) : null;
            base.Update(dto);
            Updated(dto, oldParent);
        }

        public override void Delete(DTOPackageDTO dto)
        {
            base.Delete(dto);
            // The parent's flag is recomputed only after the row is gone.
            Deleted(dto);
        }
    }
}
