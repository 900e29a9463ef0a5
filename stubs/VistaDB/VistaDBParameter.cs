using System;
using System.Collections.Generic;

namespace VistaDB.Provider
{
    /// <summary>A named parameter (@name) of a command, with its column type and value.</summary>
    public sealed class VistaDBParameter
    {
        public VistaDBParameter(string name, VistaDBType? type, object value)
        {
            ParameterName = name;
            VistaDBType = type;
            Value = value;
        }

        public string ParameterName { get; set; }
        /// <summary>Null when the type follows the value.</summary>
        public VistaDBType? VistaDBType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The parameters of a command, found by name without regard to case.</summary>
    public sealed class VistaDBParameterCollection : List<VistaDBParameter>
    {
        public VistaDBParameter Add(string name, VistaDBType type)
        {
            return Add(name, type, 0);
        }

        public VistaDBParameter Add(string name, VistaDBType type, int size)
        {
            VistaDBParameter p = new VistaDBParameter(name, type, null);
            p.Size = size;
            Add(p);
            return p;
        }

        public VistaDBParameter Add(string name, object value)
        {
            VistaDBParameter p = new VistaDBParameter(name, null, value);
            Add(p);
            return p;
        }

        public VistaDBParameter AddWithValue(string name, object value)
        {
            return Add(name, value);
        }

        public VistaDBParameter this[string name]
        {
            get
            {
                VistaDBParameter p = Find(x => string.Equals(x.ParameterName, name, StringComparison.OrdinalIgnoreCase));
                if (p == null)
                    throw new IndexOutOfRangeException("No parameter " + name);
                return p;
            }
        }
    }
}
