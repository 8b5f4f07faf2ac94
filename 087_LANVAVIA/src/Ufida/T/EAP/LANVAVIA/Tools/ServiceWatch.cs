/*
 * Exposes the call recorder to browser script as AjaxPro methods in the ServiceWatch namespace,
 * each acting on ServiceInvokeHandler.Current. Clients can start and stop recording, page through
 * or count records, and save them to or load them from a file in the temp directory. Run replays
 * the records by calling each service again with its recorded arguments, and marks whether the new
 * result's JSON matches the old one.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.IO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.LANVAVIA.Tools
{
	[AjaxPro.AjaxNamespace("ServiceWatch")]
	public class ServiceWatch
	{
		/// <summary>
		/// 开始记录
		/// </summary>
		[AjaxPro.AjaxMethod]
		public static void Record()
		{
			ServiceInvokeHandler.Current.Record();
			}

		/// <summary>
		/// 停止记录
		/// </summary>
		[AjaxPro.AjaxMethod]
		public static void Stop()
		{
			ServiceInvokeHandler.Current.Stop();
			}

		/// <summary>
		/// 清空记录
		/// </summary>
		[AjaxPro.AjaxMethod]
		public static void Clear()
		{
			ServiceInvokeHandler.Current.Clear();
			}
		/// <summary>
		/// 保存记录到文件
		/// </summary>
		/// <param name="file"></param>
		[AjaxPro.AjaxMethod]
		public static void SaveAs(String file)
		{
			// Path.GetFileName drops any directory part of the given name, so the file is written
			// into the temp directory.
			string jsonGameField = ServiceInvokeHandler.Current.SerializeLogs();
			//打开文件流
			File.WriteAllText(Path.Combine(Path.GetTempPath(), Path.GetFileName(file)), jsonGameField);
			}

		/// <summary>
		/// 打开文件
		/// </summary>
		/// <param name="file"></param>
		[AjaxPro.AjaxMethod]
		public static void Open(String file)
		{
			// Reads from the place SaveAs writes to, and the loaded list replaces the current
			// records.
			string text = File.ReadAllText(Path.Combine(Path.GetTempPath(), Path.GetFileName(file)));
			ServiceInvokeHandler.Current.DeserializeLogsJson(text);
			}

		[AjaxPro.AjaxMethod]
		public static void Run()
		{
			// Recording is stopped first so replayed calls are not logged as new records.
			Stop();
			int count = 10;//每次10条
			int index = 0;
			ServiceCallMessageDTO[] messages = new ServiceCallMessageDTO[count];
			List<ServiceCallMessageDTO> runMessages = new List<ServiceCallMessageDTO>();
			bool done = false;
			while (!done)
			{
				// Records are fetched ten at a time, and the loop ends when GetRecordMessages
				// returns null once index passes the end.
				messages = ServiceInvokeHandler.Current.GetRecordMessages(index, count);
				if (messages == null || messages.Length == 0)
				{
					done = true;
					break;
					}
				// A short last page shrinks count so the inner loop stays inside the array; 23
				// records give pages of 10, 10 and 3.
				if (messages.Length < count)//记录数小于需要的数目
					count = messages.Length;
				//开始运行记录
				for (int i = 0; i < count; i++)
				{
					ServiceCallMessageDTO record = messages[i];
					// A missing record, or one with no assembly name, ends the whole replay, not
					// only this page.
					if (record == null || string.IsNullOrEmpty(record.AssmlyName))
					{
						done = true;//已经结束了
						break;
						}
					var param = new Object[record.MethodSignature.Length];
					for (int j = 0; j < param.Length; j++)
					{
						var strType = record.MethodSignature[j];
						var type = Type.GetType(strType);
						// Each argument is rebuilt from its JSON using the parameter type recorded
						// at the same position.
						param[j] = AjaxPro.JavaScriptDeserializer.DeserializeFromJson(record.ArgsJSON[j], type);
						}
					var service = new ServiceFactory.DynamicCallLocalProxyImpl().GetTransparentProxy() as ServiceFactory.ICallService;
					var res = service.CallService(record.AssmlyName, record.MethodName, record.MethodSignature, param);
					record.RunReturnVaueJSON = AjaxPro.JavaScriptSerializer.Serialize(res);
					//运行结果是否相同
					record.RunPassed = record.RunReturnVaueJSON.Equals(record.ReturnValueJSON);

					index++;
					runMessages.Add(record);
					}
				}
			}

		[AjaxPro.AjaxMethod]
		public static ServiceCallMessageDTO[] GetRecord(int index, int count)
		{
			return ServiceInvokeHandler.Current.GetRecordMessages(index, count);
			}

		[AjaxPro.AjaxMethod]
		public static ServiceCallMessageDTO[] GetRecordAll()
		{
			return ServiceInvokeHandler.Current.GetRecordAll();
			}

		[AjaxPro.AjaxMethod]
		public static int GetRecordCount()
		{
			return ServiceInvokeHandler.Current.GetRecordCount();
			}
		}
	}
