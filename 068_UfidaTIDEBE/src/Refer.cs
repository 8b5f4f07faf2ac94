/*
 * Manages reference (lookup) settings stored as RefSetDTO records, each tied to a column-set
 * solution by name and ID. Create and OnUpdating resolve SolutionID from SolutionName in
 * Eap_ColumnSetSolution before saving. SaveValidate copies display names from linked DTOs into the
 * flat name fields. CreateByDtoInfo builds and saves a new reference for an entity DTO after
 * creating its column solution, and CopyRefSetDTO clones an existing reference found by its data
 * source key; both report a failed save by returning null or false.
 */
using System;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MetaInfo.Enums;

namespace Ufida.T.IDE.BE
{
    public class Refer : BusinessEntityTemplate<RefSetDTO>
    {
        public Refer()
            : base()
        {
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }

        public override RefSetDTO Create(RefSetDTO dto)
        {
            string sql = "select id from Eap_ColumnSetSolution  where Name='{0}'";
            // Single quotes in the name are doubled, and a null name searches for an empty one.
            // The found ID overwrites SolutionID, so SolutionName decides the link rather than any
            // ID already set.
            sql = string.Format(sql, (dto.SolutionName ?? string.Empty).Replace("'", "''"));
            var session = DBSessionFactory.getDBSession();
            string id = session.findValue(sql).ToString();
            dto.SolutionID = id;
            Utility.ProcessCustomerDevelopFlag(dto);
            return base.Create(dto);
        }

        protected override void OnUpdating()
        {
            string sql = "select id from Eap_ColumnSetSolution  where Name='{0}'";
            sql = string.Format(sql, (DTO.SolutionName ?? string.Empty).Replace("'", "''"));
            var session = DBSessionFactory.getDBSession();
            // Same lookup as in Create, run before each update so that a changed solution name
            // re-links the record.
            string id = session.findValue(sql).ToString();
            DTO.SolutionID = id;
            Utility.ProcessCustomerDevelopFlag(DTO);
        }

        public void SaveValidate()
        {
            // Each name falls back to an empty string when its linked DTO is absent. DisplayType
            // is the enum item's code converted to a byte, so DisplayTypeEnum must be set.
            if (DTO.CategoryDataDTO != null)
                DTO.CategoryData = DTO.CategoryDataDTO.Name;
            else
                DTO.CategoryData = "";
            if (DTO.CategoryTreeDTO != null)
                DTO.CategoryTree = DTO.CategoryTreeDTO.Name;
            else
                DTO.CategoryTree = "";
            if (DTO.SolutionDTO != null)
                DTO.SolutionName = DTO.SolutionDTO.Name;
            else
                DTO.SolutionName = "";
            DTO.DisplayType = Convert.ToByte(DTO.DisplayTypeEnum.Code);
        }


        /// <summary>
        ///通过DTO的信息 来创建一个RefSetDTO参照 
        ///这个方法是被EntityDto的保存方法调用的
        /// </summary>
        public RefSetDTO CreateByDtoInfo(DTOObjDTO dto)
        {
            // Both dynamic fields must be present, since ToString is called on them directly.
            string menuCode = dto.GetDynamicFieldValue("menucode").ToString();
            string menuTitle = dto.GetDynamicFieldValue("menutitle").ToString();

            ColumnSetSolution c = new ColumnSetSolution();
            ColumnSetSolutionDTO solu = c.CreateRefColumnSolutuionByDtoInfo(dto);
            // Without a column solution no reference is built, and null is returned.
            if (solu == null)
                return null;

            RefSetDTO refSetdto = new RefSetDTO();
            refSetdto.ID = ObjectID.NewObjectID();
            refSetdto.CategoryDataID = dto.ID;
            refSetdto.CategoryData = dto.Name;  //分类数据源的名称，数据库中没有字段保存
            refSetdto.CategoryDataDTO = dto;
            // Names derive from the menu: title "Customer" with code "BA0101" gives the source
            // name "Customer参照", code BA0101 and key "RefBA0101".
            refSetdto.DataSourceName = menuTitle + "参照";
            refSetdto.Datasourcecode = menuCode;
            refSetdto.DataSourceKey = "Ref" + menuCode;

            refSetdto.SolutionDTO = solu;
            refSetdto.SolutionID = solu.ID;
            refSetdto.SolutionName = solu.Name;  //解决方案的名称，数据库中没有字段保存
            refSetdto.DisplayType = 1;

            refSetdto.ReturnFieldNames = "Code,Name";
            refSetdto.Status = DTOStatus.New;

            //看下是不是具有编码樹的！
            if (dto.GetDynamicFieldValue("archtypecode") != null &&
                dto.GetDynamicFieldValue("archtypecode").ToString() == "2")
            {
                refSetdto.RelationCodeField = "Id";
                refSetdto.TreeLevelIdField = "id";
                refSetdto.TreeLevelNameField = "Name";
                refSetdto.TreeLevelGradeField = "IdParent";
                refSetdto.CategoryTree = dto.Name;
                refSetdto.CategoryTreeID = dto.ID;
                IEnumService iEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                refSetdto.DisplayTypeEnum = iEnumService.getEnumItem("22F0330A-4931-4440-8208-0260C422EFA6") as EnumItem;
                refSetdto.TreeOneOrderByClause = dto.Name + ".Code asc";
                refSetdto.TreeTitle = dto.Title + "分类";
            }
            if (dto.GetDynamicFieldValue("menucode") != null)
            {
                // sysId is the first two characters of the menu code, so "BA0101" gives sysId BA;
                // the code therefore needs at least two characters.
                refSetdto.BaseArchiveUrl = String.Format("BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId={0}&mId={1}", menuCode.Substring(0, 2), menuCode);
            }
            try
            {
                NewDTOPersister newDtoPersister = new NewDTOPersister();
                newDtoPersister.SaveDto(refSetdto);
            }
            catch (Exception)
            {
                // A failed save is reported by returning null, the same result as a missing
                // solution.
                return null;
            }
            return refSetdto;
        }

        /// <summary>
        //通过DTO的信息 来复制一个RefSetDTO参照 
        //这个方法是被EntityDto的保存方法调用的
        /// </summary>
        public bool CopyRefSetDTO(ParamContext pc)
        {
            bool flag = false;
            DTOObjDTO dto = pc.Dtoobjdto;
            // The lookup key follows the same "Ref" prefix pattern, here built from the DTO name,
            // so Name "Customer" gives "RefCustomer".
            string DataSourceKey = "Ref" + dto.Name;
            RefSetDTO refSetdto = new RefSetDTO();
            DBSession session = DBSessionFactory.getDBSession();

            string strSql = " DataSourceKey = '" + DataSourceKey.Replace("'", "''") + "'";
            //复制的时候已经有了解决方案表和字段的数据，现在去解决方案表查询数据
            Ufida.T.EAP.Data.UFTable table = this.FindTable("", strSql);
            // If no match is found, nothing is saved and the method returns false; otherwise it
            // returns true unless the save throws.
            if (table.Count > 0)
            {
                // The copy gets a fresh ID and takes its category and data source codes from the
                // first matching row, while its display name comes from the current DTO's title.
                refSetdto.ID = ObjectID.NewObjectID();
                refSetdto.CategoryDataID = table[0]["CategoryDataID"];
                refSetdto.CategoryData = table[0]["CategoryData"].ToString();  //分类数据源的名称，数据库中没有字段保存

                refSetdto.CategoryDataDTO = dto;
                refSetdto.DataSourceName = dto.Title + "参照";
                refSetdto.Datasourcecode = table[0]["Datasourcecode"].ToString();
                refSetdto.DataSourceKey = table[0]["DataSourceKey"].ToString();
                refSetdto.DisplayType = 1;  //默认树型  
                refSetdto.ReturnFieldNames = "Code,Name";
                refSetdto.Status = DTOStatus.New;
            }
            else
                return false;
            try
            {
                NewDTOPersister newDtoPersister = new NewDTOPersister();
                newDtoPersister.SaveDto(refSetdto);
                flag = true;
            }
            catch (Exception)
            {
                return false;
            }
            return flag;
        }
    }
}
