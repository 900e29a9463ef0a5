// Stand-in for DataDynamics Reports: expressions as report definitions hold them.
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DataDynamics.Reports.Expressions
{
    public enum ExpressionResultType
    {
        Variant,
        String,
        Integer,
        Float,
        Boolean,
        DateTime
    }

    /// <summary>
    /// A value of a report definition: a constant, or an expression when the text starts with "=".
    /// ToString gives the text as written; Expression gives a constant as is and an expression
    /// without its "=".
    /// </summary>
    public sealed class ExpressionInfo : IXmlSerializable
    {
        private string _text = string.Empty;

        public ExpressionInfo()
        {
        }

        public static ExpressionInfo FromString(string text)
        {
            return new ExpressionInfo { _text = text ?? string.Empty };
        }

        public static ExpressionInfo Parse(string text, ExpressionResultType resultType)
        {
            return FromString(text);
        }

        public bool IsConstant
        {
            get { return !_text.StartsWith("="); }
        }

        public string Expression
        {
            get { return IsConstant ? _text : _text.Substring(1); }
        }

        public override string ToString()
        {
            return _text;
        }

        public static implicit operator ExpressionInfo(string text)
        {
            return text == null ? null : FromString(text);
        }

        public static explicit operator string(ExpressionInfo expression)
        {
            return ReferenceEquals(expression, null) ? null : expression._text;
        }

        public static bool operator ==(ExpressionInfo a, ExpressionInfo b)
        {
            return string.Equals((string)a, (string)b, StringComparison.Ordinal);
        }

        public static bool operator !=(ExpressionInfo a, ExpressionInfo b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ExpressionInfo && this == (ExpressionInfo)obj;
        }

        public override int GetHashCode()
        {
            return _text.GetHashCode();
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            _text = reader.ReadElementContentAsString();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(_text);
        }
    }
}
