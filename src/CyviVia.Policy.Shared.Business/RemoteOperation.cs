/*
 * One step of a policy that an agent runs: its type, an identifier unique for what it does, its
 * marshalled payload (XML), whether the agent may skip it, and the steps that run under it (a child
 * runs after its parent, in the order added).
 */
using System.Collections.Generic;

namespace CyviVia.Policy.Shared.Business
{
	public abstract class RemoteOperation
	{
		private readonly List<RemoteOperation> _children = new List<RemoteOperation>();

		public abstract string Type { get; }

		public abstract string Identifier { get; }

		public abstract string Marshal();

		public abstract bool Optional { get; }

		public RemoteOperation[] Children
		{
			get { return _children.ToArray(); }
		}

		public void AddChild(RemoteOperation child)
		{
			_children.Add(child);
		}

		public void AddChildren(RemoteOperation[] children)
		{
			_children.AddRange(children);
		}
	}

	/// <summary>
	/// The base the operations of a policy derive from.
	/// </summary>
	public abstract class RemoteOperationBase : RemoteOperation
	{
	}
}
