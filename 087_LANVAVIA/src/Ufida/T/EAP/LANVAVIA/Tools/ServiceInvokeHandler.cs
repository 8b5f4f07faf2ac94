/*
 * Records calls made through the Aop service factory so they can be inspected and replayed later.
 * Record subscribes BeforeInvokeHandler and AfterInvokeHandler to the factory's static events. The
 * before hook stamps the call's logical call context with its start ticks, and the after hook
 * turns each stamped call into a ServiceCallMessageDTO in CallMessages. That list is the shared
 * state behind the paging, count, serialize and clear methods, and it can be replaced wholesale
 * from JSON. Stop removes both hooks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Remoting.Messaging;

namespace Ufida.T.EAP.LANVAVIA.Tools
{
	/// <summary>
	/// 服务调用处理器
	/// 函数实现切面Aop的代码，在服务调用前，分别记录了调用消息，并在调用后记录返回值
	/// </summary>
	public class ServiceInvokeHandler
	{
		/// <summary>
		/// With singleUser true and nothing here assigning it, Current gives every caller the same
		/// lazily created handler; the per-Cuid dictionary is reached only when it is false.
		/// </summary>
		static bool singleUser = true;
		static ServiceInvokeHandler _currentHandler = null;
		static Dictionary<String,ServiceInvokeHandler> handlers = new Dictionary<String, ServiceInvokeHandler>();
		public static ServiceInvokeHandler Current
		{
			get{
				if(singleUser)
				{
					if (_currentHandler == null)
						_currentHandler = new ServiceInvokeHandler();
					return _currentHandler;
					}
				// Handlers are keyed by the factory's current Cuid, so each value gets its own
				// handler, created on first request.
				var cuid = Aop.ServiceFactory.Cuid;
				if(!handlers.ContainsKey(cuid))
				{
					handlers[cuid] = new ServiceInvokeHandler();
					}
				return handlers[cuid];
				}
			}

		public ServiceInvokeHandler()
		{
		}

		private List<ServiceCallMessageDTO> CallMessages = new List<ServiceCallMessageDTO>();

		/// <summary>
		/// BeforeInvokeHandler stores the start time in ticks under this key, and its presence is
		/// what marks a call for logging.
		/// </summary>
		const string RECORD_FLAG = "__record";

		/// <summary>
		/// Guards Record so the hooks are subscribed once, even if Record is called again.
		/// </summary>
		bool isRecording = false;

		private void AfterInvokeHandler(IMethodCallMessage message, Object returnValue)
		{
			// Calls without the flag were not claimed in BeforeInvokeHandler and are ignored.
			if (message.LogicalCallContext.GetData(RECORD_FLAG) != null)
			{
				DateTime begin = new DateTime(Convert.ToInt64(message.LogicalCallContext.GetData(RECORD_FLAG).ToString()));
				ServiceCallMessageDTO log = new ServiceCallMessageDTO();
				log.Name = message.MethodName;
				// Code holds the completion time as long date plus long time text, while BeginTime
				// holds the start.
				log.Code = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

				log.AssmlyName = message.MethodBase.DeclaringType.AssemblyQualifiedName;
				log.MethodName = message.MethodName;
				// Parameter types are stored as assembly-qualified names so Type.GetType can
				// rebuild them when the call is replayed.
				var sign = message.MethodSignature as Type[];
				var strsign = new String[sign.Length];
				for (int i = 0; i < sign.Length; i++)
				{
					strsign[i] = sign[i].AssemblyQualifiedName;
					}

				log.MethodSignature = strsign;
				// If any argument or the return value fails to serialize, the exception message
				// goes into ReturnValueJSON and the record is still added.
				try
				{
					log.BeginTime = begin;
					log.TotalSeconds = DateTime.Now.Subtract(begin).TotalSeconds;
					log.ArgsJSON = new String[message.Args.Length];
					for (int i = 0; i < message.Args.Length; i++)
					{
						log.ArgsJSON[i] = AjaxPro.JavaScriptSerializer.Serialize(message.Args[i]);
						}
					//回传值
					log.ReturnValueJSON = AjaxPro.JavaScriptSerializer.Serialize(returnValue);
					}
				catch (Exception ex)
				{
					log.ReturnValueJSON = ex.Message;
					}
				CallMessages.Add(log);
				}
			}

		/// <summary>
		/// 服务调用前，记录起始时刻
		/// </summary>
		/// <param name="message"></param>
		private void BeforeInvokeHandler(IMethodCallMessage message)
		{
			//如果不是当前用户则不记录
			string cuid = CallContext.GetData("c_u_i_d") + "";
			// The + "" above turns a missing context value into an empty string, so Equals
			// compares text; the call is stamped only when it matches the factory's current Cuid.
			String current = Ufida.T.EAP.Aop.ServiceFactory.Cuid;
			if(current.Equals(cuid))
				message.LogicalCallContext.SetData(RECORD_FLAG, DateTime.Now.Ticks);
			}

		public void DeserializeLogsJson(String strLogs)
		{
			// Replaces the whole list, so records collected before loading are dropped.
			CallMessages = AjaxPro.JavaScriptDeserializer.DeserializeFromJson<List<ServiceCallMessageDTO>>(strLogs);
			}

		/// <summary>
		/// 序列化
		/// </summary>
		/// <returns></returns>
		public string SerializeLogs()
		{
			string result = "";
			StringBuilder ret = new StringBuilder();
			System.Collections.IEnumerable value = CallMessages;
			if (value == null)
				throw new NotSupportedException();
			// needComma only skips the separator before the first item, and every later item gets
			// a leading comma, so two records give "[a,b]".
			bool needComma = true;
			ret.Append("[");
			foreach (object item in value)
			{
				if (needComma)
				{
					needComma = false;
					}
				else
				{
					ret.Append(",");
					}
				ret.Append(AjaxPro.JavaScriptSerializer.SerializeCustomObject(item));
				}
			ret.Append("]");
			result = ret.ToString();
			return result;
			}

		/// <summary>
		/// 开始记录
		/// </summary>
		public void Record()
		{
			if (isRecording) return;
			isRecording = true;
			Aop.ServiceFactory.BeforeInvoke += new Aop.ServiceFactory.BeforeInvokeHandler(BeforeInvokeHandler);
			Aop.ServiceFactory.AfterInvoke += new Aop.ServiceFactory.AfterInvokeHandler(AfterInvokeHandler);
			}

		/// <summary>
		/// 停止记录
		/// </summary>
		public void Stop()
		{
			isRecording = false;
			// Delegate removal matches on target and method, so a fresh delegate over the same
			// method removes the one Record added; removing one that was never subscribed does
			// nothing.
			Aop.ServiceFactory.BeforeInvoke -= new Aop.ServiceFactory.BeforeInvokeHandler(BeforeInvokeHandler);
			Aop.ServiceFactory.AfterInvoke -= new Aop.ServiceFactory.AfterInvokeHandler(AfterInvokeHandler);
			}

		public void Clear()
		{
			CallMessages.Clear();
			}
		/// <summary>
		/// 获取所有服务调用跟踪记录
		/// </summary>
		public ServiceCallMessageDTO[] GetRecordAll()
		{
			// Returns a copy, so callers cannot change CallMessages through the array.
			ServiceCallMessageDTO[] messages = new ServiceCallMessageDTO[CallMessages.Count];
			CallMessages.CopyTo(messages);
			return messages;
			}

		public int GetRecordCount()
		{
			return CallMessages.Count;
			}

		public ServiceCallMessageDTO[] GetRecordMessages(int index, int count)
		{
			// An index at or past the end returns null rather than an empty array.
			if (CallMessages.Count <= index) return null;
			// Count is clipped to what remains: with 25 records, index 20 and count 10 give 5
			// records.
			if (CallMessages.Count < index + count)
				count = CallMessages.Count - index;
			ServiceCallMessageDTO[] messages = new ServiceCallMessageDTO[count];
			CallMessages.CopyTo(index, messages, 0, count);
			return messages;
			}
		
		}
	}
