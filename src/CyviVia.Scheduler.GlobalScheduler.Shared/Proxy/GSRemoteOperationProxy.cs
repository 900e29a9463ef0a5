/*
 * The global scheduler's remote-operation proxy for one task: each operation tree executed for the task is
 * written, with the ones executed before it, as the task's remote object (an XML file in the core's
 * ldlogon\RemoteOperations folder), and the task records that file's name and hash, which the policy web
 * service hands to the agents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.Scheduler.GlobalScheduler.Shared.Proxy
{
	public class GSRemoteOperationProxy
	{
		private readonly int _taskId;
		private readonly List<RemoteOperation> _operations = new List<RemoteOperation>();

		public static GSRemoteOperationProxy GetInstance(int taskId)
		{
			return new GSRemoteOperationProxy(taskId);
		}

		protected GSRemoteOperationProxy(int taskId)
		{
			_taskId = taskId;
		}

		public void Execute(RemoteOperation operation)
		{
			if (null == operation)
				return;
			_operations.Add(operation);

			StringBuilder xml = new StringBuilder("<RemoteOperations>\n");
			foreach (RemoteOperation op in _operations)
				Write(op, xml);
			xml.Append("</RemoteOperations>\n");
			byte[] bytes = Encoding.UTF8.GetBytes(xml.ToString());

			string folder = Path.Combine(DB.LDLogonPath, "RemoteOperations");
			Directory.CreateDirectory(folder);
			string objectName = "task" + _taskId + ".xml";
			File.WriteAllBytes(Path.Combine(folder, objectName), bytes);

			string hash;
			using (SHA1 sha1 = SHA1.Create())
				hash = BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", "");
			ETask.SetRemoteOperationInfo(_taskId, hash, objectName);
		}

		private static void Write(RemoteOperation op, StringBuilder xml)
		{
			xml.Append("<RemoteOperation Type=\"").Append(Escape(op.Type))
				.Append("\" Identifier=\"").Append(Escape(op.Identifier))
				.Append("\" Optional=\"").Append(op.Optional).Append("\">\n")
				.Append("<Data>").Append(Escape(op.Marshal())).Append("</Data>\n");
			foreach (RemoteOperation child in op.Children)
				Write(child, xml);
			xml.Append("</RemoteOperation>\n");
		}

		private static string Escape(string s)
		{
			return System.Security.SecurityElement.Escape(s ?? "");
		}
	}
}
