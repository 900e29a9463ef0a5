/*
 * Each overload writes one Trace line prefixed with "LaunchPad - Cloud" and the local time,
 * optionally followed by a status code, then the message and any exception text.
 */
using System;
using System.Net;

namespace LaunchPad
{
	public class Logging
	{
		public static void Log(object obj)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("LaunchPad - Cloud:{0}: {1}", DateTime.Now, obj));
		}
		
		public static void Log(object obj, HttpStatusCode statusCode)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("LaunchPad - Cloud:{0}:{1}: {2}", DateTime.Now, statusCode, obj));
		}
		
		public static void Log(object obj, Exception exception)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("LaunchPad - Cloud:{0}: {1} - {2}", DateTime.Now, obj, exception));
		}
		
		public static void Log(object obj, Exception exception, HttpStatusCode statusCode)
		{
			// With status 400 this gives "LaunchPad - Cloud:{time}:BadRequest: {message} -
			// {exception}".
			System.Diagnostics.Trace.WriteLine(string.Format("LaunchPad - Cloud:{0}:{1}: {2} - {3}", DateTime.Now, statusCode, obj, exception));
		}
	}
}
