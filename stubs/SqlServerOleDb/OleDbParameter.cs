using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace SqlServerOleDb
{
    /// <summary>A positional parameter; its name only serves lookups in the collection.</summary>
    public sealed class OleDbParameter : DbParameter, ICloneable
    {
        private OleDbType? _type;
        private object _value;
        private string _name = "";
        private string _sourceColumn = "";

        public OleDbParameter() { }
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
        public OleDbParameter(string name, OleDbType dataType) { ParameterName = name; OleDbType = dataType; }
        public OleDbParameter(string name, OleDbType dataType, int size) : this(name, dataType) { Size = size; }
        public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn) : this(name, dataType, size) { SourceColumn = srcColumn; }

        public override string ParameterName { get { return _name; } set { _name = value ?? ""; } }
        public override object Value { get { return _value; } set { _value = value; } }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get { return _sourceColumn; } set { _sourceColumn = value ?? ""; } }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override byte Precision { get; set; }
        public override byte Scale { get; set; }

        public OleDbType OleDbType
        {
            get { return _type ?? Infer(_value); }
            set { _type = value; }
        }

        public override DbType DbType
        {
            get
            {
                switch (OleDbType)
                {
                    case OleDbType.Integer: return DbType.Int32;
                    case OleDbType.SmallInt: return DbType.Int16;
                    case OleDbType.BigInt: return DbType.Int64;
                    case OleDbType.Boolean: return DbType.Boolean;
                    case OleDbType.Double: return DbType.Double;
                    case OleDbType.Decimal: case OleDbType.Numeric: return DbType.Decimal;
                    case OleDbType.Date: case OleDbType.DBDate: case OleDbType.DBTimeStamp: return DbType.DateTime;
                    case OleDbType.Binary: case OleDbType.VarBinary: case OleDbType.LongVarBinary: return DbType.Binary;
                    case OleDbType.Guid: return DbType.Guid;
                    case OleDbType.Char: case OleDbType.VarChar: case OleDbType.LongVarChar: return DbType.AnsiString;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int32: _type = OleDbType.Integer; break;
                    case DbType.Int16: _type = OleDbType.SmallInt; break;
                    case DbType.Int64: _type = OleDbType.BigInt; break;
                    case DbType.Boolean: _type = OleDbType.Boolean; break;
                    case DbType.Double: _type = OleDbType.Double; break;
                    case DbType.Decimal: _type = OleDbType.Decimal; break;
                    case DbType.DateTime: case DbType.Date: _type = OleDbType.DBTimeStamp; break;
                    case DbType.Binary: _type = OleDbType.VarBinary; break;
                    case DbType.Guid: _type = OleDbType.Guid; break;
                    case DbType.AnsiString: _type = OleDbType.VarChar; break;
                    default: _type = OleDbType.VarWChar; break;
                }
            }
        }

        private static OleDbType Infer(object value)
        {
            if (value is int) return OleDbType.Integer;
            if (value is short) return OleDbType.SmallInt;
            if (value is long) return OleDbType.BigInt;
            if (value is bool) return OleDbType.Boolean;
            if (value is double) return OleDbType.Double;
            if (value is decimal) return OleDbType.Decimal;
            if (value is DateTime) return OleDbType.DBTimeStamp;
            if (value is byte[]) return OleDbType.VarBinary;
            if (value is Guid) return OleDbType.Guid;
            return OleDbType.VarWChar;
        }

        public override void ResetDbType() { _type = null; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString() { return ParameterName; }
    }

    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> _items = new List<OleDbParameter>();

        public new OleDbParameter this[int index] { get { return _items[index]; } set { _items[index] = value; } }
        public new OleDbParameter this[string name] { get { return _items[Find(name, true)]; } set { _items[Find(name, true)] = value; } }

        public OleDbParameter Add(OleDbParameter value) { _items.Add(value); return value; }
        public OleDbParameter Add(string name, object value) { return Add(new OleDbParameter(name, value)); }
        public OleDbParameter Add(string name, OleDbType type) { return Add(new OleDbParameter(name, type)); }
        public OleDbParameter Add(string name, OleDbType type, int size) { return Add(new OleDbParameter(name, type, size)); }
        public OleDbParameter Add(string name, OleDbType type, int size, string sourceColumn) { return Add(new OleDbParameter(name, type, size, sourceColumn)); }
        public OleDbParameter AddWithValue(string name, object value) { return Add(new OleDbParameter(name, value)); }

        private int Find(string name, bool required)
        {
            int index = _items.FindIndex(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && required) throw new IndexOutOfRangeException("An OleDbParameter with ParameterName '" + name + "' is not contained by this OleDbParameterCollection.");
            return index;
        }

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return ((ICollection)_items).SyncRoot; } }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override int Add(object value) { _items.Add((OleDbParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as OleDbParameter); }
        public override bool Contains(string value) { return Find(value, false) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as OleDbParameter); }
        public override int IndexOf(string parameterName) { return Find(parameterName, false); }
        public override void Insert(int index, object value) { _items.Insert(index, (OleDbParameter)value); }
        public override void Remove(object value) { _items.Remove((OleDbParameter)value); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(Find(parameterName, true)); }
        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (OleDbParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[Find(parameterName, true)] = (OleDbParameter)value; }
    }
}
