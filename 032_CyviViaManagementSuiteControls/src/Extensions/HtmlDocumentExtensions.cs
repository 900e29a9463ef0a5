/*
 * Adds one extension method that uses the browser HTML bridge to create an element with a given
 * tag and append it to a parent element. The method returns the new element so the caller can go
 * on setting it up.
 */
using System;
using System.Windows.Browser;

namespace CyviVia.ManagementSuite.Controls.Extensions
{
    /// <summary>
    /// Extensions for the System.Windows.Browser.HtmlDocument and System.Windows.Browser.HtmlElement classes.
    /// </summary>
    public static class HtmlDocumentExtensions
    {
        /// <summary>
        /// Extension method to create an HtmlElement and append it to another HtmlElement.
        /// </summary>
        /// <param name="document">This HtmlDocument.</param>
        /// <param name="toAppendTo">The HtmlElement to append the newly created HtmlElement to.</param>
        /// <param name="tagName">The type of element to create.</param>
        /// <returns>The newly created and appended HtmlElement.</returns>
        public static HtmlElement CreateAndAppendElementTo(this HtmlDocument document, HtmlElement toAppendTo, string tagName)
        {
            // Both inputs are checked before anything is created, so a rejected call leaves the
            // page unchanged. An empty or whitespace tag name is rejected with
            // ArgumentNullException just as null is.
            if (toAppendTo == null)
            {
                throw new ArgumentNullException("toAppendTo", "A valid HtmlElement to append to is required.");
            }

            if (string.IsNullOrWhiteSpace(tagName))
            {
                throw new ArgumentNullException("tagName", "A valid HTML element tag name is required.");
            }

            // The element is created by the document but stays detached until it is appended on
            // the next step.
            HtmlElement newlyCreatedElement = document.CreateElement(tagName);

            toAppendTo.AppendChild(newlyCreatedElement);

            return newlyCreatedElement;
        }
    }
}
