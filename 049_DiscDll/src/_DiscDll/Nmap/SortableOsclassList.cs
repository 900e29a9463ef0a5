/*
 * Builds ranked operating-system guesses from osclass XML elements. getInstance reads one
 * element's attributes into an NmapOsclass and rejects it unless its accuracy is 1 to 100. The
 * instances are kept in a SortableOsclassList, and sorting that list with CompareTo puts the most
 * accurate guess first, breaking ties on osfamily, type, vendor and osgen. Whole lists are
 * compared by the sum of their accuracies, so sorting several lists puts the one with the largest
 * total first.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace _DiscDll.Nmap
{
	/// <summary>
	/// For defeating the well-known marshaling done by Nmap sometimes not returning osclass at all.
	/// Keep the instances in SortableOsclassList to be sorted.
	/// </summary>
	public class NmapOsclass : IComparable<NmapOsclass>
	{
		///
		/// sample:
		///     <osmatch name="O" accuracy="88">
		///         <osclass type="firewall" vendor="Check Point" osfamily="Blackline" accuracy="88"/>
		///         <osclass type="firewall" vendor="Check Point" osfamily="VPN-1" accuracy="88"/>
		///         <osclass type="firewall" vendor="Check Point" osfamily="Gaia" accuracy="88"/>
		///         <osclass type="firewall" vendor="Check Point" osfamily="Firewall-1" accuracy="88"/>
		///         <osclass type="specialized" vendor="IPCop" osfamily="Linux" osgen="2.4.X" accuracy="86"/>
		///         <osclass type="specialized" vendor="IPCop" osfamily="Linux" osgen="3.X" accuracy="86"/>
		///         <osclass type="broadband router" vendor="Linksys" osfamily="embedded" accuracy="76"/>
		///         <osclass type="router" vendor="Cisco" osfamily="IOS" accuracy="68"/>
		///         <osclass type="router" vendor="USRobotics" osfamily="embedded" accuracy="51"/>
		///         <osclass type="broadband router" vendor="Linksys" osfamily="Linux" accuracy="47"/>
		///         <osclass type="firewall" vendor="Netbotz" osfamily="embedded" accuracy="46"/>
		///     </osmatch>
		/// 
		public String type;
		public String vendor;
		public String osfamily;
		public String osgen;
		public int accuracy;

		protected NmapOsclass()
		{
			type = vendor = osfamily = osgen = string.Empty;
			// Empty strings keep CompareTo and ToString working for fields an element leaves out.
			// The value -1 lies outside the accepted 1 to 100 range, so an element without an
			// accuracy attribute is rejected by the XML factory.
			accuracy = -1;
		}

		protected NmapOsclass(String type, String vendor, String osfamily, String osgen, int accuracy)
		{
			this.type = type;
			this.vendor = vendor;
			this.osfamily = osfamily;
			this.osgen = osgen;
			this.accuracy = accuracy;
		}

		public static NmapOsclass getInstance()
		{
			return new NmapOsclass();
		}

		/// <summary>
		/// Stores the strings exactly as given, including null. CompareTo dereferences all four
		/// string fields of the left-hand instance, so instances that will be sorted need non-null
		/// values.
		/// </summary>
		public static NmapOsclass getInstance(String type, String vendor, String osfamily, String osgen, int accuracy)
		{
			NmapOsclass osclass = new NmapOsclass(type, vendor, osfamily, osgen, accuracy);

			return osclass;
		}

		public static NmapOsclass getInstance(String type, String vendor, String osfamily, int accuracy)
		{
			NmapOsclass osclass = new NmapOsclass(type, vendor, osfamily, string.Empty, accuracy);
			
			return osclass;
		}

		public static NmapOsclass getInstance(XPathNavigator osclassXml)
		{
			NmapOsclass pooled = new NmapOsclass();
			if (pooled != null)
			{
				// Reads every attribute of the element. Names other than the five known ones fall
				// to the default branch and are ignored, and a repeated name keeps its last value.
				XPathNodeIterator resultNodes = osclassXml.Select("@*");
				while (resultNodes.MoveNext())
				{
					string name = resultNodes.Current.Name;		//type, vendor, osfamily, osgen, accuracy
					string value = resultNodes.Current.Value;
					switch (name)
					{
						case "type":
							pooled.type = value;
							break;
						case "vendor":
							pooled.vendor = value;
							break;
						case "osfamily":
							pooled.osfamily = value;
							break;
						case "osgen":
							pooled.osgen = value;
							break;
						case "accuracy":
							// A non-numeric accuracy makes Convert.ToInt32 throw, and the
							// exception leaves this method.
							pooled.accuracy = Convert.ToInt32(value);
							break;
						default:
							break;
					}
				}

				//ignore the item with 0(invalid) accuracy
				if (pooled.accuracy > 0 && pooled.accuracy <= 100)
					return pooled;
			}

			return null;
		}

		/// <summary>
		/// Accuracy is right-aligned in three characters. Accuracy 88, type "router", vendor "V"
		/// and osfamily "embedded" give " 88%: type[router], vendor[V], osfamily[embedded]", and an
		/// osgen of "3.X" would append ", osgen[3.X]".
		/// </summary>
		public override String ToString()
		{
			System.Text.StringBuilder outstring = new System.Text.StringBuilder();
			outstring.AppendFormat("{3,3}%: type[{0}], vendor[{1}], osfamily[{2}]",
							type, vendor, osfamily, accuracy);
			if (!String.IsNullOrEmpty(osgen))
			{
				outstring.AppendFormat(", osgen[{0}]", osgen);
			}

			String retString = outstring.ToString();

			return retString;
		}

		#region IComparable<NmapOsclass> Members

		/// <summary>
		/// In descending order, primarily sorting by accuracy, then the secondary ones by the alphabetic order.
		/// </summary>
		/// <param name="that"></param>
		/// <returns></returns>
		public int CompareTo(NmapOsclass that)
		{
			//Sort 1st by accuracy in desceding order
			int cmp = that.accuracy.CompareTo(this.accuracy);
			// The operands are swapped relative to the string comparisons below. With this at 88
			// and that at 86, 86.CompareTo(88) is negative, so the 88 guess sorts first.
			if (cmp != 0)
				return cmp;

			// Equal accuracies fall back to ascending, culture-sensitive string order. Two
			// instances with all five fields equal compare as 0.
			cmp = this.osfamily.CompareTo(that.osfamily);
			if (cmp != 0)
				return cmp;

			cmp = this.type.CompareTo(that.type);
			if (cmp != 0)
				return cmp;

			cmp = this.vendor.CompareTo(that.vendor);
			if (cmp != 0)
				return cmp;

			cmp = this.osgen.CompareTo(that.osgen);
			return cmp;
		}

		#endregion
	}

	//Sort NmapOsclass by accuracy desceding order inside Nmap/Service

	//Sort SortableOsclassList by total accuracy in descending order OutSide the List

	public class SortableOsclassList : List<NmapOsclass>, IComparable<SortableOsclassList>
	{
		#region IComparable<SortableOsclassList> Members

		/// <summary>
		/// In descending order, sort by the aggregated accuracy of the SortableOsclassList.
		/// </summary>
		/// <param name="that">SortableOsclassList</param>
		/// <returns>CompareTo Result</returns>
		public int CompareTo(SortableOsclassList that)
		{
			// Lists holding 88, 88, 86 and 76, 68 total 262 and 144. Since 144.CompareTo(262) is
			// negative, the first list sorts ahead. Only the sum counts, so many low-accuracy
			// guesses can outrank a few accurate ones, and an empty list totals 0.
			int thisAccu = SortableOsclassList.CalculateTotalAccuracyForList(this);
			return SortableOsclassList.CalculateTotalAccuracyForList(that).CompareTo(thisAccu);
		}

		#endregion
		public static int CalculateTotalAccuracyForList(List<NmapOsclass> list)
		{
			int accuracy = 0;
			foreach (NmapOsclass osclass in list)
				accuracy += osclass.accuracy;
			return accuracy;
		}
	} 
}
