/*
 * Turns enum values into display strings read from the MasterEditor.EnumStringLibrary resources,
 * and turns those strings back into member names. EnumValueCache builds, once per enum type, the
 * list of display strings and a map from each member name to its string, and both converters read
 * that cache. EnumValuesConverter maps a name to its string and finds the reverse by search.
 * RegionBasedEnumValuesConverter handles display strings that begin with a region code: it offers
 * only one region's entries, shown without the first three characters, plus the allow and
 * don't-allow entries. Its ConvertBack rebuilds the full string from the region before searching.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Windows.Data;
using MasterEditor.RestrictionsService;

namespace Converters
{
    public class EnumValuesConverter : IValueConverter
    {
        /// <summary>
        /// Fills the cache for the value's enum type on first use, then returns the display string
        /// stored under the member name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!EnumValueCache.Cache.ContainsKey(value.GetType()))
            {
                EnumValueCache.GetValues(value.GetType());
            }

            return EnumValueCache.Cache[value.GetType()].Lookup[value.ToString()];
        }

        /// <summary>
        /// A value already of targetType is returned unchanged. Otherwise the display strings of
        /// targetType are searched and the member name of the first match is returned, as a string
        /// rather than an enum value; no match gives null. targetType must already be cached by an
        /// earlier Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value== null)
            {
                return null;
            }

            if (value.GetType() == targetType)
            {
                return value;
            }

            object result = null;
            foreach (string key in EnumValueCache.Cache[targetType].Lookup.Keys)
            {
                if (EnumValueCache.Cache[targetType].Lookup[key].Equals(value))
                {
                    result = key;
                    break;
                }
            }

            return result;
        }
    }

    public class RegionBasedEnumValuesConverter : IValueConverter
    {
        /// <summary>
        /// Drops the first three characters of the display string, such as a prefix "XY_", unless
        /// the member name contains "Allow" or "Dont", in which case the string is returned whole.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!EnumValueCache.Cache.ContainsKey(value.GetType()))
            {
                EnumValueCache.GetValues(value.GetType());
            }

            // do not trim if the item contains "Allow" or "Dont"
            if (!value.ToString().Contains("Allow") &&
                !value.ToString().Contains("Dont"))
                return EnumValueCache.Cache[value.GetType()].Lookup[value.ToString()].Substring(3);
            else
                return EnumValueCache.Cache[value.GetType()].Lookup[value.ToString()];
        }

        /// <summary>
        /// Returns the display strings of type that suit one region. The region's key is found by
        /// matching sSelectedRegion against the Region display strings, and the first two
        /// characters of that key then select entries. Example: with key "XY", the string
        /// "XY_Label" yields "Label", a string starting with "Allow" is kept whole, and a string
        /// starting with another code is dropped.
        /// </summary>
        public static object[] GetValues(Type type, string sSelectedRegion)
        {
            if (!type.IsEnum)
            {
                throw new ArgumentException("Type '" + type.Name + "' is not an enum");
            }

            if (!EnumValueCache.Cache.ContainsKey(type))
            {
                EnumValueCache.GetValues(type);
            }

            // region code
            string sRegionCode = string.Empty;
            EnumValueCache.GetValues(typeof(RestrictionsPayload.Region));
            // sRegionCode needs at least two characters for the Substring below, so
            // sSelectedRegion must equal one of the Region display strings.
            foreach (string key in EnumValueCache.Cache[typeof(RestrictionsPayload.Region)].Lookup.Keys)
            {
                if (EnumValueCache.Cache[typeof(RestrictionsPayload.Region)].Lookup[key].Equals(sSelectedRegion))
                {
                    sRegionCode = key;
                    break;
                }
            }

            List<object> additionalContent = new List<object>();
            foreach (object o in EnumValueCache.GetValues(type))
            {
                // Allow items for a specific region
                if (o.ToString().StartsWith(sRegionCode.ToString().Substring(0, 2)))
                {
                    additionalContent.Add(o.ToString().Substring(3));
                }
                // Allow Items
                else if ((o.ToString().StartsWith("Allow")
                    || o.ToString().StartsWith("Don't")
                    || o.ToString().Equals("Dont")))
                {
                    // and do not trim it
                    additionalContent.Add(o);
                }

            }

            return additionalContent.ToArray();
        }

        /// <summary>
        /// parameter carries the selected region's display string. In the example above, "Label"
        /// with region key "XY" is rebuilt as "XY_Label", and the member whose display string
        /// equals that is returned by name. Strings containing "Allow" or "Don't", or any value
        /// when parameter is null, are searched as given, and no match gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;

            if (value == null)
            {
                result = null;
                return null;
            }

            if (value.GetType() == targetType)
            {
                return result = value;
            }

            if (!EnumValueCache.Cache.ContainsKey(targetType))
            {
                EnumValueCache.GetValues(targetType);
            }

            // obtain the region code
            string sRegionCode = string.Empty;
            if (parameter != null)
            {
                EnumValueCache.GetValues(typeof(RestrictionsPayload.Region));
                foreach (string key in EnumValueCache.Cache[typeof(RestrictionsPayload.Region)].Lookup.Keys)
                {
                    if (EnumValueCache.Cache[typeof(RestrictionsPayload.Region)].Lookup[key].Equals(parameter.ToString()))
                    {
                        sRegionCode = key;
                        break;
                    }
                }
            }

            // append a prefix when given a region (which does not need to be appended for allow/dont allow)
            string sReconstructedEnum = string.Empty;
            if (parameter != null &&
                !value.ToString().Contains("Allow") &&
                !value.ToString().Contains("Don't"))
            {
                sReconstructedEnum = sRegionCode + "_" + value;
            }
            else
            {
                sReconstructedEnum = value.ToString();
            }

            foreach (string key in EnumValueCache.Cache[targetType].Lookup.Keys)
            {
                if (EnumValueCache.Cache[targetType].Lookup[key].Equals(sReconstructedEnum))
                {
                    result = key;
                    break;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Entries are built once per type and never removed; the static dictionary is shared by both
    /// converters.
    /// </summary>
    internal static class EnumValueCache
    {
        public static readonly IDictionary<Type, EnumCacheObject> Cache = new Dictionary<Type, EnumCacheObject>();

        public static object[] GetValues(Type type)
        {
            if (!type.IsEnum)
            {
                throw new ArgumentException("Type '" + type.Name + "' is not an enum");
            }

            EnumCacheObject cacheObject;
            // A type already cached skips reflection and returns its stored array.
            if (!Cache.TryGetValue(type, out cacheObject))
            {
                // Only literal fields are enum members; IsLiteral filters out the instance field
                // that an enum type also exposes.
                FieldInfo[] fields = type.GetFields();

                object[] objectValues;
                List<object> values = new List<object>();
                Dictionary<string, string> lookup = new Dictionary<string, string>();

                foreach (FieldInfo field in fields)
                {
                    if (field.IsLiteral)
                    {
                        try
                        {
                            string storedString = field.GetValue(null).ToString();

                            // load the stored enum
                            ResourceManager stringManager = new ResourceManager("MasterEditor.EnumStringLibrary", Assembly.GetExecutingAssembly());
                            // The resource key is the type's full name, an underscore and the
                            // member name.
                            string sEnumString = stringManager.GetString(type + "_" + storedString);

                            // A missing or empty resource falls back to the member name itself.
                            if (!String.IsNullOrEmpty(sEnumString))
                            {
                                values.Add(sEnumString);
                            }
                            else
                            {
                                values.Add(field.GetValue(null).ToString());

                                // default to stored string
                                sEnumString = field.GetValue(null).ToString();
                            }
                            lookup.Add(storedString, sEnumString);
                        }
                        catch (Exception)
                        {
                            // If building the entry throws, the member name serves as both list
                            // entry and display string.
                            string storedString = field.GetValue(null).ToString();
                            values.Add(storedString);
                            lookup.Add(storedString, storedString);
                        }
                    }
                }

                objectValues = values.ToArray();

                cacheObject.ObjectArray = objectValues;
                cacheObject.Lookup = lookup;
            }

            // The entry is written here both for a new type and, unchanged, for one already
            // cached.
            Cache[type] = cacheObject;

            return cacheObject.ObjectArray;
        }
    }

}
