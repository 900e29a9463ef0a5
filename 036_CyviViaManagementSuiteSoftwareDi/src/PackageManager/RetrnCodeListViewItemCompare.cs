/*
 * Orders ListView rows in a return-code list by the text of one configured column. It either
 * parses the leading integer from that text or compares the strings, and it swaps the operands for
 * descending order.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	public class RetrnCodeListViewItemCompare : IComparer  
	{
		/// <summary>
		/// Index into SubItems, where 0 is the row's own text; the constructors never check it
		/// against the column count.
		/// </summary>
		private int _col;
		private bool _bSortAscend;
		private bool _bCodeCompare;

		public RetrnCodeListViewItemCompare()
		{
			_col = 0;
			_bSortAscend = true;
			_bCodeCompare = false;
		}

		public RetrnCodeListViewItemCompare(int col, bool bSAscend, bool bCCompare)
		{
			_col = col;
			_bSortAscend = bSAscend;
			_bCodeCompare = bCCompare;
		}
 
		public int Compare(Object x, Object y) 
		{
			if(_bCodeCompare)
			{
				try
				{
					int xInx, yInx;
					string xInt = ((ListViewItem)x).SubItems[_col].Text;
					string yInt = ((ListViewItem)y).SubItems[_col].Text;

					xInx = xInt.IndexOf(':');
					// A colon splits only after at least one character, so "1603:Fatal" gives
					// 1603, while text with no colon is parsed whole.
					if(xInx > 0)
					{
						xInx = Convert.ToInt32(xInt.Substring(0, xInx));
					}
					else
					{
						xInx = Convert.ToInt32(xInt);
					}

					yInx = yInt.IndexOf(':');
					if(yInx > 0)
					{
						yInx = Convert.ToInt32(yInt.Substring(0, yInx));
					}
					else
					{
						yInx = Convert.ToInt32(yInt);
					}

					if(_bSortAscend)
					{
						// The sign of the comparison gives the order, so 5 and 12 give a negative value.
						return xInx.CompareTo(yInx);
					}
					else
					{
						return yInx.CompareTo(xInx);
					}
				}
				catch
				{
					// Any parse or cast failure makes the two rows tie.
					return 0;
				}
			}
			else // String Compare
			{
				if(_bSortAscend)
				{
					return String.Compare(((ListViewItem)x).SubItems[_col].Text,((ListViewItem)y).SubItems[_col].Text);
				}
				else
				{
					// Swapping the operands reverses the order instead of negating the result.
					return String.Compare(((ListViewItem)y).SubItems[_col].Text , ((ListViewItem)x).SubItems[_col].Text);
				}
			}

		}

	}

}
