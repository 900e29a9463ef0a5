/*
 * Declares the contract a discovery search exposes (start, stop, object count and completion
 * state), a value record holding one found machine's name, DNS name, domain, IP, OS and type as
 * strings, and a callback interface that is told the container name when a search ends.
 */
using System;

namespace _DiscDll
{
	public interface IDiscoverySearch
	{
		void StopSearch();
		void StartSearch();
		int ObjectCount
		{
			get;
		}

		bool IsTerminated
		{
			get;
		}

		bool IsSearchComplete
		{
			get;
		}
	}

	public struct SearchInfo
	{
		public string Name
		{
			set
			{
				_name = value;
			}

			get
			{
				return _name;
			}
		}

		public string DnsName
		{
			set
			{
				_dnsName = value;
			}

			get
			{
				return _dnsName;
			}
		}

		public string Domain
		{
			set
			{
				_domain = value;
			}

			get
			{
				return _domain;
			}
		}

		public string Ip
		{
			set
			{
				_ip = value;
			}

			get
			{
				return _ip;
			}
		}

		public string Os
		{
			set
			{
				_os = value;
			}

			get
			{
				return _os;
			}
		}

		public string Type
		{
			set
			{
				_type = value;
			}

			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Because SearchInfo is a struct, a default instance has all six strings null, whereas
		/// this constructor sets every one of them.
		/// </summary>
		public SearchInfo( string name, 
						   string dnsname,
						   string domain,
						   string ip,
						   string os,
						   string type )
		{
			_name = name;
			_dnsName = dnsname;
			_domain = domain;
			_ip= ip;
			_os = os;
			_type = type;	

		}
		private string _name;
		private string _dnsName;
		private string _domain;
		private string _ip;
		private string _os;
		private string _type;
	}

	public interface ISearchEvent
	{
		void SearchEnded(string sContainer);
	}
}
