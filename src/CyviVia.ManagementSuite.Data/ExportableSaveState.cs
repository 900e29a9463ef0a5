/*
 * The state of the save pass in progress: whether a save to the database is running, how the
 * items are being saved, and which Guids have been saved under which ID. A nested pass pushes a
 * fresh state and pops the old one back when it ends.
 */
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.Data
{
	public enum SaveTypeEnum
	{
		Normal,
		EasilyTransportable
	}

	public class ExportableSaveState
	{
		private static ExportableSaveState _current = new ExportableSaveState();

		private bool _savingToDB;
		private SaveTypeEnum _saveType = SaveTypeEnum.Normal;
		private readonly Dictionary<string, int> _savedGuids = new Dictionary<string, int>();

		internal static ExportableSaveState Current
		{
			get { return _current; }
		}

		internal Dictionary<string, int> SavedGuids
		{
			get { return _savedGuids; }
		}

		public static bool SavingToDB
		{
			get { return _current._savingToDB; }
			set { _current._savingToDB = value; }
		}

		public static SaveTypeEnum GlobalSaveType
		{
			get { return _current._saveType; }
			set { _current._saveType = value; }
		}

		/// <summary>
		/// Starts a fresh state and returns the one it replaces.
		/// </summary>
		public static ExportableSaveState PushAndResetSaveState()
		{
			ExportableSaveState old = _current;
			_current = new ExportableSaveState();
			return old;
		}

		public static void PopSaveState(ExportableSaveState state)
		{
			_current = state;
		}
	}
}
