/*
 * Holds the state the editor attaches to a tree node's Tag: the payload, a page description, the
 * node itself, a child limit, a saved flag and a page state controller. Error reporting goes
 * through two delegates that the caller sets and that are invoked late-bound. Until they are set,
 * logging and clearing do nothing.
 */
using System;
using System.Windows;

namespace MasterEditor.TreeViewObjects
{
    public class TreeViewNodeContext
    {
        /// <summary>
        /// This default text is overwritten with an empty string by the passcode and CardDAV nodes.
        /// </summary>
        private string m_pageDesc = "this is the page's default description";
        private ComponentArt.Silverlight.UI.Navigation.TreeViewNode m_Node;
        private int m_numPossibleChildren;
        private Object m_payload;
        private PageStateControl m_theStateControl;
        private bool m_bHasBeenSaved;

        private Delegate m_LogErrorToUser;
        private Delegate m_RemoveAllErrors;

        public string PageDescriptor
        {
            get { return m_pageDesc; }
            set { m_pageDesc = value; }
        }

        public ComponentArt.Silverlight.UI.Navigation.TreeViewNode AssociatedNode
        {
            get { return m_Node; }
            set { m_Node = value; }
        }

        public int AmountOfPossibleChildren
        {
            get { return m_numPossibleChildren; }
            set
            {
                // Values above 999 are clamped, so 1500 stores 999. Zero and negative values are
                // stored unchanged.
                if (value > 999) { m_numPossibleChildren = 999; }
                else { m_numPossibleChildren = value; }
            }
        }

        public Object Payload
        {
            get { return m_payload; }
            set { m_payload = value; }
        }

        public bool IsChildNode
        {
            get
            {
                // True only when a node is attached and that node has a parent.
                if (AssociatedNode != null)
                {
                    if (AssociatedNode.ParentNode != null) return true;
                    else return false;
                }
                else return false;
            }
        }

        public bool IsParentNode
        {
            // Plain negation, so a context with no attached node counts as a parent.
            get { return (IsChildNode == false); }
        }

        public PageStateControl StateController
        {
            get { return m_theStateControl; }
            set { m_theStateControl = value; }
        }

        public bool HasBeenSaved
        {
            get { return m_bHasBeenSaved; }
            set { m_bHasBeenSaved = value; }
        }

        public void SetErrorLoggingMethod(Delegate method)
        {
            m_LogErrorToUser = method;
        }

        public void LogErrorToUser(string p, MainPage.ZENBEVIAErrorType zenbeViaErrorType)
        {
            if (m_LogErrorToUser != null)
            {
                // DynamicInvoke binds arguments at run time, so the stored delegate must accept a
                // string and the error type in that order, or the call throws.
                m_LogErrorToUser.DynamicInvoke(p, zenbeViaErrorType);
            }
        }

        public void SetRemoveAllErrorsMethod(Delegate method)
        {
            m_RemoveAllErrors = method;
        }

        public void RemoveAllErrors()
        {
            if (m_RemoveAllErrors != null)
            {
                // The stored delegate must take no parameters for this late-bound call to succeed.
                m_RemoveAllErrors.DynamicInvoke();
            }
        }
    }
}
