/*
 * Lists one folder of a package source: the sub-folders and the files matching a filter, by name,
 * sorted, below BaseDirectory (the folder ending with its separator). The folder is a local path,
 * a UNC share, or a web folder whose listing page links its entries (links ending with / are
 * folders). The static helpers tell whether a web file is an HTML page, which server a path names,
 * and the code page of the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class FileList
	{
		private string _baseDirectory;
		private string[] _directories;
		private string[] _files;

		/// <summary>
		/// Lists directory; web folders are read with the credentials given (the process's own
		/// when null). The core is the one the console works with.
		/// </summary>
		public FileList(string directory, string filter, string core, ICredentials credentials)
		{
			List<string> directories = new List<string>();
			List<string> files = new List<string>();
			// Each ';'-separated pattern of the filter ("*.vbs;*.js") matches a name.
			Regex match = new Regex("^(" + String.Join("|", Array.ConvertAll((String.IsNullOrEmpty(filter) ? "*" : filter).Split(';'), p => Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", "."))) + ")$", RegexOptions.IgnoreCase);
			if (IsWebPath(directory))
			{
				_baseDirectory = directory.EndsWith("/") ? directory : directory + "/";
				string page;
				using (WebClient client = new WebClient())
				{
					client.Credentials = credentials ?? CredentialCache.DefaultCredentials;
					page = client.DownloadString(_baseDirectory);
				}
				Uri baseUri = new Uri(_baseDirectory);
				foreach (Match link in Regex.Matches(page, "href\\s*=\\s*[\"']?([^\"' >]+)", RegexOptions.IgnoreCase))
				{
					Uri target = new Uri(baseUri, WebUtility.HtmlDecode(link.Groups[1].Value));
					string relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(target).ToString());
					if (relative.Length == 0 || relative.StartsWith("..") || relative.Contains("?") || relative.Contains("#") || relative.Contains(":"))
						continue;
					string name = relative.TrimEnd('/');
					if (name.Contains("/"))
						continue;
					if (relative.EndsWith("/"))
					{
						if (!directories.Contains(name))
							directories.Add(name);
					}
					else if (match.IsMatch(name) && !files.Contains(name))
						files.Add(name);
				}
			}
			else
			{
				char separator = directory.StartsWith(@"\\") || directory.Contains(@"\") ? '\\' : Path.DirectorySeparatorChar;
				_baseDirectory = directory.EndsWith(separator.ToString()) ? directory : directory + separator;
				foreach (string path in Directory.GetDirectories(directory))
					directories.Add(Path.GetFileName(path));
				foreach (string path in Directory.GetFiles(directory))
				{
					if (match.IsMatch(Path.GetFileName(path)))
						files.Add(Path.GetFileName(path));
				}
			}
			directories.Sort(StringComparer.OrdinalIgnoreCase);
			files.Sort(StringComparer.OrdinalIgnoreCase);
			_directories = directories.ToArray();
			_files = files.ToArray();
		}

		public string BaseDirectory
		{
			get { return _baseDirectory; }
		}

		public string[] Directories
		{
			get { return _directories; }
		}

		public string[] Files
		{
			get { return _files; }
		}

		private static bool IsWebPath(string path)
		{
			return path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True when the web server answers the URL with an HTML page. A server asking for
		/// credentials is asked again with those the provider gives, which are returned in
		/// credentials.
		/// </summary>
		public static bool IsHTMLContent(string url, ref ICredentials credentials, IAuthProvider provider)
		{
			for (int attempt = 0; ; attempt++)
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = "HEAD";
				request.Credentials = credentials ?? CredentialCache.DefaultCredentials;
				try
				{
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
						return response.ContentType != null && response.ContentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase);
				}
				catch (WebException e)
				{
					HttpWebResponse response = e.Response as HttpWebResponse;
					string username, password;
					if (attempt > 0 || provider == null || response == null || response.StatusCode != HttpStatusCode.Unauthorized
						|| !provider.GetHttpAuthCredentils(url, out username, out password))
						throw;
					credentials = new NetworkCredential(username, password);
				}
			}
		}

		/// <summary>
		/// The server a path names: the host of a URL, the server of a UNC path; empty for a
		/// local path.
		/// </summary>
		public static string ServerFromDirectory(string directory)
		{
			if (String.IsNullOrEmpty(directory))
				return "";
			if (directory.StartsWith(@"\\") || directory.StartsWith("//"))
				return directory.Substring(2).Split('\\', '/')[0];
			Uri uri;
			if (Uri.TryCreate(directory, UriKind.Absolute, out uri) && !uri.IsFile)
				return uri.Host;
			return "";
		}

		/// <summary>
		/// The name of the ANSI code page of the current culture; empty when it has none.
		/// </summary>
		public static string CodePageFromCulture
		{
			get
			{
				int codePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
				try
				{
					return codePage == 0 ? "" : Encoding.GetEncoding(codePage).WebName;
				}
				catch (ArgumentException)
				{
					return "";
				}
			}
		}
	}
}
