/*
 * A record the generic load and save of DB handle: its table, its key column and key, and a hook
 * run after a row has filled its EColumn members.
 */
namespace CyviVia.ManagementSuite.Data
{
	public interface DBSaveable
	{
		int ID { get; set; }
		string IDColumnName { get; }
		string TableName { get; }
		void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad);
	}
}
