/*
 * Defines the database exception types, all derived from DatabaseException so callers can catch
 * the whole group with one handler.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
	[Serializable]
	public class DatabaseException : ApplicationException
	{
		/// <summary>
		/// The constructors are internal, so only this assembly creates these exceptions.
		/// NotFoundException alone has a public constructor.
		/// </summary>
		internal DatabaseException(string message) : base(message)
		{
		}

		internal DatabaseException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}

	/// <summary>
	/// Thrown if a query is attempted to be performed without using a SQL INSERT statement.
	/// </summary>
	public class InsertException : DatabaseException
	{
		internal InsertException() : base("You must perform a SQL INSERT statement.")
		{
		}
	}

	/// <summary>
	/// Thrown if an Insert or Update results in a string scoped primary
	/// key error.
	/// </summary>
	public class DuplicateException : DatabaseException
	{
		internal DuplicateException( Exception innerException ) : base( "Duplicate entry already exists.", innerException )
		{
		}
	}


	/// <summary>
	/// Thrown if an Update or Delete fails due to lack of record
	/// </summary>
	public class NotFoundException : DatabaseException
	{
		/// <summary>
		/// For table Computer and id 42, the message reads: Desired record 42 in table Computer was
		/// not found.
		/// </summary>
		public NotFoundException( string table, Object id ) : base( String.Format( "Desired record {0} in table {1} was not found", id, table ))
		{
		}
	}

	/// <summary>
	/// Thrown when a task id names no task.
	/// </summary>
	public class TaskNotFoundException : DatabaseException
	{
		public TaskNotFoundException() : base( "The task was not found." )
		{
		}
	}
}
