/*
 * Holds metadata business entities for report relations, views, view parameters, view sets and
 * view set items, plus a shared check of the customer-development flag. ViewModuleBE, ViewSetBE
 * and the Voucher entity call Utility.ProcessCustomerDevelopFlag when they create, update and
 * delete. An account option therefore decides whether inserted rows become system data and whether
 * system rows may later change. Parents stamp their own ID onto child DTOs before saving, so the
 * children reference the header. The remaining Create and Update overrides and every FindPage pass
 * straight through to BusinessEntityTemplate.
 */
namespace Ufida.T.IDE.BE
{
    using System;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Report.DTO;

    /// <summary>
    /// 关联实体表  业务实体
    /// </summary>
    public class ReportRelationEntityBE : BusinessEntityTemplate<ReportRelationEntityDTO>
    { }

    /// <summary>
    /// 元数据管理控制实体工具方法
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// 处理客开标识。
        /// 新增数据在不允许客开时标记为系统数据；允许客开时，系统数据禁止删除和修改，并抛出异常。
        /// </summary>
        /// <param name="dto">操作的实体。</param>
        public static void ProcessCustomerDevelopFlag(DTO dto)
        {
            var accountOptionService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            // The option value is unboxed directly, so the service must return a bool for this
            // cast to succeed.
            var allowCustomerDevelop = (bool)accountOptionService.GetAccValue(typeof(bool), "AllowCustomerDevelop");

            if (dto.Status == DTOStatus.New)
            {
                // Only inserts made while customization is off are marked as system data.
                if (!allowCustomerDevelop)
                    dto.SetFieldValue("TFlag", 1);
            }

            if (dto.Status == DTOStatus.ToDelete)
            {
                // TFlag is compared through its string form against "1", so a row with TFlag 0 or
                // any other value may be deleted.
                if (allowCustomerDevelop && dto.GetFieldValue("TFlag").ToString() == "1")
                    throw new System.Exception("系统数据，不允许删除");
            }

            if (dto.Status == DTOStatus.Updated)
            {
                if (allowCustomerDevelop && dto.GetFieldValue("TFlag").ToString() == "1")
                    throw new System.Exception("系统数据，不允许修改");
            }

        }
    }

    /// <summary>
    /// 元数据视图实体
    /// </summary>
    public class ViewModuleBE : BusinessEntityTemplate<EAP.MetaInfo.ViewModuleDTO>
    {
        /// <summary>
        /// 删除前处理客开标识。
        /// </summary>
        protected override void OnDeleting()
        {
            // The base deleting logic runs first, and the flag check after it can still throw to
            // halt the delete.
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        protected override void Create()
        {
            // Each child parameter gets this view's ID as its ParentID before the base create, so
            // the children are saved pointing at their header; the flag check itself looks only at
            // the header DTO.
            foreach (var viewParameterDto in this.DTO.ViewParameterDTOs)
            {
                viewParameterDto.ParentID = this.DTO.ID;
            }
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            base.Create();

        }


        /// <summary>
        /// 更新实体
        /// </summary>
        protected override void Update()
        {
            // The flag check comes before base.Update, so a blocked system row throws before
            // anything is written.
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            base.Update();
        }

        /// <summary>
        /// 查询实体元数据，支持分页查询
        /// </summary>
        /// <param name="totalCount">总记录数，不分页时，返回记录数</param>
        /// <param name="totalPage">总页数</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="selectFields">选择字段</param>
        /// <param name="aggregateField">排序</param>
        ///<returns>数据表</returns>
        public override Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            
            // Adds nothing to the base paging query; totalCount and totalPage come straight from
            // it.
            return base.FindPage(out totalCount, out totalPage, whereOql,  currentPage, pageSize, selectFields, aggregateField);
        }
    }

    /// <summary>
    /// 视图中控件使用元数据实体
    /// </summary>
    public class ViewParameterBE : BusinessEntityTemplate<EAP.MetaInfo.ViewParameterDTO>
    {
        /// <summary>
        /// 创建实体
        /// </summary>
        protected override void Create()
        {
            base.Create();
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 查询实体元数据，支持分页查询
        /// </summary>
        /// <param name="totalCount">总记录数，不分页时，返回记录数</param>
        /// <param name="totalPage">总页数</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="selectFields">选择字段</param>
        /// <param name="aggregateField">排序</param>
        ///<returns>数据表</returns>
        public override Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, aggregateField);
        }
    }

    /// <summary>
    /// 视图集实体
    /// </summary>
    public class ViewSetBE : BusinessEntityTemplate<EAP.MetaInfo.ViewSetDTO>
    {
        /// <summary>
        /// 删除前处理客开标识。
        /// </summary>
        protected override void OnDeleting()
        {
            // Same order as ViewModuleBE: the base handler runs first, then the flag check.
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        protected override void Create()
        {
            // Each item gets this set's ID in IDViewSet before saving, so the items are written
            // under their set.
            foreach (var viewSetItemDto in this.DTO.ViewSetItemDTOs)
            {
                viewSetItemDto.IDViewSet = this.DTO.ID;
            }
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            base.Create();
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        protected override void Update()
        {
            // The assignment is repeated on update so that items added while editing also carry
            // the set's ID.
            foreach (var viewSetItemDto in this.DTO.ViewSetItemDTOs)
            {
                viewSetItemDto.IDViewSet = this.DTO.ID;
            }
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            base.Update();

        }

        /// <summary>
        /// 查询实体元数据，支持分页查询
        /// </summary>
        /// <param name="totalCount">总记录数，不分页时，返回记录数</param>
        /// <param name="totalPage">总页数</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="selectFields">选择字段</param>
        /// <param name="aggregateField">排序</param>
        ///<returns>数据表</returns>
        public override Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, aggregateField);
        }

    }
    /// <summary>
    /// 视图集项实体
    /// </summary>
    public class ViewSetItemBE : BusinessEntityTemplate<EAP.MetaInfo.ViewSetItemDTO>
    {
        /// <summary>
        /// 创建实体
        /// </summary>
        protected override void Create()
        {
            base.Create();
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 查询实体元数据，支持分页查询
        /// </summary>
        /// <param name="totalCount">总记录数，不分页时，返回记录数</param>
        /// <param name="totalPage">总页数</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">当前页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="selectFields">选择字段</param>
        /// <param name="aggregateField">排序</param>
        ///<returns>数据表</returns>
        public override Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return base.FindPage(out totalCount, out totalPage, whereOql,  currentPage, pageSize, selectFields, aggregateField);
        }
    }
}
