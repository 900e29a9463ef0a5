/*
 * Copies a file from an ftp URL or from any other path into a target folder, writing first to a
 * .tmp file and replacing the final file only once the copy has finished. FTP sources go through
 * an HTTP proxy when the patch source settings ask for one, and otherwise through the IPWorks FTP
 * component, whose directory-list and transfer event handlers fill the size and output fields used
 * for progress. Other paths are read in chunks from a stream supplied by StreamHelper. Progress
 * and errors go out through ProgressEvent, and failures return false instead of throwing.
 */
using System;
using System.IO;
using System.Web;
using nsoftware.IPWorks;

using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.Data;


namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Summary description for Downloader.
	/// </summary>
	public class Downloader
	{
		/// <summary>
		/// Read buffer size for path sources: 64 * 1024 = 65536 bytes.
		/// </summary>
		protected const int CHUNKSIZE = 64 * 1024;
		/// <summary>
		/// Expected size in bytes and the divisor for percent progress; the FTP listing or
		/// StreamHelper sets it, and each download resets it to 0 first.
		/// </summary>
		private long _FileSize;
		/// <summary>
		/// Written by ftpc_OnTransfer and only open while the FTP Download call runs inside its
		/// using block.
		/// </summary>
		private Stream _ftpOutputStream;
		private long _totalBytesWritten;

		public Downloader()
		{
		}

		/// <summary>
		/// The fields above are shared per instance and reset per call, so one Downloader should
		/// run only one download at a time.
		/// </summary>
		public bool DownloadFile(string srcFullPath,string targetDir,string displayName,string destFilename)
		{
			string path = srcFullPath;
			// For example, targetDir C:\p and destFilename a.exe give C:\p\a.exe and the temporary
			// file C:\p\a.exe.tmp.
			string localPath = Path.Combine(targetDir, destFilename);
			string tempFilename = localPath + ".tmp";
			DateTime srcFileLastWriteTime = DateTime.MinValue;

			try
			{
				try
				{
					Directory.CreateDirectory(targetDir);
				}
				catch{} // ignore exceptions

				byte[] buff = new byte[CHUNKSIZE];
				
				// zero out the filesize, since we now track by bytes written, not the length of the inputstream that we don't completely control
				_FileSize = 0;
				_totalBytesWritten = 0;

				if(path.StartsWith("ftp"))
				{
					string filepath = path.Substring(path.IndexOf('/', "ftp://".Length));
					string remotepath = filepath.Substring(0, filepath.LastIndexOf('/'));
					string remotehost = path.Substring("ftp://".Length, path.IndexOf('/', "ftp://".Length) - "ftp://".Length);


	
					// The HTTP route is taken only when both settings are true, and it then
					// fetches the whole ftp URL through the proxy into the temporary file.
					if(PatchSources.Sources.HttpSquidProxy && PatchSources.Sources.UseProxyServer)
						{
							// must use http because squid doesn't handle anonymous ftp w/out username/password
							Http httpc = new Http("IPWORKS_RUNTIME_LICENSE_KEY");

							httpc.ProxyServer = PatchSources.Sources.ProxyServerAddress;
							httpc.ProxyPort = int.Parse(PatchSources.Sources.ProxyServerPort);
							httpc.ProxyUser = PatchSources.Sources.ProxyServerUserName;
							httpc.ProxyPassword = PatchSources.Sources.ProxyServerPassword;
							// this next line doesn't seem to be necessary
							httpc.OtherHeaders = "Proxy-Connection: Keep-Alive";
							
							httpc.LocalFile = tempFilename;
							httpc.Get(path);
							ProgressEvent.TriggerEvent(ProgressEventTypes.PE_UPDATE_TEXT,
								String.Format(PatchResources.GetString("EventText.DownloadingFileNoSize"), displayName));
						}
					else
						{
					Ftp ftpc = new Ftp("IPWORKS_RUNTIME_LICENSE_KEY");
					ftpc.Passive = true;
					ftpc.User = "anonymous";
					ftpc.Password = "none@patchsource.example";
					ftpc.RemoteHost = remotehost;
					ftpc.TransferMode = FtpTransferModes.tmBinary;
					if(PatchSources.Sources.UseProxyServer == true)
					{
						// Proxy types 0 to 3 are cast straight to FtpFirewallTypes, and any other
						// value falls back to SOCKS4.
						if(PatchSources.Sources.ProxyServerType >= 0 && PatchSources.Sources.ProxyServerType <= 3)
							ftpc.FirewallType = (FtpFirewallTypes)PatchSources.Sources.ProxyServerType;
						else
							ftpc.FirewallType = FtpFirewallTypes.fwSOCKS4;
						ftpc.FirewallHost = PatchSources.Sources.ProxyServerAddress;
						ftpc.FirewallPort = int.Parse(PatchSources.Sources.ProxyServerPort);
						ftpc.FirewallUser = PatchSources.Sources.ProxyServerUserName;
						ftpc.FirewallPassword = PatchSources.Sources.ProxyServerPassword;
					}	
					ftpc.Logon();
					ftpc.RemotePath = remotepath;
					// The remote file is looked up by displayName, not by the last segment of the
					// URL.
					ftpc.RemoteFile = displayName;
					// The listing raises OnDirList, and its handler stores the size before the
					// transfer starts; if nothing matches, the size stays 0 and the no-size text
					// is shown.
					ftpc.OnDirList += new Ftp.OnDirListHandler(ftpc_OnDirList);
					ftpc.ListDirectoryLong();
					// go ahead and reset the local file
					ftpc.LocalFile = "";

					if(_FileSize > 0)
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PE_UPDATE_TEXT,
							String.Format(PatchResources.GetString("EventText.DownloadingFile"),
							displayName, _FileSize/1024));
						ProgressEvent.TriggerEvent(ProgressEventTypes.PE_SET_AUXIL_PCT, "0");
					}
					else
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PE_UPDATE_TEXT,
							String.Format(PatchResources.GetString("EventText.DownloadingFileNoSize"), displayName));
					}
					
					// The handler is attached before the output stream is opened, and the stream
					// is closed as soon as Download returns, before logoff.
					ftpc.OnTransfer += new Ftp.OnTransferHandler(ftpc_OnTransfer);
					using(_ftpOutputStream = File.Create(tempFilename))
					{
						ftpc.Download();
					}
					ftpc.Logoff();
					ftpc.Dispose();
						}
				}
				else
				{
					// A null stream counts as failure and is reported, adding
					// StreamHelper.LastError when that is not empty; otherwise the out parameters
					// give the size and the source's last write time.
					Stream inputStream = StreamHelper.GetStreamForPath(path, out _FileSize, out srcFileLastWriteTime);
					try
					{
						if(inputStream == null )
						{
							ProgressEvent.TriggerEvent(ProgressEventTypes.PE_ERROR, 
								String.Format(PatchResources.GetString("EventText.FailedToDownloadFile"), displayName));
							if(StreamHelper.LastError.Length > 0)
							{
								ProgressEvent.TriggerEvent(ProgressEventTypes.PE_ERROR, 
									StreamHelper.LastError);
							}
							return false;
						}
						ProgressEvent.TriggerEvent(ProgressEventTypes.PE_UPDATE_TEXT, 
							String.Format(PatchResources.GetString("EventText.DownloadingFile"), displayName, _FileSize/1024));
						
						using(BinaryReader inputReader = new BinaryReader(inputStream))
						{
							using(FileStream outputFile = new FileStream(tempFilename, FileMode.Create, FileAccess.Write, FileShare.Read))
							{
								long bytesWritten = 0;

								ProgressEvent.TriggerEvent(ProgressEventTypes.PE_BEGIN_AUXIL, 
									String.Format(PatchResources.GetString("ProgressEvent.DownloadingFile"),
									displayName));
								int bytesReadInChunk=0;
					
								do 
								{
									bytesReadInChunk = inputReader.Read(buff, 0,
										CHUNKSIZE);
									if(bytesReadInChunk < 0)
									{
										inputReader.Read(buff, 0,
											CHUNKSIZE);
										throw new Exception(PatchResources.GetString("EventText.Error"));
									}

									outputFile.Write(buff, 0, bytesReadInChunk);
									bytesWritten += bytesReadInChunk;
									// Percent uses integer math: 32768 of 131072 bytes gives 25.
									// The loop ends when Read returns 0, and that last pass writes
									// nothing but still sends a progress event.
									ProgressEvent.TriggerEvent(ProgressEventTypes.PE_SET_AUXIL_PCT,
										String.Format("{0}",
										bytesWritten*100/_FileSize));
								} while(bytesReadInChunk > 0);
							} // using (outputFile)
						} // using(inputReader)
					} // try
					finally 
					{ 
						if(inputStream != null) 
							inputStream.Close(); 
					}
				}
				// The old destination file is removed only after the temporary copy is complete,
				// and File.Delete does nothing when it is absent, so a first download also works.
				File.Delete(localPath);
				File.Move(tempFilename, localPath);
				// Only path sources supply a last write time; FTP and HTTP downloads keep the time
				// they were written locally.
				if(srcFileLastWriteTime != DateTime.MinValue)
				{
					File.SetLastWriteTime(localPath, srcFileLastWriteTime);
				}
				return true;
			
			}
			catch(Exception e)
			{
				string errStr = e.Message;
	
				// Removes the partial temporary file; File.Delete does nothing if the file was
				// never created.
				File.Delete(tempFilename);

				if(e is IPWorksException)
				{
					errStr = TranslateIPWorksError(e as IPWorksException);
				}
				ProgressEvent.TriggerEvent(ProgressEventTypes.PE_ERROR, 
					string.Format(PatchResources.GetString("MessageText.DownloadFailed"), displayName));
				ProgressEvent.TriggerEvent(ProgressEventTypes.PE_ERROR, errStr);

				return false;
			}
		}
		/// <summary>
		/// Replaces only FTP reply 425, which means the data connection could not be opened, with a
		/// resource text; other messages pass through unchanged.
		/// </summary>
		private string TranslateIPWorksError(IPWorksException ex)
		{
			if (ex.Message.IndexOf("FTP protocol error. 425") != -1)
				return PatchResources.GetString("IPWorks.Error425");
			else
				return ex.Message;
		}

		private void ftpc_OnDirList(object sender, FtpDirListEventArgs e)
		{
			_FileSize = e.FileSize;
		}
		private void ftpc_OnTransfer(object sender, FtpTransferEventArgs e)
		{
			// Percent uses integer math, so 300000 of 1200000 bytes gives 25; when the size is
			// unknown, data is written but no percent is sent.
			_ftpOutputStream.Write(e.TextB, 0, e.TextB.Length);
			_totalBytesWritten += e.TextB.Length;
			if(_FileSize > 0)
			{
				ProgressEvent.TriggerEvent(ProgressEventTypes.PE_SET_AUXIL_PCT,
					string.Format("{0}", _totalBytesWritten*100/_FileSize));
			}
		}
	}
}
