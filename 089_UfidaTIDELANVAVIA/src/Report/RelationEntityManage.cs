/*
 * Saves a report relation-entity record that is built from the DTO passed in. The constructor
 * loads the records already stored under the same report name into `_lst`, once. `Save` first
 * copies the report template from the report solution with that name onto the DTO, then branches
 * on the entity type code. A main entity is created directly as a "from" entity. A relation entity
 * is cloned once for each selected main-entity name, linked to that main entity's entity name and
 * union section, and created unless `_lst` already holds an equivalent record. `_lst` is loaded
 * only in the constructor, so records created by `Save` are not part of later lookups on the same
 * instance.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;

namespace Ufida.T.IDE.LANVAVIA.Report
{
    /// <summary>
    /// 关系实体管理器。 用于保存（包括：主实体自动保存功能）
    /// </summary>
    class RelationEntityManage
    {
        public ReportRelationEntityDTO PersistedDTO
        {
            get { return _orgDto; }
        }

        /// <summary>
        /// The caller's DTO. `Save` changes it in place (template, JoinType, IsMainEntity,
        /// UnionSection), so `PersistedDTO` shows those values afterwards.
        /// </summary>
        private ReportRelationEntityDTO _orgDto = null;
        /// <summary>
        /// Resolved when the instance is created. It serves both the lookup in the constructor and
        /// every `Create` call.
        /// </summary>
        private IReportRelationEntityService svc = ServiceFactory.getService(typeof(IReportRelationEntityService)) as IReportRelationEntityService;

        /// <summary>
        /// Records already stored for this report name, as read in the constructor. Both the
        /// union-section maximum and the duplicate and main-entity lookups read only this list.
        /// </summary>
        private IList _lst = null;
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dto">超级明细实体： CurrentController.GetDTO()。已经自动关联此超级明细实体类关联的子表类</param>
        public RelationEntityManage(ReportRelationEntityDTO dto)
        {
            _orgDto = dto;
            // Single quotes in the report name are doubled before it goes into the filter text, so
            // a name like A'B becomes A''B and stays one string literal.
            string whereSql = " ReportName='" + EscapeSql(_orgDto.ReportName) + "'";
            _lst = svc.FindList("*", whereSql);
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存 目前支持的实体类型 有两种， 主实体（MainEntity）、 关系实体（RelationEntity）
        /// </summary>
        public void Save()
        {
            // 按照当前报表模板的内容， 再重新保存一次，以保证 模板的及时更新 [特别是在 旧的报表方案的情况下]
            IReportSolutionService isvc = ServiceFactory.getService(typeof(IReportSolutionService)) as IReportSolutionService;
            int total=0;
            // The template is copied only when a solution with this name exists and has a
            // template. Otherwise the DTO keeps the template it already had.
            ReportSolution rs = isvc.FindFirst(ref total,new ReportSolution()," name='" + EscapeSql(_orgDto.ReportName) + "'", 0);
            if (rs != null && rs.Ideap_reporttemplate != null)
            {
                _orgDto.Ideap_reporttemplate = rs.Ideap_reporttemplate.ToString();
            }


            // The codes are compared exactly. Any other code leaves the method after the template
            // refresh without saving anything.
            if (_orgDto.EntityType.Code == "MainEntity") // 主实体
            {
                Save_MainEntity();
            }
            else if (_orgDto.EntityType.Code == "RelationEntity") // 关系实体
            {
                Save_RelationEntity();
            }                
        }

        /// <summary>
        /// 保存主实体
        /// 准则 1：主实体JoinType默认FROM
        /// 准则 2：永远是主实体，
        /// 准则 3：JoinWhere =""
        /// 准则 4：UnionSection 目前是保存 当前FROM实体对象，相对前一个FROM实体对象的增量
        /// </summary>
        private void Save_MainEntity()
        {
            _orgDto.JoinType = "from"; // 主实体JoinType默认FROM
            _orgDto.JoinWhere = string.Empty;
            _orgDto.IsMainEntity = true;         

            // Starting at 1 means that with no stored main entity the new one gets section 2. With
            // stored sections 2 and 4 the maximum is 4, so the new one gets 8. Each new main
            // entity therefore gets a section above every existing one.
            int maxUnion = 1;
            foreach (ReportRelationEntityDTO item in _lst)
            {
                if (item.IsMainEntity)
                {
                    if (item.UnionSection > maxUnion) maxUnion = item.UnionSection;
                }
            }


            _orgDto.UnionSection = maxUnion * 2;
            this.svc.Create(_orgDto);
        }


        /// <summary>
        /// 保存关系实体
        /// 准则 1： JoinType的值由用户确定
        /// 准则 2： 主实体取值：来自与“SelMainDto”框中包含的数据。
        /// 准则 3： 如果已经添加完备关系实体，就直接保存（如果存在重复，就不添加重复的）
        /// </summary>
        private void Save_RelationEntity()
        {
            #region 取JoinType字段
            // The dynamic field holds an enum item id. A missing value stops the save with an
            // exception before any record is created. Otherwise the item's Code becomes JoinType.
            object joinType = _orgDto.GetDynamicFieldValue("idjointype");
            if (joinType == null) throw new Exception("请选择 连接类型");
            _orgDto.JoinType = GetEnumItem(joinType.ToString()).Code;
            _orgDto.IsMainEntity = false;
            #endregion


            #region 对关系实体 进行批量自动处理
            // This is empty when the field is empty. A single name typed without a trailing ';'
            // yields that one name.
            string[] dtoNames = GetSelMainEntityNames();
            //自动处理 保存全部的关联信息
            foreach (string dtoName in dtoNames)
            {
               // Each selected name gives its own clone with a new ID. It is created only when no
               // matching record is found in `_lst`.
               ReportRelationEntityDTO dto = GenerateNewRelationEntity(_orgDto, dtoName);
               if (CheckHasDouble(dto) == false)
               {
                 this.svc.Create(dto);
               }                    
           }
          #endregion
        }
        /// <summary>
        /// 获取所有的主实体名字
        /// </summary>
        /// <returns></returns>
        private string[] GetSelMainEntityNames()
        {
            // Returning an empty array when the field is absent or empty makes the save loop
            // create nothing.
            string[] result = new string[0];
            object obj = _orgDto.GetDynamicFieldValue("SelMainDto");
            if (obj == null) return result;
            string ret = obj.ToString();
            // Names are separated by ';'. For example, "A" or "A;" gives ["A"] and "A;B" gives
            // ["A","B"].
            if (string.IsNullOrEmpty(ret)) return result;

            result = ret.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return result;
        }
        /// <summary>
        /// 获得枚举
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private EnumItem GetEnumItem(string itemId)
        {
            // This local service variable hides the class field of the same name inside this
            // method.
            IEnumService svc = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            return svc.getEnumItem(itemId);
        }
        /// <summary>
        /// 生成一个 新的关系实体 ReportRelationEntityDTO对象
        /// </summary>
        /// <param name="dto">原始"关系实体"的保存对象【很丰富的信息】</param>
        /// <param name="dtoName">主实体名字</param>
        /// <returns></returns>
        private ReportRelationEntityDTO GenerateNewRelationEntity(ReportRelationEntityDTO dto, string dtoName)
        {
            // Every clone starts from the same original values. A new object id makes each one a
            // separate record instead of overwriting the original.
            ReportRelationEntityDTO relationEntityDto = dto.Clone() as ReportRelationEntityDTO;
            relationEntityDto.ID = ObjectID.NewObjectID();
            //根据主实体名 找到该主实体的RelationEntity属性值
            ReportRelationEntityDTO mainEntityDTO = FindReportRelationEntityDTO(dtoName);
            // The relation record points at the main entity's entity name and shares its union
            // section, so it joins within that main entity's section.
            relationEntityDto.RelationEntity = mainEntityDTO.EntityName;
            relationEntityDto.UnionSection = mainEntityDTO.UnionSection;
            return relationEntityDto;
        }
        /// <summary>
        /// 根据主实体名找出报表实体信息
        /// </summary>
        /// <param name="dtoName">主实体名</param>
        /// <returns></returns>
        private ReportRelationEntityDTO FindReportRelationEntityDTO(string dtoName)
        {
            // Returns the first record whose DTOName matches, ignoring case under the current
            // culture. Records with an empty DTOName are skipped, and the method returns null when
            // nothing matches.
            foreach (ReportRelationEntityDTO dto in _lst)
            {
                if (string.IsNullOrEmpty(dto.DTOName)) continue;
                if (dto.DTOName.Equals(dtoName, StringComparison.CurrentCultureIgnoreCase))
                {                    
                  return dto;
                }
            }
            return null;
        }

        /// <summary>
        /// 是否存在重复添加
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool CheckHasDouble(ReportRelationEntityDTO dto)
        {
            foreach (ReportRelationEntityDTO orgDto in _lst)
            {
                if (string.IsNullOrEmpty(orgDto.DTOName)) continue;
                // A stored record counts as a duplicate only when three things match, ignoring
                // case: its DTOName, its RelationEntity, and its EntityName compared with the
                // entity name of the record found for the new DTO's DTOName.
                if (orgDto.DTOName.Equals(dto.DTOName, StringComparison.CurrentCultureIgnoreCase)
                 && orgDto.RelationEntity.Equals(dto.RelationEntity, StringComparison.CurrentCultureIgnoreCase)
                 && orgDto.EntityName.Equals(FindReportRelationEntityDTO(dto.DTOName).EntityName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null value passes through as null. Otherwise every single quote is doubled.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
