/*
 * Creates a new menu record by cloning an existing one, and wraps that in a check, persist, create
 * and roll back sequence that subclasses fill in. The constructor looks up the menu whose code is
 * _orgMId and clones it into _persistMenuDto with a new ID, status New, and the code and name of
 * the supplied DTO. CreateNewOperate calls Check_New, saves the cloned menu through
 * MenuInfoDTOOperator, then calls Create_New. If Create_New throws, the saved menu is reloaded by
 * ID, deleted, and the exception is rethrown. CopyNewOperate only runs Check_Copy and then
 * Create_Copy, and persists nothing itself.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 直接新建回写报表的基类，不做任何操作
    /// </summary>
    public abstract class BaseCreateOperate
    {
        /// <summary>
        /// 驻入费控的新建操作
        /// </summary>
        protected abstract void Check_New();


        /// <summary>
        /// 直接新建的操作
        /// </summary>
        protected abstract void Create_New();

        /// <summary>
        /// 复制技控的新建操作
        /// </summary>
        protected abstract void Check_Copy();

        /// <summary>
        /// 复制新建的操作
        /// </summary>
        protected abstract void Create_Copy();

        #region 公共属性
        /// <summary>
        /// 需要新建的菜单DTO
        /// </summary>
        MenuInfoDTO _persistMenuDto = null;
        /// <summary>
        /// 新建的菜单的DTO
        /// </summary>
        public MenuInfoDTO PersistMenuDto
        {
            get { return _persistMenuDto; }
        }

        /// <summary>
        /// 初始化需要新建的菜单Dto
        /// </summary>
        private void InitPersistMenuDto()
        {
            //原始菜单项的路径
            MenuInfoDTO orgpathDto = _menuInfoDtoOperator.GetMenuInfoDto("code='" + EscapeSql(_orgMId) + "'");
            // A menu with code _orgMId must exist. Otherwise orgpathDto is null and this line
            // throws inside the constructor.
            _persistMenuDto = orgpathDto.Clone() as MenuInfoDTO;
            _persistMenuDto.Status = EAP.Domains.DTOStatus.New;
            _persistMenuDto.ID = EAP.Domains.ObjectID.NewObjectID();
            _persistMenuDto.Code = _orgMenuDto.Code;
            _persistMenuDto.Name = _orgMenuDto.Name;
            if (!string.IsNullOrEmpty(_persistMenuDto.InID))
            {
                // Swaps the template's code suffix for the new code. For example, InID "IDE_IDE20"
                // with template code "IDE20" and new code "X01" loses "_IDE20" and becomes
                // "IDE_X01". Replace removes every occurrence of the suffix, not only the last
                // one.
                _persistMenuDto.InID = _persistMenuDto.InID.Replace("_" + orgpathDto.Code, "") + "_" + _persistMenuDto.Code;
            }
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, and turns
            // null into an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #endregion
        /// <summary>
        /// 复制操作的，需要引用的原始的菜单DTO
        /// </summary>
        protected MenuInfoDTO _orgMenuDto = null;
        
        /// <summary>
        /// 所有操作差异的系统code
        /// </summary>
        protected string _orgSysId = "IDE";

        /// <summary>
        /// 所有操作差异的菜单code
        /// </summary>
        protected string _orgMId = "IDE20";



        /// <summary>
        /// 菜单DTO的操作服务
        /// </summary>
        protected MenuInfoDTOOperator _menuInfoDtoOperator = new MenuInfoDTOOperator();

        /// <summary>
        /// 初始化菜单DTO,创建类型
        /// </summary>
        /// <param name="dto">原始菜单DTO</param>
        /// <param name="orgSysId">新菜单Code</param>
        public BaseCreateOperate(MenuInfoDTO dto,string orgSysId, string orgMId)
        {
            _orgMenuDto = dto;
            _orgSysId = orgSysId;
            _orgMId = orgMId;
            // Field initializers have already created _menuInfoDtoOperator, and the three fields
            // above must be set before this call. Because it runs in the base constructor,
            // PersistMenuDto is ready before any derived constructor body runs.
            InitPersistMenuDto();
        }

        protected string GetFieldValue(string propertyName)
        {
            object fieldValue;
            // Reads the declared field first and falls back to the dynamic field. It returns an
            // empty string when neither holds a value.
            fieldValue = _orgMenuDto.GetFieldValue(propertyName);
            if (fieldValue == null)
                fieldValue = _orgMenuDto.GetDynamicFieldValue(propertyName);
            return fieldValue == null ? string.Empty : fieldValue.ToString();
        }

        protected EnumItem GetEnumItem(string itemId)
        {
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            return enumService.getEnumItem(itemId);
        }

        public void CreateNewOperate()
        {
            // Validation runs before anything is saved, so input that fails Check_New never leaves
            // a menu row behind.
            Check_New();
            PersistMenuDTO();
            try
            {
                Create_New();
            }
            catch
            {
                //插入失败，将新建的DTODelete掉
                MenuInfoDTO dto = _menuInfoDtoOperator.GetMenuInfoDtoById(_persistMenuDto.ID);
                _menuInfoDtoOperator.DeleteMenuInfo(dto);
                throw;
            }
        }
        void PersistMenuDTO()
        {
            _menuInfoDtoOperator.CreateMenuInfo(_persistMenuDto);
        }



        public void CopyNewOperate()
        {
            Check_Copy();
            Create_Copy();
        }
    }
}
