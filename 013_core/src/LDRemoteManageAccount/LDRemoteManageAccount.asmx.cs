using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;

namespace LDRemoteManageAccount
{
    public class LDRemoteManageAccount : System.Web.Services.WebService
    {
        public LDRemoteManageAccount()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
        }

        #region Component Designer generated code
		
        //Required by the Web Services Designer 
        private IContainer components = null;
				
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);		
        }
		
        #endregion

        [WebMethod]
        public string HelloWorld3() 
        {
            return "Hello World3";
        }

        /// <summary>
        /// The interface of Query account
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int QueryLocalAccountInformationByHostIP(string command, string hostIP, out string output)
        {
            output = "";
            int ret = -1;
            try
            {
                string args = LDRemoteManageAccount.ARG_REMOTEQUERY_ACCOUNT;

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch(System.Exception ex)
            {
                string err = ex.Message;
            }
            return ret; 
        }


        /// <summary>
        /// This is for test
        /// </summary>
        [WebMethod]
        public int StartNotepadByHostIP(string hostIP ,out string output)
        {
            output = "";
            int ret = -1;
            try
            {
                ret = RemoteExecute(hostIP, "notepad" ,"", out output);
            }
            catch{}
            return ret;
        }

        /// <summary>
        /// The interface of delete account
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int DeleteLocalAccountByHostIP(string command, string hostIP, string userName, out string output)
        {
            FormatArg(ref userName);
            output = "";
            int ret = -1;
            try
            {
                string args = System.String.Format(LDRemoteManageAccount.ARG_REMOTE_DELETE_ACCOUNT, userName);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of Add account
        /// </summary>
        [WebMethod]
        public int AddLocalAccountByHostIP(string command, string hostIP, string userName, string fullName, string description,
            string password, bool mustChangePassword, bool notChangePassword,
            bool passwordNeverExpire, bool accountDisabled, out string output)
        {
            FormatArg(ref userName);
            FormatArg(ref fullName);
            FormatArg(ref description);
            FormatArg(ref password);

            output = "";
            int ret = -1;
            try
            {
                string args = LDRemoteManageAccount.ARG_REMOTE_ADD_ACCOUNT;
                args = System.String.Format(args, userName, fullName, description, password, 
                    mustChangePassword.ToString().ToUpper(), notChangePassword.ToString().ToUpper(), 
                    passwordNeverExpire.ToString().ToUpper(), accountDisabled.ToString().ToUpper());

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of Edit Account
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int EditLocalAccountByHostIP(string command, string hostIP, string userName, string fullName, string description,
            string password, bool mustChangePassword, bool notChangePassword,
            bool passwordNeverExpire, bool accountDisabled, bool accountLocked, 
            string profilePath, string logonScript, string homeFolder, string homeDirDrive, 
            string addMemberString, string removeMemberString, out string output)
        {
            FormatArg(ref userName);
            FormatArg(ref fullName);
            FormatArg(ref description);
            FormatArg(ref password);
            FormatArg(ref profilePath);
            FormatArg(ref logonScript);
            FormatArg(ref homeFolder);
            FormatArg(ref homeDirDrive);
            FormatArg(ref addMemberString);
            FormatArg(ref removeMemberString);

            output = "";
            int ret = -1;
            try
            {
                string args = LDRemoteManageAccount.ARG_REMOTE_EDIT_ACCOUNT;
                args = System.String.Format(args, userName, fullName, description, password,
                    mustChangePassword.ToString().ToUpper(), notChangePassword.ToString().ToUpper(),
                    passwordNeverExpire.ToString().ToUpper(), accountDisabled.ToString().ToUpper(),
                    accountLocked.ToString().ToUpper(), profilePath, logonScript, homeFolder, homeDirDrive, 
                    addMemberString, removeMemberString);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of Reset user password
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int ResetUserPasswordByHostIP(string command, string hostIP, string username, string password, out string output)
        {
            FormatArg(ref username);
            FormatArg(ref password);

            output = "";
            int ret = -1;
            try
            {
                string args = System.String.Format(LDRemoteManageAccount.ARG_REMOTE_RESET_USER_PASSWORD, username, password);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        #region Local group methods

        /// <summary>
        /// The interface of Add group
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int AddLocalGroupByHostIP(string command, string hostIP, string groupname, string comment, string addMemberString, string removeMemberString, out string output)
        {
            FormatArg(ref groupname);
            FormatArg(ref comment);
            FormatArg(ref addMemberString);
            FormatArg(ref removeMemberString);
            output = "";
            int ret = -1;
            try
            {
                string args = LDRemoteManageAccount.ARG_REMOTE_ADD_GROUP;
                args = System.String.Format(args, groupname, comment, addMemberString, removeMemberString);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of edit group
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int EditLocalGroupByHostIP(string command, string hostIP, string groupname, string comment, string addMemberString, string removeMemberString, out string output)
        {
            FormatArg(ref groupname);
            FormatArg(ref comment);
            FormatArg(ref addMemberString);
            FormatArg(ref removeMemberString);

            output = "";
            int ret = -1;
            try
            {
                string args = LDRemoteManageAccount.ARG_REMOTE_EDIT_GROUP;
                args = System.String.Format(args, groupname, comment, addMemberString, removeMemberString);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of delete group
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int DeleteLocalGroupByHostIP(string command, string hostIP, string groupname, out string output)
        {
            FormatArg(ref groupname);
            output = "";
            int ret = -1;
            try
            {
                string args = System.String.Format(LDRemoteManageAccount.ARG_REMOTE_DELETE_GROUP, groupname);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        /// <summary>
        /// The interface of rename group
        /// </summary>
        /// <param name="hostIP">The target machine ip</param>
        /// <param name="output">command output</param>
        /// <returns>RAXfer err code</returns>
        [WebMethod]
        public int RenameLocalGroupByHostIP(string command, string hostIP, string groupname, string newname, out string output)
        {
            FormatArg(ref groupname);
            FormatArg(ref newname);
            output = "";
            int ret = -1;
            try
            {
                string args = System.String.Format(LDRemoteManageAccount.ARG_REMOTE_RENAME_GROUP, groupname, newname);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        #endregion

        /// <summary>
        /// The interface of Rename User
        /// </summary>
        [WebMethod]
        public int RenameLocalAccountByHostIP(string command, string hostIP, string username, string newname, out string output)
        {
            FormatArg(ref username);
            FormatArg(ref newname);
            output = "";
            int ret = -1;
            try
            {
                string args = System.String.Format(LDRemoteManageAccount.ARG_REMOTE_RENAME_ACCOUNT, username, newname);

                // Remote execute the command
                ret = RemoteExecute(hostIP, command, args, out output);
            }
            catch{}
            return ret; 
        }

        #region Remote methods

        /// <summary>
        /// Remote Execute
        /// </summary>
        private int RemoteExecute(string hostIP, string command, string arg, out string output)
        {
            output = "";
            bool waitForFinish = true;
            int timeout = LDRemoteManageAccount.LD_TIMEOUT;

            RAXFerAPI raxAPI = new RAXFerAPI();
            raxAPI.hostIP = System.Net.IPAddress.Parse(hostIP);



            WriteLog("Command: " + command);
            WriteLog("Arg: " + arg);
            return raxAPI.remoteExecute(command, arg, waitForFinish, timeout, out output);
        }

        /// <summary>
        /// Format the input arguments for LReAPI
        /// LReAPI use " and \ as their useful symbols, but normal doesn't have such symbols
        /// In order for LReAPI, change the " to 18H and \ to 19H
        /// </summary>
        private void FormatArg(ref string arg)
        {
            string temp = arg;
            byte quote = 0x18;
            byte backslash = 0x19;
            char c1 = System.Convert.ToChar(34);
            char c2 = System.Convert.ToChar(92);
            temp = temp.Replace(c1, System.Convert.ToChar(quote));
            temp = temp.Replace(c2, System.Convert.ToChar(backslash));
            arg = temp;
        }

        private void WriteLog(string log)
        {
        }

        #endregion

        #region Members

        private static int LD_TIMEOUT = 200000;

        private static string ARG_REMOTEQUERY_ACCOUNT = "\"QUERY\"";
        private static string ARG_REMOTE_DELETE_ACCOUNT = "\"DELETEUSER\" \"{0}\"";
        private static string ARG_REMOTE_ADD_ACCOUNT = "\"ADDUSER\" \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\"";
        private static string ARG_REMOTE_EDIT_ACCOUNT = "\"EDITUSER\" \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" \"{8}\" \"{9}\" \"{10}\" \"{11}\" \"{12}\" \"{13}\" \"{14}\"";
        private static string ARG_REMOTE_RENAME_ACCOUNT = "\"RENAMEUSER\" \"{0}\" \"{1}\"";
        private static string ARG_REMOTE_RESET_USER_PASSWORD = "\"RESETPASSWORD\" \"{0}\" \"{1}\"";

        private static string ARG_REMOTE_ADD_GROUP = "\"ADDGROUP\" \"{0}\" \"{1}\" \"{2}\" \"{3}\"";
        private static string ARG_REMOTE_EDIT_GROUP = "\"EDITGROUP\" \"{0}\" \"{1}\" \"{2}\" \"{3}\"";
        private static string ARG_REMOTE_DELETE_GROUP = "\"DELETEGROUP\" \"{0}\"";
        private static string ARG_REMOTE_RENAME_GROUP = "\"RENAMEGROUP\" \"{0}\" \"{1}\"";

        #endregion
    }
}
