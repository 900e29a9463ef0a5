/*
 * Wraps another PropertyDescriptor so that a property grid shows a localized name and description
 * from resources, while every value operation passes straight to the wrapped descriptor. The
 * resource keys and table come from the property's GlobalizedPropertyAttribute, and the table is
 * prefixed with the resource assembly's name. That assembly is the one given to the constructor
 * or, when null, the assembly declaring the component type. Lookups run on the first read of
 * DisplayName or Description and are cached in two fields.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Mobile.Public.Configurations
{
	public class GlobalizedPropertyDescriptor : PropertyDescriptor
	{
        private PropertyDescriptor _propertyDescriptor;
        private string _localizedName;
        private string _localizedDescription;
        private Assembly _resourceAssembly;

        /// <summary>
        /// resourceAssembly may be null, which makes lookups use the component type's own assembly.
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor propertyDescriptor, Assembly resourceAssembly)
            : base(propertyDescriptor)
        {
            _propertyDescriptor = propertyDescriptor;
            _resourceAssembly = resourceAssembly;
        }

        public override bool CanResetValue(object component)
        {
            return _propertyDescriptor.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get { return _propertyDescriptor.ComponentType; }
        }

        private string GetTableName(GlobalizedPropertyAttribute attrib)
        {
            Assembly resAssembly = (_resourceAssembly == null) ? _propertyDescriptor.ComponentType.Assembly : _resourceAssembly;
            // For an assembly named Foo and Table DeviceConfigProperties, this gives
            // Foo.DeviceConfigProperties, the base name the ResourceManager is built with.
            return string.Format("{0}.{1}", resAssembly.GetName().Name, attrib.Table);
        }

        private GlobalizedPropertyAttribute GetGlobalizedPropertyAttribute()
        {
            foreach (Attribute attrib in _propertyDescriptor.Attributes)
            {
                GlobalizedPropertyAttribute resourceAttrib = attrib as GlobalizedPropertyAttribute;
                if (resourceAttrib != null)
                {
                    return resourceAttrib;
                }
            }
            // Reading DisplayName or Description of a property that lacks the attribute therefore
            // throws.
            throw new Exception("Field in object is not decorated with GlobalizedPropertyAttribute");
        }

        private void GetDisplayAndDescIDs(out string displayID, out string descID, out string tableName)
        {
            GlobalizedPropertyAttribute attrib = GetGlobalizedPropertyAttribute();
            displayID = attrib.Name;
            descID = attrib.Description;
            tableName = GetTableName(attrib);
        }

        private ResourceManager GetResourceManager(string tableName)
        {
            Assembly resAssembly = (_resourceAssembly == null) ? _propertyDescriptor.ComponentType.Assembly : _resourceAssembly;
            return new ResourceManager(tableName, resAssembly);
        }

        private void Initialize()
        {
            // Lookups run only while _localizedName is empty. If both the resource and the wrapped
            // display name are empty, they run again on every read.
            if (string.IsNullOrEmpty(_localizedName))
            {
                string displayId, descId, tableName;
                GetDisplayAndDescIDs(out displayId, out descId, out tableName);

                string locName = GetResourceManager(tableName).GetString(displayId);
                // A missing name resource falls back to the wrapped descriptor's own display name,
                // and a missing description becomes an empty string.
                _localizedName = (locName == null) ? _propertyDescriptor.DisplayName : locName;
                
                locName = GetResourceManager(tableName).GetString(descId);
                _localizedDescription = (locName == null) ? "" : locName;
            }
        }

        public override string DisplayName
        {
            get
            {
                Initialize();
                return _localizedName;
            }
        }

        public override string Description
        {
            get
            {
                Initialize();
                return _localizedDescription;
            }
        }

        public override object GetValue(object component)
        {
            return _propertyDescriptor.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get { return _propertyDescriptor.IsReadOnly; }
        }

        public override string Name
        {
            get { return _propertyDescriptor.Name; }
        }

        public override Type PropertyType
        {
            get { return _propertyDescriptor.PropertyType; }
        }

        public override void ResetValue(object component)
        {
            _propertyDescriptor.ResetValue(component);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _propertyDescriptor.ShouldSerializeValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _propertyDescriptor.SetValue(component, value);
        }
	}
}
