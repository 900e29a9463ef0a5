/*
 * Exposes a PatchProductRPM's fields as public properties so XmlSerializer can read and write
 * them. The parameterless constructor, which deserialization needs, wraps a new object. The other
 * constructor wraps the caller's object, so setters change it directly.
 */
using System.Xml.Serialization;

namespace  CyviVia.ManagementSuite.PatchBiz.XML
{
	// This is a hack.. but we needed an XML wrapper for serialization, but C# could not do optional params
	// So I moved the optional params into a wrapper class for PatchProductRPM
	public class PatchProductRPMXML  
	{
		/// <summary>
		/// This is shared with whoever passed it to the constructor and is not copied.
		/// </summary>
		private PatchProductRPM _f;

		public string filename { get { return _f.filename; }  set { _f.filename = value; } }
		public string minVersion { get { return _f.minVersion; }  set { _f.minVersion = value; } }
		public string maxVersion { get { return _f.maxVersion; }  set { _f.maxVersion = value; } }
		public string minRelease { get { return _f.minRelease; } set { _f.minRelease = value; } }
		public string maxRelease { get { return _f.maxRelease; }  set { _f.maxRelease = value; } }
		/// <summary>
		/// The XML name is Arch, but it maps to the architecture field.
		/// </summary>
		public string Arch { get { return _f.architecture; }  set { _f.architecture = value; } }

		public bool HasChanged(PatchProductRPMXML other)
		{
			// A null other always counts as a change. The string comparisons are ordinal and
			// case-sensitive, so null and "" differ.
			if( other == null ) return true;
			if( filename != other.filename ) return true;
			if( minVersion != other.minVersion ) return true;
			if( maxVersion != other.maxVersion ) return true;
			if( minRelease != other.minRelease ) return true;
			if( maxRelease != other.maxRelease ) return true;
			if( Arch != other.Arch ) return true;
			return false;
		}
	
		public PatchProductRPMXML()
		{
			_f = new PatchProductRPM();
		}

		public PatchProductRPMXML(PatchProductRPM rpm)
		{
			_f = rpm;
		}

		public PatchProductRPMXML Clone()
		{
			// The new wrapper wraps whatever PatchProductRPM.Clone returns instead of this
			// wrapper's _f.
			PatchProductRPM newRPM = (PatchProductRPM)_f.Clone();
			return new PatchProductRPMXML(newRPM);
		}
	}
	
}
