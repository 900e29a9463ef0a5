using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>Logging infrastructure for apm service log files.</summary>
	public class PerformanceLogging : IDisposable
	{	
		protected PerformanceLogging() {}

		/// <summary>Get an instance of PerformanceLogging</summary>
		/// <param name="context">HttpContext with request information.</param>
		/// <returns>Performance logging instance.</returns>
		public static PerformanceLogging GetInstance(HttpContext context)
		{
			return GetInstance(context.Request.UserHostAddress + " requested policies;");
		}

		/// <summary>Get an instance of PerformanceLogging</summary>
		/// <param name="performanceContext">Context of the generated performance log.</param>
		/// <returns>Performance logging instance.</returns>
		public static PerformanceLogging GetInstance(string performanceContext)
		{
			CheckToSeeIfPerformanceLoggingIsEnabled();
			if ( _loggingEnabled )
			{
				return new RollingPerformanceLog(performanceContext);
			}

			return new PerformanceLogging();
		}

		/// <summary>Mark a time interval for performance logging.</summary>
		/// <param name="checkpoint">Human readable string used to describe this time interval.</param>
		public virtual void SetCheckPoint(string checkpoint) {}

		/// <summary>Write the performance report to the rolling log.</summary>
		protected virtual void ReportResults() {}

		/// <summary>Write the log entry, dispose the log.</summary>
		public void Dispose()
		{
			ReportResults();
		}

		/// <summary>Evaluate performance logging configuration settings.</summary>
		private static void CheckToSeeIfPerformanceLoggingIsEnabled()
		{
			if ( _firstTime )
			{
				// exmaple: <add key="PerformanceLoggingEnabled" value="true" />
				string result = ConfigurationManager.AppSettings["PerformanceLoggingEnabled"];
				if ( !String.IsNullOrEmpty(result) && ("true" == result.ToLower()) )
				{
					InitializeLogging();
				}
				_firstTime = false;
			}
		}

		/// <summary>Determine the maximum performance log size.</summary>
		private static int PerformanceLogSize
		{
			get { return 10485760; /* 10MB before I decided the size was reached */}
		}
		/// <summary>Start up the performance log.</summary>
		private static void InitializeLogging()
		{
			RollingLog.LogPath = System.IO.Path.Combine(Utility.GetLogPath() + @"\", @"log\apmservice.performance.log");
			RollingLog.RollOverSize = PerformanceLogSize;
			_loggingEnabled = true;
		}

		private static bool _firstTime = true;
		private static bool _loggingEnabled = false;

		/// <summary> PerformanceLogging that uses RollingLog to report performance results.</summary>
		protected class RollingPerformanceLog : PerformanceLogging
		{
			private DateTime _start;
			private string _context;
			private List<CheckPointInfo> _checkpoints;
		
			public RollingPerformanceLog(string context)
			{
				_start = DateTime.Now;
				_context = context;
				_checkpoints = new List<CheckPointInfo>();
			}

			public override void SetCheckPoint(string checkpoint)
			{
				CheckPointInfo newCheckpoint;
				newCheckpoint.checkpoint = checkpoint;
				newCheckpoint.milliseconds = ElapsedMillisecondsFromStart();
				_checkpoints.Add(newCheckpoint);
			}

			private double ElapsedMillisecondsFromStart()
			{
				return (DateTime.Now - _start).TotalMilliseconds;
			}

			protected override void ReportResults()
			{
				string performanceLogMessage = "; " + _context + "; " + ElapsedMillisecondsFromStart() + ";";

				foreach(CheckPointInfo checkpoint in _checkpoints)
				{
					performanceLogMessage +=  "  " + checkpoint.checkpoint + "; " + checkpoint.milliseconds + ";";
				}

				RollingLog.Log(performanceLogMessage);
			}

			private struct CheckPointInfo
			{
				public string checkpoint;
				public double milliseconds;
			}
		}
	}
}
