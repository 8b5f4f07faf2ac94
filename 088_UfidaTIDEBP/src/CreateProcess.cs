using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Metadata;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Exceptions;
using Ufida.T.SM.IUAPIntegration;
using Ufida.T.EAP.orm;
using Ufida.T.BAP.Exceptions.DB;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Domain;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.IDE.BP.SearchUtils;
using Ufida.T.EAP.Report;

using Ufida.T.EAP.DataCollect;
using Ufida.T.EAP.Privilege.DTO;
using System.Page.Zeaho;
namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 新建一个系统的过程
    /// </summary>
    internal abstract class CreateProcess
    {
        #region 创建process步骤
        /// <summary>
        /// 创建单据模版
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateVch(ParamContext pc);
        /// <summary>
        /// 创建列设置方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateColumnSolution(ParamContext pc);
        /// <summary>
        /// 创建查询方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateSearch(ParamContext pc);

        /// <summary>
        /// 创建视图设置
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateViewSet(ParamContext pc);

        /// <summary>
        /// 创建参照设置
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected virtual bool CreateRefSet(ParamContext pc)
        {
            // Reference setup is optional; by default it reports success and does nothing.
            return true;
        }
        /// <summary>
        /// 创建工具栏
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateBusOperation(ParamContext pc);
        /// <summary>
        /// 创建功能权限
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CreateAuth(ParamContext pc);

        /// <summary>
        /// 创建Dto以及动态建表
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract int CreateDtoMetaAndTable(ParamContext pc);
        #endregion

        #region 创建流程
        /// <summary>
        /// 创建流程
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public virtual bool CreateProc(ParamContext pc)
        {
            // Steps run in a fixed order: init, template, column scheme, search, reference, view,
            // toolbar, rights, end. Step results are not checked, so this returns true unless a
            // step throws.
            bool result = true;
            // Subclasses fill the context here; the later steps depend on it.
            CreateProcInit(pc);
            CreateVch(pc);//【创建单据档案】
            CreateColumnSolution(pc);
            CreateSearch(pc);

            CreateRefSet(pc);
            CreateViewSet(pc);
            CreateBusOperation(pc);
            CreateAuth(pc);

            CreateProcEnd(pc);

            return result;
        }
        /// <summary>
        /// 创建Dto的流程
        /// </summary>
        /// <param name="pc">参数上下文</param>
        /// <returns></returns>
        public virtual int CreateDtoMetaAndTableProc(ParamContext pc)
        {
            // Overwritten by the step's result; -1 is what a failed lookup returns in the copy
            // implementation.
            int result = -1;

            // The init and end hooks run around DTO and table creation even when it returns -1.
            CreateDtoMetaAndTableInit(pc);
            result = CreateDtoMetaAndTable(pc);
            CreateDtoMetaAndTableEnd(pc);

            return result;

        }

        /// <summary>
        /// 创建过程初始化
        /// </summary>
        /// <param name="pc">参数上下文</param>
        protected virtual void CreateProcInit(ParamContext pc)
        {
        }


        /// <summary>
        /// 创建过程结束
        /// </summary>
        /// <param name="pc">参数上下文</param>
        protected virtual void CreateProcEnd(ParamContext pc)
        {
        }

        /// <summary>
        /// Empty by default; override to prepare the context before DTO and table creation.
        /// </summary>
        protected virtual void CreateDtoMetaAndTableInit(ParamContext pc)
        {
        }

        /// <summary>
        /// Empty by default; override to act after DTO and table creation, whatever its result.
        /// </summary>
        protected virtual void CreateDtoMetaAndTableEnd(ParamContext pc)
        {
        }

        #endregion

    }
}
