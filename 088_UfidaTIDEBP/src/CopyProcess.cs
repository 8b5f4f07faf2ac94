using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 拷贝流程抽象类
    /// </summary>
    internal abstract class CopyProcess
    {        
        /// <summary>
        /// 拷贝单据模版
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopyVch(ParamContext pc);

        /// <summary>
        /// 拷贝列集方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopyColumnSolution(ParamContext pc);

        /// <summary>
        /// 拷贝过滤方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopySearch(ParamContext pc);

        /// <summary>
        /// 拷贝表单方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopyViewSet(ParamContext pc);

        /// <summary>
        /// 拷贝业务提示
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopyBusOperation(ParamContext pc);

        /// <summary>
        /// 拷贝功能权限
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract bool CopyAuth(ParamContext pc);


        /// <summary>
        /// 拷贝实体元数据信息
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected abstract int CopyDtoMetaAndTable(ParamContext pc);


        /// <summary>
        /// 拷贝流程
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public virtual bool CopyProc(ParamContext pc)
        {
            bool rtnFlag = true;

            //初始化
            CopyProcInit(pc);

            //拷贝单据模版
            rtnFlag &= CopyVch(pc);                
            
            //拷贝列集方案
            rtnFlag &= CopyColumnSolution(pc);
            
            //拷贝过滤方案
            rtnFlag &= CopySearch(pc);

            //拷贝引用SM的信息
            rtnFlag &= CopyRefSet(pc);

            //拷贝表单方案
            rtnFlag &= CopyViewSet(pc);
            
            //拷贝业务提示
            rtnFlag &= CopyBusOperation(pc);

            //拷贝功能权限
            rtnFlag &= CopyAuth(pc);

            //拷贝流程结束
            CopyProcEnd(pc);

            return rtnFlag;

        }

        /// <summary>
        /// Returns whatever CopyDtoMetaAndTable gives, with the init and end hooks run around it.
        /// </summary>
        public virtual int CopyDtoMetaAndTableProc(ParamContext pc)
        {
            int ret = -1;

            //初始化
            CopyDtoMetaAndTableInit(pc);

            //拷贝实体元数据信息
            ret = CopyDtoMetaAndTable(pc);

            CopyDtoMetaAndTableEnd(pc);

            return ret;
        }

        //下面的方法都是是子类可以复写的方法
        #region 
        /// <summary>
        /// 拷贝流程初始化
        /// </summary>
        /// <param name="pc"></param>
        protected virtual void CopyProcInit(ParamContext pc)
        {
            
        }

        /// <summary>
        /// 拷贝流程结束
        /// </summary>
        /// <param name="pc"></param>
        protected virtual void CopyProcEnd(ParamContext pc)
        {
        }


        /// <summary>
        /// 拷贝流程初始化
        /// </summary>
        /// <param name="pc"></param>
        protected virtual void CopyDtoMetaAndTableInit(ParamContext pc)
        {

        }

        /// <summary>
        /// 拷贝流程结束
        /// </summary>
        /// <param name="pc"></param>
        protected virtual void CopyDtoMetaAndTableEnd(ParamContext pc)
        {
        }

        /// <summary>
        /// 拷贝引用SM的信息
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected virtual bool CopyRefSet(ParamContext pc)
        {
            // By default there is nothing to copy and the step reports success.
            return true;
        }


        
        #endregion
    }
}
