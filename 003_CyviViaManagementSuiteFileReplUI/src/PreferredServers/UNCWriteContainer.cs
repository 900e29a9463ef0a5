/*
 * Carries the inputs for a share test. UNCShareInfo holds a source share path, turning an http
 * path into UNC form, plus a username and password. UNCWriteContainer maps that source share onto
 * the preferred server once, in its constructor, splitting the result into the preferred-server
 * share and the path below it. UNCPathProcessor later reads those values, the credentials, and the
 * item index and callback it reports status to.
 */
using System;
using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    public class UNCShareInfo
    {
        public string UNCShare { get; set; }
        public string UNCUsername { get; set; }
        public string UNCPassword { get; set; }

        public UNCShareInfo()
        {
            this.UNCShare = String.Empty;
            this.UNCUsername = String.Empty;
            this.UNCPassword = String.Empty;
        }

        public static String ConvertHttpToUNC(String sharepath)
        {
            String returnString = sharepath;
            if (returnString.ToLower().StartsWith("http://"))
            {
                returnString = returnString.Substring(5);
                returnString = returnString.Replace("/", "\\");

            }
            
            return returnString;
        }

        public UNCShareInfo(string sharepath, string username, string password)
        {
            this.UNCShare = UNCShareInfo.ConvertHttpToUNC(sharepath);
            this.UNCUsername = username;
            this.UNCPassword = password;
        }

        /// <summary>
        /// Copies the three strings from the given instance; a null argument throws.
        /// </summary>
        public void Copy(UNCShareInfo copy)
        {
            this.UNCShare = copy.UNCShare;
            this.UNCUsername = copy.UNCUsername;
            this.UNCPassword = copy.UNCPassword;
        }
    }

    public class UNCWriteContainer
    {
        /// <summary>
        /// Gets the unc derived share (\\PreferredServer\derivedShare\path).
        /// </summary>
        public String UNCDerivedShare { get; set; }
        /// <summary>
        /// Gets the unc derived path (\\PreferredServer\Share\derivedPath).
        /// </summary>
        public String UNCDerivedPath { get; set; }
        /// <summary>
        /// Gets the preferred server name.
        /// </summary>
        public String PreferredServerName { get; set; }

        public UNCShareInfo ShareInfo { get; set; }
        /// <summary>
        /// A negative value stops UNCPathProcessor from sending status messages.
        /// </summary>
        public int ItemIndex { get; set; }
        public IStatusCallback Callback { get; set; }

        public UNCWriteContainer(String preferredServer, UNCShareInfo shareInfo, int iItemIndex, IStatusCallback callback)
        {
            //e.g.  \\preferredserver\share\folder\bin
            this.UNCDerivedShare = String.Empty; // the returned share e.g. \\preferredserver\share
            this.PreferredServerName = preferredServer; // the original preferred server e.g. preferredserver
            this.UNCDerivedPath = String.Empty; // appended path e.g. folder\ or folder\bin, etc
            this.ShareInfo = shareInfo;
            this.ItemIndex = iItemIndex;
            this.Callback = callback;
            // Must run after the fields above are set, since it reads ShareInfo and
            // PreferredServerName; a null ShareInfo throws there.
            DerivePerferredServerShare();
        }

        /// <summary>
        /// Given a source path:
        /// http://server/share/
        /// http://server/share/path
        /// \\server\share
        /// \\server\share\path
        /// 
        /// determine the \\server\share for a preferred server is:
        /// 
        /// \\preferredServer\share
        ///
        /// and add the appended path to the returned object.
        /// </summary>
        private void DerivePerferredServerShare()
        {

            // An empty share leaves both derived values empty.
            if (String.IsNullOrEmpty(this.ShareInfo.UNCShare))
                return;

            char[] backslash = { '\\' };

            String[] sourceSegment = this.ShareInfo.UNCShare.Split(backslash);

            // \\server\share will split into 4 objects because of the double start \\
            // sourceSegment[0] = ""
            // sourceSegment[1] = ""
            // sourceSegment[2] = server
            // sourceSegment[3] = share

            if (sourceSegment.Length < 4)
                return;
            
            // Fewer than four segments (not a \\server\share path) returns before this and leaves
            // both values empty. Only the source share name is kept, with the source server
            // replaced by the preferred server, so \\src\data\folder\bin gives \\PS\data.
            this.UNCDerivedShare = String.Format(@"\\{0}\{1}",
                this.PreferredServerName, sourceSegment[3]);

    
                       // if the length of the string is more than 4, that means we need to
            // find more paths cause we are at the root folder (e.g. \\server\share\) -- do not do
            // anything but show the server name and share.
            for (int i = 4; i < sourceSegment.Length; i++)
            {
                // Each extra segment adds itself plus a backslash: folder\bin\ in that example,
                // and just \ for \\src\data\, whose split ends in an empty segment.
                this.UNCDerivedPath += sourceSegment[i] + '\\';
            }

            // Trimming leaves folder\bin, or an empty path in the trailing-backslash case.
            this.UNCDerivedPath = this.UNCDerivedPath.TrimEnd(backslash);
            this.UNCDerivedShare = this.UNCDerivedShare.TrimEnd(backslash);
        }
    }
}
