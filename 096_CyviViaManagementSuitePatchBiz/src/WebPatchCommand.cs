/*
 * Flattens PatchCommand objects and their arguments into plain public-field classes that
 * XmlSerializer can write. PatchProductBundle holds a product name, a version range and a size.
 */
using System;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// WebPatch (for XML serialization)
	/// </summary>
	public class WebPatchCommand
	{
		public WebPatchCommand()
		{
		}
		/// <summary>
		/// Copies the type and builds one argument entry per source argument. With no arguments,
		/// Arguments stays null so the element is omitted.
		/// </summary>
		public WebPatchCommand(PatchCommand pc)
		{
			this.Type = pc.Type; 
			if (pc.Arguments != null && pc.Arguments.Count >0)
			{
				if (null == this.Arguments)
                    Arguments = new WebPatchCommandArg[pc.Arguments.Count];
				for (int i=0; i < pc.Arguments.Count; i++)
				{
                    this.Arguments[i] = new WebPatchCommandArg(pc.Arguments[i] as PatchCommandArg);
				}
			}
		}
		
		public string Type;
		public WebPatchCommandArg[] Arguments;
	}
	/// <summary>
	/// WebPatch (for XML serialization)
	/// </summary>
	public class WebPatchCommandArg
	{
		public WebPatchCommandArg()
		{ }
		public WebPatchCommandArg(PatchCommandArg pca)
		{
			this.Name  = pca.Name;
			// The value is taken in its serialized string form from ValueSerialized.
			this.Value = pca.ValueSerialized;
		}

        public string Name;
		
		public string Value;
    }

    public class PatchProductBundle
    {
        public PatchProductBundle()
        { }
        
        public PatchProductBundle(string name, string minVersion, string maxVersion, int fileSize)
        {
            _name = name;
            _minVersion = minVersion;
            _maxVersion = maxVersion;
            _fileSize = fileSize;
        }

        public int PatchProduct_Idn;
        public string _name;//product name
        public string _minVersion;//Minimum version
        public string _maxVersion;//Maximum version
        public int _fileSize;//technically not supposed to be here...:(
        /// <summary>
        /// Copies the name, version range and size into a new instance, and PatchProduct_Idn is
        /// left at 0. The method returns object, so callers cast the result back.
        /// </summary>
        public object Clone()
        {
          CyviVia.ManagementSuite.PatchBiz.PatchProductBundle dupe =  new PatchProductBundle();
          dupe._name = this._name;
          dupe._minVersion = this._minVersion;
          dupe._maxVersion = this._maxVersion;
          dupe._fileSize = this._fileSize;
          return dupe;
        }
    }
}
