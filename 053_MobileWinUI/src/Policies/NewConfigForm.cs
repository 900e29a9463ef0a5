/*
 * Asks for the name and type of a new configuration: the name checks of ConfigNameForm, plus a
 * list of every configuration type the mobility contract defines, each with a fresh prototype.
 */
using System;
using System.Windows.Forms;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    public class NewConfigForm : ConfigNameForm
    {
        public ComboBox configTypeCB = new ComboBox();

        public NewConfigForm(IMobileServices services)
            : base(services)
        {
            configTypeCB.DropDownStyle = ComboBoxStyle.DropDownList;
            configTypeCB.Dock = DockStyle.Top;
            foreach (Type type in typeof(DeviceConfig).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(DeviceConfig)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    DeviceConfig prototype = (DeviceConfig)Activator.CreateInstance(type);
                    configTypeCB.Items.Add(new ConfigTypeComboItem(prototype.ConfigTypeName(), prototype, services));
                }
            }
            if (configTypeCB.Items.Count > 0)
                configTypeCB.SelectedIndex = 0;
            Controls.Add(configTypeCB);
        }
    }
}
