/*
 * A named bundle of exportable records moved between consoles and cores as one XML document.
 * Each item is written with its assembly and type so that the reader can make it again, through
 * GetType, even from an assembly not yet loaded. Saving the container saves its items in one
 * fresh save pass. ActivateAssemblyFinder lets the process find the suite's assemblies in the
 * install folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.Data
{
	[XmlRoot("ExportableContainer")]
	public class ExportableContainer : Exportable, IXmlSerializable
	{
		private static bool _assemblyFinderActive;

		private List<Exportable> _items = new List<Exportable>();
		private string[] _exportableTypes = new string[0];

		public ExportableContainer()
		{
		}

		public ExportableContainer(string name, int? ownerID, string[] exportableTypes)
		{
			Name = name;
			OwnerID = ownerID;
			_exportableTypes = exportableTypes;
			LastSavedBy = CurrentUserName;
		}

		public List<Exportable> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Names of the record types the container is meant to hold.
		/// </summary>
		public string[] ExportableTypes
		{
			get { return _exportableTypes; }
		}

		protected override bool IsStoredInTable
		{
			get { return false; }
		}

		/// <summary>
		/// The container has no row of its own: saving it saves each item.
		/// </summary>
		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			ExportableSaveState state = ExportableSaveState.PushAndResetSaveState();
			try
			{
				ExportableSaveState.SavingToDB = true;
				foreach (Exportable item in _items)
					item.SaveToDB(failIfCoresDontMatch, whatToSave);
			}
			finally
			{
				ExportableSaveState.PopSaveState(state);
			}
		}

		public override void OnDeleteFromDB()
		{
			foreach (Exportable item in _items)
				item.DeleteFromDB();
		}

		#region Types

		/// <summary>
		/// The type named typeName in the assembly whose simple name is assemblyName: a loaded one,
		/// else the file assemblyName.dll in the install folder. Null when neither has it.
		/// </summary>
		public static Type GetType(string assemblyName, string typeName)
		{
			Assembly assembly = FindAssembly(assemblyName);
			return assembly == null ? null : assembly.GetType(typeName, false, true);
		}

		private static Assembly FindAssembly(string assemblyName)
		{
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (String.Compare(loaded.GetName().Name, assemblyName, true) == 0)
					return loaded;
			}
			foreach (string folder in new string[] { DB.LDMainPath, AppDomain.CurrentDomain.BaseDirectory })
			{
				foreach (string extension in new string[] { ".dll", ".exe" })
				{
					string path = Path.Combine(folder, assemblyName + extension);
					if (File.Exists(path))
						return Assembly.LoadFrom(path);
				}
			}
			return null;
		}

		/// <summary>
		/// From now on an assembly the runtime cannot find is looked for in the install folder.
		/// </summary>
		public static void ActivateAssemblyFinder()
		{
			lock (typeof(ExportableContainer))
			{
				if (_assemblyFinderActive)
					return;
				_assemblyFinderActive = true;
			}
			AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs args)
			{
				string path = Path.Combine(DB.LDMainPath, new AssemblyName(args.Name).Name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		#endregion

		#region IXmlSerializable

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("Name", Name);
			writer.WriteElementString("Guid", Guid);
			writer.WriteElementString("OwnerID", OwnerID.HasValue ? OwnerID.Value.ToString() : "");
			writer.WriteElementString("LastSavedBy", LastSavedBy);
			writer.WriteElementString("SourceCore", SourceCore);
			writer.WriteStartElement("ExportableTypes");
			foreach (string type in _exportableTypes)
				writer.WriteElementString("Type", type);
			writer.WriteEndElement();
			writer.WriteStartElement("Items");
			foreach (Exportable item in _items)
			{
				item.BeforeExport();
				Type type = item.GetType();
				writer.WriteStartElement("Item");
				writer.WriteAttributeString("Assembly", type.Assembly.GetName().Name);
				writer.WriteAttributeString("Type", type.FullName);
				XmlSerializerNamespaces none = new XmlSerializerNamespaces();
				none.Add("", "");
				new XmlSerializer(type).Serialize(writer, item, none);
				writer.WriteEndElement();
				item.AfterExport();
			}
			writer.WriteEndElement();
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			XmlDocument document = new XmlDocument();
			document.Load(reader.ReadSubtree());
			reader.Read();
			XmlElement root = document.DocumentElement;
			Name = Text(root, "Name");
			Guid = Text(root, "Guid");
			string owner = Text(root, "OwnerID");
			OwnerID = String.IsNullOrEmpty(owner) ? (int?)null : Convert.ToInt32(owner);
			LastSavedBy = Text(root, "LastSavedBy");
			SourceCore = Text(root, "SourceCore");
			List<string> types = new List<string>();
			foreach (XmlNode node in root.SelectNodes("ExportableTypes/Type"))
				types.Add(node.InnerText);
			_exportableTypes = types.ToArray();
			_items.Clear();
			foreach (XmlElement element in root.SelectNodes("Items/Item"))
			{
				Type type = GetType(element.GetAttribute("Assembly"), element.GetAttribute("Type"));
				if (type == null)
					throw new InvalidOperationException("Unknown exportable type " + element.GetAttribute("Type"));
				using (XmlNodeReader itemReader = new XmlNodeReader(element.FirstChild))
				{
					Exportable item = (Exportable)new XmlSerializer(type).Deserialize(itemReader);
					item.AfterImport();
					_items.Add(item);
				}
			}
		}

		private static string Text(XmlElement root, string name)
		{
			XmlNode node = root.SelectSingleNode(name);
			return node == null || node.InnerText.Length == 0 ? null : node.InnerText;
		}

		#endregion
	}
}
