using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Mutex.DTO
{
    /// <summary>
    /// 功能使用日志表
    /// </summary>
    [Serializable]
    public class EAP_UseFunctionLogDTO : Ufida.T.EAP.Domains.DTO
    {
        #region 功能使用日志表

        /// <summary>
        /// 使用日志ID
        /// </summary>
        public string UseLogID;

        /// <summary>
        /// 租户
        /// </summary>
        public string Acaa_Num;

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID;

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName;

        /// <summary>
        /// 人员姓名 
        /// </summary>
        public string PersonName;

        /// <summary>
        /// URL，打开功能路径
        /// </summary>
        public string Url;

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string HostAddress;

        /// <summary>
        /// 客户端名称
        /// </summary>
        public string HostName;

        /// <summary>
        /// 功能标识
        /// </summary>
        public string FunctionTag;

        /// <summary>
        /// 功能名称
        /// </summary>
        public string FunctionName;

        /// <summary>
        /// 使用事由
        /// </summary>
        public string Description;

        /// <summary>
        /// 版本类型
        /// </summary>
        public VersionTypeEnum Version= VersionTypeEnum.FromDotNetChannelClient;

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime = DateTime.Now;

        /// <summary>
		/// 任务状态
		/// 正常-1，锁定-2，异常结束-3
		/// </summary>
		public TaskState State = TaskState.Normal;


        /// <summary>
        /// TaskID is the only member with an explicit backing field. It starts as null, unlike
        /// Version, BeginTime and State, which take default values when the object is constructed.
        /// A log entry built without a task therefore carries a null TaskID, not an empty string.
        /// </summary>
        private string taskID;
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID
        {
            // The getter returns the stored value unchanged, so callers must handle a null TaskID
            // themselves.
            get { return taskID; }
            // Any value is accepted, including null, an empty string or an ID already used by
            // another log entry. Nothing here enforces uniqueness or format.
            set { taskID = value; }
        }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public string ClientType { get; set; }
        #endregion

    }

    /// <summary>
	/// 客户端任务信息
	/// </summary>
	[Serializable]
    public enum TaskState
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 1,

        /// <summary>
        /// 锁定
        /// </summary>
        Lock = 2,

        /// <summary>
        /// 异常结束
        /// </summary>
        Exception = 3,

        /// <summary>
        /// 任务类别总数
        /// </summary>
        All
    }


}
