/*
 * Business entity for data-object definitions and their property lists; it checks a definition
 * before it is created or updated. On create, Validate runs first and the object name is then
 * checked for uniqueness; Update also runs Validate before the base update. Validate rejects
 * duplicate property names, duplicate table field names, plain properties without a table field,
 * and DTO or DTOCollection properties without a target object.
 */
using System;
using System.Collections.Generic;
using Ufida.T.DI;

using Ufida.T.EAP.MetaDAL;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Bas;

using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.BusinessRule;

using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IDE.BE
{ 
    public class DTOObjBE : BusinessEntityTemplate<DTOObjDTO>
    {     
        protected override void Create()
        {
            Utility.ProcessCustomerDevelopFlag(this.DTO);

            base.Create();
        }

        protected override void OnCreating()
        {
            this.Validate();

            OqlCommand oql = new OqlCommand();
            oql.OPathStr = "name";
            try
            {
                // A duplicate name is detected either by a true result or by a PlatformException
                // coded DTOManage1003; any other PlatformException is caught and creation
                // continues.
                bool hasFind = new NewDTOPersister().CheckUnqueForCreate(this.DTO, oql);
                if (hasFind)
                    throw new BusinessException("DTO名称不允许重复！", new Exception("DTO名称不允许重复！"));
            }
            catch (PlatformException ex)
            {
                if (ex.ErrorCode == "DTOManage1003")
                    throw new BusinessException("DTO名称不允许重复！", new Exception("DTO名称不允许重复！"));
            }

            base.OnCreating();
        }

        protected override void Update()
        {
            this.Validate();

            base.Update();
        }
        
        protected override void Validate()
        {
            Dictionary<string, string> dircolset = new Dictionary<string, string>();
            Dictionary<string, string> fieldname = new Dictionary<string, string>();
            Dictionary<string, string> fieldcode = new Dictionary<string, string>();
            string duplicateNameMessage = "";
            foreach (DTOPropertyDTO pro in this.DTO.DTOPropertyDTOs)
            {
                // Only non-deleted properties take part in the duplicate checks; names are
                // compared lower-cased, so "Code" and "CODE" clash, and the exception from
                // Dictionary.Add on the repeat becomes a business error.
                if (pro.Status != DTOStatus.Deleted)
                {
                    try
                    {
                        dircolset.Add(pro.Name.ToLower(), "");
                    }
                    catch (Exception ex)
                    {
                        duplicateNameMessage = "字段名称不允许重复！存在重复名称：" + pro.Name ;
                        throw new BusinessException("字段名称不允许重复！", new Exception("字段名称不允许重复！"));
                        
                    }
                    try
                    {
                        // Table fields are checked for duplicates only on stored properties: those
                        // that are not DTO or DTOCollection, have DefineLevel other than 1 and
                        // have a non-null FieldName, compared lower-cased.
                        if (pro.Type != "DTO" && pro.Type != "DTOCollection" && pro.DefineLevel != 1 && pro.FieldName != null)
                        {
                            fieldcode.Add(pro.FieldName.ToLower(), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new BusinessException("表字段不允许重复！", new Exception("表字段不允许重复！"));

                    }
                }
                // This required-field check also applies to deleted properties, and a FieldName of
                // only spaces counts as empty.
                if (pro.Type != "DTO" && pro.Type != "DTOCollection" && pro.DefineLevel != 1)
                {
                    if (pro.FieldName == null || pro.FieldName.Trim().Length == 0)
                    {
                        throw new BusinessException("表字段不允许为空！",new Exception("表字段不允许为空！"));
                    }
                }
                // Reference properties of type DTO or DTOCollection must name a target object in
                // ToDTO.
                if (pro.Type == "DTO" || pro.Type == "DTOCollection")
                {
                    if (pro.ToDTO == null)
                    {
                        throw new BusinessException("关联DTO不允许为空！",new Exception("关联DTO不允许为空！"));
                    }
                }
            }
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, aggregateField);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }
    }
}
