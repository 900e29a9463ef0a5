/*
 * Marks a task ID as delegated by setting bit 30, and strips that flag to recover the plain ID.
 * For example, TaskIdForDelegatedTask(5) gives 0x40000005, IsDelegatedTask accepts that value, and
 * DelegatedTaskId turns it back into 5.
 */
namespace CyviVia.ManagementSuite.Database.Tasks
{
	/// <summary>
	/// Holds helper methods for delegated tasks.
	/// </summary>
	public class TaskDelegation
	{
		// TaskMask is set if the task ID was delegated from someone else's core.
		private const int DelegatedTaskBit	= 0x40000000;
		/// <summary>
		/// Clears bit 30 and also bit 31, so the sign bit never survives DelegatedTaskId.
		/// </summary>
		private const int DelegatedTaskMask	= 0x3fffffff;
		/// <summary>
		/// Determines whether a task is delegated from somewhere else.
		/// </summary>
		/// <returns></returns>
		public static bool IsDelegatedTask( int taskId )
		{
			return DelegatedTaskBit == (taskId & DelegatedTaskBit);
		}

		public static bool IsDelegatedTask( uint taskId )
		{
			return IsDelegatedTask( unchecked((int)taskId) );
		}

		/// <summary>
		/// Who delegated a task to this core.
		/// </summary>
		public enum DelegationType
		{
			none = 0,
			scheduler = 1
		}

		public static int DelegatedTaskId( int taskId )
		{
			return DelegatedTaskMask & taskId;
		}

		public static int TaskIdForDelegatedTask( int delegatedTaskId )
		{
			return DelegatedTaskBit | delegatedTaskId;
		}
	}

}
