/*
 * Command queue and string key-value store. QueueCommand returns a GUID string, and the other
 * members address commands by that GUID. A helper takes unprocessed commands of the given types,
 * which marks them in progress, then marks each one finished, failed or not, with status data.
 * Services read commands by type and state. The supporting-data members read and write string
 * pairs, with a default for missing keys.
 */
using Commands.Public;
using System.Collections.Generic;

namespace Mobile.Business.Database
{
	public interface ICommandsDb
	{
		// End users
		string QueueCommand( string type, string data, string owner );

		// Helper app
		void MarkCommandInProgress( string guid );
		void MarkCommandFinished( string guid, bool failed, StatusData statusData );
		/// <summary>
		/// Fetching and marking happen in one call, so a command returned here is already in
		/// progress.
		/// </summary>
		Command[] GetUnprocessedCommandsAndMarkInProgress( string[] typesToGet );

		// Service
		Command[] GetCommandsOfTypes( string[] commandTypes );
		Command[] GetCommandsInStateOfTypes(CommandState state, string[] commandTypes );
		string GetLogDataForCommand( string commandGuid );
		Command[] GetSuccessfulCommandsOfTypes( string[] commandTypes );

		// Debug
		Command[] GetAllCommands();
		void DeleteCommands( string[] commandGuids );

		Dictionary< string, string > GetSupportingData();
		void DeleteSupportingData();
		void DeleteSupportingData(string key);
		string GetSupportingDataForKey( string key, string defaultValueIfNotFound );
		void InsertSupportingData( Dictionary< string, string > data );
		void InsertSupportingData( List< string > keys, List< string > values );
		void InsertSupportingData( string key, string value );
	}
}
