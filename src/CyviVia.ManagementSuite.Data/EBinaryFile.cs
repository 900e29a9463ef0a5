/*
 * A file carried as an exportable record: export reads it from SourcePath into Data, and saving
 * writes Data (or, before any export, the source file) to DestinationPath. It has no row.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.Data
{
	public class EBinaryFile : Exportable
	{
		/// <summary>
		/// The file's name, without folder.
		/// </summary>
		public string MyFilename;
		public byte[] Data;
		[XmlIgnore] public string SourcePath;
		[XmlIgnore] public string DestinationPath;

		protected override bool IsStoredInTable
		{
			get { return false; }
		}

		public override void BeforeExport()
		{
			base.BeforeExport();
			if (!String.IsNullOrEmpty(SourcePath) && File.Exists(SourcePath))
				Data = File.ReadAllBytes(SourcePath);
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (String.IsNullOrEmpty(DestinationPath))
				return;
			byte[] data = Data;
			if (data == null && !String.IsNullOrEmpty(SourcePath) && File.Exists(SourcePath))
				data = File.ReadAllBytes(SourcePath);
			if (data == null)
			{
				RollingLog.Log("EBinaryFile: nothing to write to {0}", DestinationPath);
				return;
			}
			string folder = Path.GetDirectoryName(DestinationPath);
			if (!String.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllBytes(DestinationPath, data);
		}

		public override void OnDeleteFromDB()
		{
		}
	}
}
