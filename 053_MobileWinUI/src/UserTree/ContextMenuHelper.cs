/*
 * Asks the user to confirm an action on one or more tree nodes, then runs the action with IDs
 * pulled from those nodes only if the answer is Yes.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.UserTree
{
    public class ContextMenuHelper
    {
        /// <summary>
        /// Displays a message box before performing an action based on the results of the dialog.
        /// The message box will display the names of the nodes to be acted upon.
        /// </summary>
        /// <typeparam name="TNodeType">The node type. Almost always IMobileTreeListNode</typeparam>
        /// <typeparam name="TIDType">The type of id used for the action. Such as GetDevicesId.</typeparam>
        /// <param name="services">The Mobile Services instance.</param>
        /// <param name="nodes">The nodes that the action will be performed on.</param>
        /// <param name="displayNameExtractor">A delegate to get the display name of the node.</param>
        /// <param name="idExtractor">A delegate to get the id required by the web service function.</param>
        /// <param name="multipleMessageResourceKey">The resource key to be used if more than one node will be acted upon.</param>
        /// <param name="singleMessageResourceKey">The resource key to be used if just one node will be acted upon.</param>
        /// <param name="actionOnYes">The action to be performed if the user selects Yes in the confirmation dialog.</param>
        public static void ShowMessage<TNodeType, TIDType>
            (IMobileServices services, 
             TNodeType[] nodes, 
             Func<TNodeType, string> displayNameExtractor, 
             Func<TNodeType, TIDType> idExtractor,
             string multipleMessageResourceKey,
             string singleMessageResourceKey,
             Action<TIDType[]> actionOnYes)
        {
            // Names are taken for every node up front; the ID extractor runs only after a Yes, so
            // declining never calls it.
            string[] names = nodes.Select(node => displayNameExtractor(node)).ToArray();

            string message;
            // With one node, the single-item message is shown alone, without the name. Any other
            // count, including zero, gets the multiple-item text, a blank line, and one name per
            // line; for example, nodes A and B give the multiple text, two newlines, then A and B
            // on separate lines.
            if (names.Length == 1)
            {
                // make a message about just the first device
                message = services.GetLocalizedString(singleMessageResourceKey);
            }
            else
            {
                // make a message consisting of all of the names
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(services.GetLocalizedString(multipleMessageResourceKey));
                stringBuilder.Append("\n");
                stringBuilder.Append("\n");
                stringBuilder.Append(string.Join("\n", names));
                message = stringBuilder.ToString();
            }

            // The yes/no box is shown through the services object, and only an explicit Yes
            // continues.
            var dialogResult = services.MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                // IDs keep the same order as the nodes array, and the action gets them all in one
                // call rather than one call per node.
                TIDType[] ids = nodes.Select(node => idExtractor(node)).ToArray();
                actionOnYes(ids);
            }
        }

    }
}
