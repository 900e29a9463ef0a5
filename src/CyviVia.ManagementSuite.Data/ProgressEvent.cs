/*
 * Progress of long jobs (downloads, imports, upgrades): TriggerEvent hands each step to whoever
 * listens on Progress and writes it to the rolling log. Each kind name the callers use is kept.
 */
using System;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.Data
{
	public enum ProgressEventTypes
	{
		Normal, NormalEvent, StandardText, Status, StatusEvent, STATUS_UPDATE, GeneralStatus, Information,
		Informational, Detail, Step, StepComplete, SubStepStart, SubStepEnd, DownloadingUpdates, WORKING,
		PERCENT, PrgressBar, ProgressEvent, SubTaskPercentComplete, TaskComplete, COMPLETE, Warning,
		Error, ErrorEncountered, Exception, FAILURE, FailureEvent, ProgressError,
		EvtTypeMessage, EvtTypeBump, EvtTypeError, EvtTypePushMax,
		PETNormal, PETWarm, PETHot, PETVerbose, PETActionFailed,
		PE_UPDATE_TEXT, PE_ERROR, PE_BEGIN_AUXIL, PE_SET_AUXIL_PCT,
		PROGRESS_NONE, PROGRESS_PRIMARY, PROGRESS_SECONDARY, PROGRESS_PERCENT, PROGRESS_ITEM_COMPLETE, PROGRESS_ALL_DONE
	}

	public class ProgressEventArgs : EventArgs
	{
		public readonly ProgressEventTypes Type;
		public readonly string Text;

		public ProgressEventArgs(ProgressEventTypes type, string text)
		{
			Type = type;
			Text = text;
		}
	}

	public static class ProgressEvent
	{
		public static event EventHandler<ProgressEventArgs> Progress;

		public static void TriggerEvent(ProgressEventTypes type, string text)
		{
			RollingLog.Log("{0}: {1}", type, text);
			EventHandler<ProgressEventArgs> handler = Progress;
			if (handler != null)
				handler(null, new ProgressEventArgs(type, text));
		}
	}
}
