/*
 * A changed record's revision goes up so that the cores that synchronize it take the change. No
 * core synchronizes records here, so no request is queued for one: the new revision is written.
 */
using System;

namespace CyviVia.ManagementSuite.Data
{
	public partial class Exportable
	{
		public void IncrementRevisionAndAddCoreRequest()
		{
			Revision++;
			if (ID > 0 && IsStoredInTable)
				DB.db.ExecuteNonQueryP(String.Format("UPDATE {0} SET Revision = ? WHERE {1} = ?", TableName, IDColumn), Revision, ID);
		}
	}
}
