/*
 * Decides once, when an instance is built, whether SQL statements go to the rolling log, by
 * reading a LogSQL value under the local machine registry key. When logging is on, it also raises
 * the log's roll-over size. LogSqlWithParameters then writes the statement and one line per
 * parameter, unwrapping OleDbParameter values and rendering byte arrays as hex. The force flag
 * logs even when the registry switch is off, and any failure while logging is swallowed so callers
 * never see it.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// SQL Logger
	/// </summary>
	public class SqlLogger
	{
		/// <summary>
		/// Set only in the constructor, so a later change to the registry value does not affect an
		/// existing instance.
		/// </summary>
		private bool	_shouldLogSql;
		
		public SqlLogger()
		{
			_shouldLogSql = ShouldLogSql();
			if (_shouldLogSql)
			{
				// Adds 20 MB to whatever the shared RollingLog setting holds at that moment, once
				// for every instance built while logging is on.
				RollingLog.RollOverSize += 20 * 1024 * 1024;
			}
		}
		
		protected virtual bool ShouldLogSql()
		{
			bool	retVal = false;
			
			try
			{
				// At the earliest possible opportunity, determine if we need to log SQL
				RegistryKey	dalsalorReg	= Registry.LocalMachine.OpenSubKey("Software\\CyviVia\\ManagementSuite");
				if (dalsalorReg != null)
				{
					System.Object	logSql = dalsalorReg.GetValue("LogSQL");
					// Only a DWORD value of exactly 1 turns logging on: a string "1", any other
					// number, or a missing value or key all leave the result false.
					if (logSql != null && logSql is System.Int32 && (System.Int32)logSql == 1)
					{
						retVal = true;
					}
					
					dalsalorReg.Close();
				}
			}
			catch (System.Exception)
			{
				// Fail silently
			}
			
			return retVal;
		}

        /// <summary>
        /// Easier way to log things
        /// </summary>
        /// <param name="fmt">How to format</param>
        /// <param name="parameters">Parameters of formatting</param>
		protected virtual void Log(string fmt, params Object[] parameters)
		{
			RollingLog.Log(fmt, parameters);
		}
		
		public void LogSqlWithParameters(string sql, Object[] parameters)
		{
			LogSqlWithParameters(false, sql, parameters);
		}
		
		public void LogSqlWithParameters(bool force, string sql, Object[] parameters)
		{
			// Log the SQL and the parameters, if requested
			try
			{
				// With force set, the statement is logged even when the registry switch is off.
				if (!_shouldLogSql && !force)
					return;

				Log("SQLLOG: {0}", sql);
				if (parameters != null)
				{
					foreach (Object param in parameters)
					{
						Object	paramValue = param;

						if (paramValue == null)
						{
							Log("\tSQLLOG(PARAM): NULL parameter");
							continue;
						}

						// Address auto-unboxed values
						if (paramValue is OleDbParameter)
							paramValue = ((OleDbParameter) paramValue).Value;
						
						// An OleDbParameter whose Value is null prints "<null>", while a null
						// array entry prints the separate "NULL parameter" line above.
						string paramString = paramValue == null ? "<null>" : paramValue.ToString();

						// Format binary for human consumption
						if (paramValue is byte[])
						{
							StringBuilder	paramBuilder = new StringBuilder();

							paramBuilder.Append("0x");
							foreach (byte b in (byte []) paramValue)
							{
								// Two uppercase hex digits per byte, so the bytes {0x0A, 0xFF} are
								// logged as "0x0AFF".
								paramBuilder.AppendFormat("{0:X2}", b);
							}

							paramString = paramBuilder.ToString();
						}

						Log("\tSQLLOG(PARAM): {0}", paramString);
					}
				}
			}
			catch (System.Exception)
			{
				// Fail silently
			}
		}
	}

}
