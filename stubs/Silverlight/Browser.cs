using System.Collections.Generic;

namespace System.Windows.Browser
{
    /// <summary>
    /// The browser page hosting the plug-in. No browser is here: a document is a tree of element
    /// objects, and the window has nowhere to go.
    /// </summary>
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public void Navigate(Uri navigateToUri, string target) { }
    }

    public class HtmlDocument
    {
        public HtmlElement CreateElement(string tagName) { return new HtmlElement(tagName); }
    }

    public class HtmlElement
    {
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<HtmlElement> children = new List<HtmlElement>();

        readonly string tagName;

        internal HtmlElement(string tagName) { this.tagName = tagName; }

        public void AppendChild(HtmlElement element) { children.Add(element); }
        public void SetAttribute(string name, string value) { attributes[name] = value; }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string s) { return Net.WebUtility.UrlEncode(s); }
    }
}
