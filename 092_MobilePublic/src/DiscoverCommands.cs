/*
 * Request and result contracts for discovery runs over devices, users and groups. Each request
 * carries an array of credentials. Each result wraps a shared CommandResults, which names the
 * handling server type, together with a count of items discovered.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public {
	[DataContract]
	public class GetDevicesCommandData {
		[DataMember]
		public Credentials[] Creds;

		public GetDevicesCommandData() {
			// Allocates one slot but leaves it null, so the caller must set Creds[0] before
			// sending.
			this.Creds = new Credentials[1];
		}
	}

	[DataContract]
	public class GetUsersCommandData {
		[DataMember]
		public Credentials[] Creds;

		public GetUsersCommandData() {
			this.Creds = new Credentials[1];
		}
	}

	[DataContract]
	public class GetGroupsCommandData {
		[DataMember]
		public Credentials[] Creds;

		public GetGroupsCommandData() {
			this.Creds = new Credentials[1];
		}
	}

	[DataContract]
	public class CommandResults {

		[DataMember]
		public ServerTypes HandlerName;

	}
	[DataContract]
	public class GetDevicesCommandResults {
		[DataMember]
		public CommandResults CommonResults;

		[DataMember]
		public int NumberDevicesDiscovered;

		public GetDevicesCommandResults() {
			// Creates the shared part up front so HandlerName can be set without a null check. The
			// discovered count starts at zero.
			this.CommonResults = new CommandResults();
		}
	}

	[DataContract]
	public class GetUsersCommandResults {
		[DataMember]
		public CommandResults CommonResults;

		[DataMember]
		public int NumberUsersDiscovered;

		public GetUsersCommandResults() {
			this.CommonResults = new CommandResults();
		}
	}

	[DataContract]
	public class GetGroupsCommandResults {
		[DataMember]
		public CommandResults CommonResults;

		[DataMember]
		public int NumberGroupsDiscovered;

		public GetGroupsCommandResults() {
			this.CommonResults = new CommandResults();
		}
	}
}
