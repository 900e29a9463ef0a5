/*
 * Defines the formatter contract the synchronizers use. A formatter fills a query template for the
 * target database and turns id lists into text, object arrays or '?' marker lists.
 */
using System.Data;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for IQueryFormatter.
	/// </summary>
	public interface IQueryFormatter
	{
		string Format(Sql.QueryId queryId, params object[] args);

		string GetQuery(Sql.QueryId queryId);

		string BuildCommaDelimmetedStringFromArray(int[] idList);

		string BuildCommaDelimmetedStringFromDataTable(DataTable idList);

		object[] BuildObjectArrayFromDataTable(DataTable idList);

		string BuildQuestionMarkStringByNumber(int count);
	}
}
