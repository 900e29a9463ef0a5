/*
 * Base for objects shown in a property grid with localized names. It answers TypeDescriptor
 * queries itself and wraps each real property in a GlobalizedPropertyDescriptor built with the
 * assembly given to SetResourceAssembly. The unfiltered wrapped collection is built once, on the
 * first GetProperties call without a filter, and then reused, so the assembly must be set before
 * anything asks for properties. Subclasses override OnSetResourceAssembly to pass the assembly on
 * to nested objects.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Mobile.Public.Configurations;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class GlobalizedObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// Kept out of both XML and data contract serialization, so a deserialized object has no
        /// assembly until SetResourceAssembly is called again.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        private Assembly _resourceAssembly;

        /// <summary>
        /// Cache filled by the first GetProperties call without a filter and returned by such calls
        /// afterwards.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        private PropertyDescriptorCollection _globalizedProps;

        public Assembly GetResourceAssembly()
        {
            return _resourceAssembly;
        }
        public void SetResourceAssembly(Assembly assembly)
        {
            _resourceAssembly = assembly;
            OnSetResourceAssembly(_resourceAssembly);
        }
        protected virtual void OnSetResourceAssembly(Assembly assembly)
        {
        }

        #region ICustomTypeDescriptor implementation

        /// <summary>
        /// Every member below passes true as noCustomTypeDesc. This makes TypeDescriptor read the
        /// class metadata directly instead of calling back into this implementation, which would
        /// recurse without end.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // No filter is the unfiltered view, which is cached. A real filter may differ between
            // calls, so its collection is built on every call and not cached.
            if (attributes == null || attributes.Length == 0)
                return GetProperties();
            PropertyDescriptorCollection rawProps = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptorCollection filteredProps = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in rawProps)
            {
                filteredProps.Add(new GlobalizedPropertyDescriptor(pd, _resourceAssembly));
            }
            return filteredProps;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            if (_globalizedProps == null)
            {
                PropertyDescriptorCollection rawProps = TypeDescriptor.GetProperties(this, true);
                _globalizedProps = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor pd in rawProps)
                {
                    _globalizedProps.Add(new GlobalizedPropertyDescriptor(pd, _resourceAssembly));
                }
            }
            return _globalizedProps;
        }

        /// <summary>
        /// Property values are read from and written to this instance itself.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

    }
}
