/*
 * Sets an attribute on an HTML element and returns the same element, so calls can be chained, for
 * example el.SetAttributeAnd("id", "a").SetAttributeAnd("class", "b").
 */
using System;
using System.Windows.Browser;

namespace CyviVia.ManagementSuite.Controls.Extensions
{
    public static class HtmlElementExtensions
    {
        public static HtmlElement SetAttributeAnd(this HtmlElement source, string attributeName, string attributeValue)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // The null check comes first so null gets ArgumentNullException, while empty or
            // whitespace names get ArgumentException.
            if (attributeName == null)
                throw new ArgumentNullException("attributeName");
            if (String.IsNullOrWhiteSpace(attributeName))
                throw new ArgumentException("A valid attribute name is required.", "attributeName");
            source.SetAttribute(attributeName, attributeValue);
            return source;
        }
    }
}
