/*
 * Pairs a string with a separately supplied length; Length returns that number rather than one
 * measured from the string.
 */
using System.Data.SqlTypes;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// VaString
	/// </summary>
	public class VarString
	{
		private string _s;
		private int _length;

		public int Length
		{
			get
			{
				return _length;
			}
		}

		public VarString( string s, int length )
		{
			_s = s;
			_length = length;
		}

		public override string ToString()
		{
			return _s;
		}

	}
}
