/*
 * Declares two data holders: the search request handed to a worker thread, and the result it
 * reports back as a tree path plus a cancelled flag.
 */
using System.Windows.Forms;
using Aga.Controls.Tree;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    class WorkerThreadData
    {
        public string searchText;
        public TreeNodeAdv startAfterNode;
        public TreeNodeAdv stopAfterNode;
    }

    class FindDoneData
    {
        public WorkerThreadData workerThreadData;
        public TreePath result;
        public bool cancelled;
    }
}
