/*
 * Adds an update-method choice to the schedule settings of the component named inventory.
 * ComponentName returns csInventory, so the inherited OnLoad and OnOk handle the schedule
 * attributes of that element. Each override here calls the base first and then makes a second pass
 * over the component elements to read or write updatemethod on that same element.
 */
using System;
using System.Xml;
using ClientConfig;

namespace ClientConfig
{
    /// <summary>
    /// Represents a data object in the system with respect to a client configuration server setting.
    /// </summary>
    public class ServerInventoryDataObject : ServerScheduledDataObject
    {
        public const string csInventory = "inventory";
        public const string csUpdateMethod = "updatemethod";
        public const string csManual = "manual";
        public const string csAuto = "auto";
        /// <summary>
        /// Defaults to manual. It stays manual when the element has no updatemethod attribute,
        /// because OnLoad only assigns on a match.
        /// </summary>
        private bool _manual_update = true;
        
        /// <summary>
        /// Gets or Sets the manual update value.
        /// </summary>
        public bool ManualUpdate
        {
            get
            {
                return _manual_update;
            }
            set
            {
                _manual_update = value;
            }
        }

        /// <summary>
        /// The component name.
        /// </summary>
        public override string ComponentName
        {
            get
            {
                return csInventory;
            }
        }

        /// <summary>
        /// Persists data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            // The base call writes the schedule attributes first. Its result is discarded, and
            // this method returns true regardless.
            base.OnOk(settings);
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == csInventory.ToLower() )
                {
                    // Writes csManual when ManualUpdate is true and csAuto otherwise, so only
                    // those two values are ever saved.
                    SetAttr(settings, attr, csUpdateMethod, ManualUpdate ? csManual : csAuto);
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnLoad(XmlDocument settings)
        {
            // Runs the base load first so the schedule fields are filled before the update method
            // is read.
            base.OnLoad(settings);
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == csInventory.ToLower())
                {
                 
                    foreach (XmlAttribute a in attr)
                    {
                        switch (a.Name.ToLower())
                        {
                            case csUpdateMethod:
                                // The value is lowered and compared with csManual. Any other
                                // value, such as auto or unknown text, sets ManualUpdate to false.
                                ManualUpdate = (a.Value.ToLower().ToString() == csManual);
                                break;
                        }
                    }
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates Msi files.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool BuildMsi()
        {
            // Builds nothing and always returns false.
            return false;
        }
    }
}
