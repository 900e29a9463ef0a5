/*
 * Resource keys for the log data and exception data texts.
 */
namespace Mobile.WinUI
{
	public class LogKeys
	{
		public const string LogData = "LogFile_LogData";
		public const string ExceptionData = "LogFile_ExceptionData";
	}
}
