/*
 * Builds the file replication description for a preferred server. FRTarget copies the server's
 * write credentials, name and ID, then wraps each of the server's source paths in an FRSource.
 * Both converting constructors pass passwords through Encrypterizer.EncryptString, so the Password
 * fields hold that output rather than the value read in. The parameterless constructors leave
 * every field at its default, so Sources stays null.
 */
using System.Collections.Generic;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class FRSource
	{
		public string Path;
		public string Username;
		public string Password;
        public int ID; //the ID of the source for FRTarget tracking of sources
        public int Mirroring; //whether or not this source is mirrored on the target
		public string SourceAgentHostName;
		public string SourceAgentIPAddress;

        public FRSource()
        {
        }

        public FRSource(FileReplSourcePath source)
        {
            Username = source.Username;
            Path = source.SourcePath;
            Password = Encrypterizer.EncryptString(source.Password);
            ID = source.ID;
            // A null Mirroring in the source record becomes 0 rather than being left unset.
            if (source.Mirroring.HasValue)
                Mirroring = source.Mirroring.Value;
            else
                Mirroring = 0;
			SourceAgentHostName = source.SourceAgentHostName;
			SourceAgentIPAddress = source.SourceAgentIPAddress;
        }
	}

	public class FRTarget
	{
		public string Username;
		public string Password;
		public string Name;
        public int ID; //the prefserver Id for FRTarget tracking of sources
        public List<FRSource> Sources;

        public FRTarget()
        {
        }

        public FRTarget(PreferredServer server)
        {
            Username = server.WriteUsername;
            Password = Encrypterizer.EncryptString(server.WritePassword);
            Name = server.Name;
            ID = server.ID;
            // Sources keeps the order of server.SourcePaths, with one FRSource per path.
            Sources = new List<FRSource>();

            FRSource src;
            foreach (FileReplSourcePath p in server.SourcePaths)
            {
                src = new FRSource(p);

                Sources.Add(src);
            }
        }
	}
}
