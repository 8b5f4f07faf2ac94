/*
 * Holds the record of one service call. It stores which method was called (AssmlyName, MethodName,
 * MethodSignature) and its arguments as JSON strings. It also stores the serialized return value,
 * the argument values after the run, whether the run passed, when it began and how many seconds it
 * took. Every property is a plain get and set over its own field, with no checks or derived
 * values.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Interface.ServiceData;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.LANVAVIA.Tools
{
    public class ServiceCallMessageDTO : Domains.DTO
    {
        string assmlyName;
        string methodName;
        /// <summary>
        /// The two string arrays are not checked against each other; nothing here makes
        /// MethodSignature and ArgsJSON the same length.
        /// </summary>
        string[] methodSignature;
        string[] args;
        string returnValue;
        string runReturnVaue;

        /// <summary>
        /// Defaults to false, so a DTO that was never filled in reads as a failed run.
        /// </summary>
        bool runPassed;
        /// <summary>
        /// Stays DateTime.MinValue until set; TotalSeconds is stored separately and is not computed
        /// from BeginTime.
        /// </summary>
        DateTime beginTime;
        double totalSeconds;

        /// <summary>
        /// 命名空间
        /// </summary>
        public string AssmlyName
        {
            get { return assmlyName; }
            set { assmlyName = value; }
        }

        /// <summary>
        /// 方法名
        /// </summary>
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        /// <summary>
        /// 方法签名
        /// </summary>
        public string[] MethodSignature
        {
            get { return methodSignature; }
            set { methodSignature = value; }
        }

        /// <summary>
        /// 输入参数
        /// </summary>
        public string[] ArgsJSON
        {
            get { return args; }
            set { args = value; }
        }

        /// <summary>
        /// 输出结果(序列化的)
        /// </summary>
        public string ReturnValueJSON
        {
            get { return returnValue; }
            set { returnValue = value; }
        }

        /// <summary>
        /// 执行后输入参数(序列化的)
        /// </summary>
        public string RunReturnVaueJSON
        {
            get { return runReturnVaue; }
            set { runReturnVaue = value; }
        }

        /// <summary>
        /// 是否执行成功
        /// </summary>
        public bool RunPassed
        {
            get { return runPassed; }
            set { runPassed = value; }
        }

        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime BeginTime
        {
            get { return beginTime; }
            set { beginTime = value; }
        }

        /// <summary>
        /// 执行时间
        /// </summary>
        public double TotalSeconds
        {
            get { return totalSeconds; }
            set { totalSeconds = value; }
        }
    }
}
