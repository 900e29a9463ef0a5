/*
 * How much of a record and its references a load or save takes in. Values combine as flags
 * (LateralsHack | Data); each caller's names are kept. The code also compares them as ordered
 * levels (whatToSave >= References): SaveChildren, a package's save from its sheet, lies below
 * References, which rewrites the package's query and template ids from the objects it holds.
 */
using System;

namespace CyviVia.ManagementSuite.Data
{
	[Flags]
	public enum DBLoadSaveLevel
	{
		No = 0,
		HeaderRecord = 0x1,
		Basic = HeaderRecord,
		Base = HeaderRecord,
		JustMe = HeaderRecord,
		ObjectOnly = HeaderRecord,
		TableOnly = HeaderRecord,
		Shallow = HeaderRecord,
		Summary = HeaderRecord,
		Properties = 0x2,
		Data = Properties,
		DataRow = Properties,
		AllColumns = Properties,
		AttributesOnly = Properties,
		Standard = HeaderRecord | Properties,
		StandardDBLoad = Standard,
		Direct = 0x4,
		OneLevel = Direct,
		GUIDs = 0x8,
		SaveChildren = 0x10,
		References = 0x20,
		GUIDsAndItems = GUIDs | References,
		OnlyChildren = SaveChildren,
		Tree = SaveChildren | References,
		Client = 0x40,
		Database = 0x80,
		LateralsHack = 0x100,
		Complete = 0xFFFF,
		All = Complete,
		AllLevels = Complete,
		Everything = Complete,
		FullyPopulated = Complete,
		FullDownload = Complete,
		DB_LOADSAVE_ALL = Complete,
		whole = Complete,
		Yes = Complete
	}
}
