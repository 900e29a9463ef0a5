/*
 * Builds the default Windows firewall settings for a behavior and writes them to an XML file.
 * LoadBehaviorDefaults stores key/value pairs chosen by OSType: the XML template, the OS type, an
 * enable flag of true and a block-all flag of false. For XP the template lists four rules with
 * localized names; otherwise the Vista root element is empty. SaveToFile reads that template back,
 * decorates it with the revision, OS type, name and general flags, and writes indented UTF-8.
 * OnDeserializeBehaviorXML rebuilds these values from BehaviorXML.
 */
using System;
using System.IO;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	/// <summary>
	/// Item wrapper class specific to Behaviors.
	/// Has extra methods for dealing with behavior behaviors.
	/// </summary>
	public class FirewallBehavior : AgentBehavior
	{
		#region Public
                
		/// <summary>
		/// Initializes a new instance of the FirewallBehavior class.
		/// </summary>
		public FirewallBehavior()
		{
			base.BehaviorType = BehaviorTypeEnum.Windows_Firewall_Behavior;
		}

		/// <summary>
		/// Saves management behavior XML to a file.
		/// </summary>
		/// <param name="path">File path that the XML will be saved to.</param>
		public override void SaveToFile(string path)
		{
			try
			{
				if(!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path))) System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));

				XmlDocument doc = new XmlDocument();
				// Replace changes every occurrence of FirewallVistaConfigurationXML, which covers
				// the Vista template's opening and closing root tags, to the text of
				// FirewallConfigurationXML. Both templates are then saved under the same root
				// name.
				doc.LoadXml(GetValue(FirewallConfigurationXML).Replace("FirewallVistaConfigurationXML", FirewallConfigurationXML));
				XmlNode node = doc.DocumentElement;

				XmlAttribute revisionAttribute = doc.CreateAttribute("Revision");
				revisionAttribute.Value = this.Revision.ToString();
				node.Attributes.Append(revisionAttribute);

				// The attribute name is the text of the FirewallConfigurationOSType key, and its
				// value comes from the OSType property.
				XmlAttribute attribute = doc.CreateAttribute(FirewallConfigurationOSType);
				attribute.Value = OSType;
				node.Attributes.Append(attribute);

				XmlElement el;
				el = doc.CreateElement("Name");
				el.InnerText = this.Name;
				// Name becomes the root's first child.
				node.InsertBefore(el, node.FirstChild);

				el = doc.CreateElement("General");
				XmlAttribute enableAttribute = doc.CreateAttribute(FirewallConfigurationEnable);
				enableAttribute.Value = GetValue(FirewallConfigurationEnable);
				XmlAttribute blockAllAttribute = doc.CreateAttribute(FirewallConfigurationBlockAll);
				blockAllAttribute.Value = GetValue(FirewallConfigurationBlockAll);
				el.Attributes.Append(enableAttribute);
				el.Attributes.Append(blockAllAttribute);
				// FirewallConfigurationXML's FirstChild is now the Name element, so General goes
				// directly after it. The result is Name, General, then the template's own
				// children, such as Items for XP.
				node.InsertAfter(el, node.FirstChild);

				// XmlTextWriter creates the file at path or overwrites an existing one.
				using(XmlTextWriter xml = new XmlTextWriter(path, System.Text.Encoding.UTF8))
				{
					xml.Formatting = System.Xml.Formatting.Indented;
					doc.Save(xml);
				}
			}
			catch (Exception e)
			{
				// The full exception is logged and then rethrown, so the caller still sees the
				// failure.
				RollingLog.Log(e.ToString());
				throw(e);
			}
		}
		#endregion
				
		#region Protected
		
		/// <summary>
		/// Loads the XML that represents this settings behavior.
		/// </summary>
		protected override void LoadBehaviorDefaults()
		{
			// The comparison is on strings, so any OSType other than the WindowsXP name gets the
			// Vista template.
			if(OSType == AgentBehavior.FirewallType.WindowsXP.ToString())
			{
				// Placeholders {0} to {3} are filled with localized rule names in the order file
				// sharing, remote assistance, remote desktop and UPnP. The template has no other
				// braces, so String.Format leaves the rest unchanged.
				SetPair(
					FirewallConfigurationXML, 
					String.Format(
						"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
						"<FirewallConfigurationXML xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
							"<Items>" +
                                "<Item Name=\"{0}\" Type=\"BuiltInService\" Enabled=\"True\" ServiceType=\"0\">" +
									 "<SubItems>" +
										"<SubItem Name=\"TCP 139\" Type=\"BuiltInPort\" Port=\"139\" Scope=\"0\" Protocol=\"6\" Enabled=\"True\" />" +
										"<SubItem Name=\"TCP 445\" Type=\"BuiltInPort\" Port=\"445\" Scope=\"0\" Protocol=\"6\" Enabled=\"True\" />" +
										"<SubItem Name=\"UDP 137\" Type=\"BuiltInPort\" Port=\"137\" Scope=\"0\" Protocol=\"17\" Enabled=\"True\" />" +
										"<SubItem Name=\"UDP 138\" Type=\"BuiltInPort\" Port=\"138\" Scope=\"0\" Protocol=\"17\" Enabled=\"True\" />" +
									 "</SubItems>" +
							     "</Item>" +
                                "<Item Name=\"{1}\" Type=\"BuiltInApp\" Scope=\"0\" Path=\"%WINSYS%\\sessmgr.exe\" Enabled=\"True\" />" +
								"<Item Name=\"{2}\" Type=\"BuiltInService\" Enabled=\"False\" ServiceType=\"2\">" +
									 "<SubItems>" +
										"<SubItem Name=\"TCP 3389\" Type=\"BuiltInPort\" Port=\"3389\" Scope=\"0\" Protocol=\"6\" Enabled=\"False\" />" +
									 "</SubItems>" +
								"</Item>" +
								"<Item Name=\"{3}\" Type=\"BuiltInService\" Enabled=\"False\" ServiceType=\"1\">" +
									 "<SubItems>" +
										"<SubItem Name=\"TCP 2869\" Type=\"BuiltInPort\" Port=\"2869\" Scope=\"1\" Protocol=\"6\" Enabled=\"False\" />" +
										"<SubItem Name=\"UDP 1900\" Type=\"BuiltInPort\" Port=\"1900\" Scope=\"1\" Protocol=\"17\" Enabled=\"False\" />" +
									 "</SubItems>" +
								"</Item>" +
							"</Items>" + 
						"</FirewallConfigurationXML>",
						PatchResources.GetString("FirewallConfiguration.DefaultRule.FileSharing"), 
						PatchResources.GetString("FirewallConfiguration.DefaultRule.RemoteAssistance"),
						PatchResources.GetString("FirewallConfiguration.DefaultRule.RemoteDesktop"), 
						PatchResources.GetString("FirewallConfiguration.DefaultRule.UPnP")
				    )
				);
				// The stored OS type matches the template just chosen.
				SetPair(FirewallConfigurationOSType, AgentBehavior.FirewallType.WindowsXP.ToString());
			}
			else
			{
				SetPair(
					FirewallConfigurationXML,
					"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
					"<FirewallVistaConfigurationXML xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
					"</FirewallVistaConfigurationXML>"
					);
				SetPair(FirewallConfigurationOSType, AgentBehavior.FirewallType.Vista.ToString());
			}
	
			// Both branches share these defaults, which SaveToFile later copies onto the General
			// element.
			SetPair(FirewallConfigurationEnable, true);
			SetPair(FirewallConfigurationBlockAll, false);
		}
		
		/// <summary>
		/// Called to update the base behavior object with values deserialized from
		/// this behavior XML.
		/// </summary>
		protected override void OnDeserializeBehaviorXML()
		{
			EAgentBehavior source;
			try
			{
				// The import is tried as this class's type first. If that fails, it is tried as
				// the base AgentBehavior type. If both fail, the error is logged and the current
				// values stay unchanged.
				source = (EAgentBehavior)Exportable.ImportFromString(BehaviorXML, this.GetType());
			}
			catch (Exception)
			{
				try
				{
					source = (EAgentBehavior)Exportable.ImportFromString(BehaviorXML, typeof(AgentBehavior));
				}
				catch(Exception ex)
				{
					RollingLog.Log(ex.ToString());
					return;
				}
			}

			// Values are copied only after one of the imports succeeded.
			CopyValues(source);
		}		
		#endregion
	}
}
