/*
 * Holds a page's dirty flag and an untyped copy of its original settings; pages change the flag
 * through SetDirty and read it through IsDirty.
 */
using MasterEditor.TreeViewObjects;
using ComponentArt.Silverlight.UI.Navigation;

namespace MasterEditor
{
    public class PageStateControl
    {
        private bool m_dirty;

        private object m_orig;

        public object OriginalSettings
        {
            get { return m_orig; }
            set { m_orig = value; }
        }

        public bool IsDirty
        {
            get { return m_dirty; }
        }

        /// <summary>
        /// Without an argument, marks the page dirty.
        /// </summary>
        public void SetDirty() { SetDirty(true); }

        public void SetDirty(bool val)
        {
            this.m_dirty = val;
        }

        public PageStateControl() { }


    }
}
