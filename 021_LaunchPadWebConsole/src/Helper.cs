/*
 * Gathers static helpers that the console's views call: a case-insensitive duplicate-name check
 * across category trees, reading an icon from a file picker or from packaged resources into base64
 * text and turning that text back into a bitmap, expanding and collapsing whole tree views, and
 * turning enum values and platform lists into string lists for pickers. The methods share no
 * state. The image helpers work as a pair: the base64 that GetIconBytes or GetImageBase64Bytes
 * produces is what GetImage and DisplayImage decode.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using LaunchPad.WebConsole.Resources;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Commands;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Controls;
using System.Reflection;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Media.Imaging;

namespace LaunchPad.WebConsole
{
    public class Helper
    {
        /// <summary>
        /// Returns true when any content in any category has the given name, ignoring case, but a
        /// different ID, so an item being edited never clashes with itself. For example, renaming
        /// ID 7 to "mail" while ID 3 is "Mail" gives true, but ID 7 keeping its own name "Mail"
        /// gives false. Null ContentsByType or Contents lists are skipped, and an empty categories
        /// collection gives false. Content names must be non-null, because Equals is called on
        /// them.
        /// </summary>
        public static bool CheckNameDuplicated(int contentId, string name, ObservableCollection<OBCCategoryWithContents> categories)
        {
            foreach (OBCCategoryWithContents category in categories)
            {
                if (category.ContentsByType != null)
                {
                    foreach (OBCContentsByType contentByType in category.ContentsByType)
                    {
                        if (contentByType.Contents != null)
                        {
                            foreach (Content content in contentByType.Contents)
                            {
                                if (content.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && content.ID != contentId)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lets the user pick one file and returns its bytes as base64. It returns an empty string
        /// when the dialog is cancelled or when the file is over the limit, after showing an error,
        /// so callers test for an empty result rather than null.
        /// </summary>
        public static string GetIconBytes()
        {
            string base64String = "";
            long maxIconSize = 65536; //the max icon file size is 65536byte.

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = MobilityWebConsoleStringResources.HelperDialogFilter;
            fileDialog.Multiselect = false;
            // ShowDialog returns a nullable bool whose Value is false on cancel, and in that case
            // nothing is read.
            if (fileDialog.ShowDialog().Value)
            {
                FileInfo fileInfo = fileDialog.File;
                // Checking the length first means an accepted file always fits the buffer below; a
                // 70,000-byte file, for example, is refused before any read.
                if (fileInfo.Length > maxIconSize)
                {
                    Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.SizeOfIconFileTooBigError, null);
                    return "";
                }

                // open the file into a 65k buffer
                byte[] buffer = new byte[maxIconSize];
                using (Stream fileinput = fileInfo.OpenRead())
                {
                    int bytesRead = fileinput.Read(buffer, 0, buffer.Length);
                    // Only the first bytesRead bytes are encoded, so a 1,200-byte icon yields
                    // base64 of 1,200 bytes, not of the whole 65,536-byte buffer.
                    base64String = Convert.ToBase64String(buffer, 0, bytesRead);
                }
            }
            return base64String;
        }

        /// <summary>
        /// Loads an application resource at a relative path and returns its bytes as base64. It
        /// returns null when the resource is missing or when any step throws, because the catch
        /// absorbs every exception.
        /// </summary>
        public static string GetImageBase64Bytes(string imagePath)
        {
            try
            {
                Uri uri = new Uri(imagePath, UriKind.Relative);
                var resStream = Application.GetResourceStream(uri);
                using (var stream = resStream.Stream)
                {
                    byte[] bytes = new byte[65536]; // allow for max icon size
                    using (var memstream = new MemoryStream())
                    {
                        int count;
                        // Copies in 65,536-byte chunks until Read returns 0, so a resource larger
                        // than one chunk is still read in full.
                        while ((count = stream.Read(bytes, 0, bytes.Length)) > 0)
                            memstream.Write(bytes, 0, count);

                        // convert to the base64 encoded string
                        return Convert.ToBase64String(memstream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Decodes base64 text into a BitmapImage, and returns null rather than an empty image for
        /// null or empty input. Malformed base64 or image data that can't be decoded throws;
        /// DisplayImage absorbs that.
        /// </summary>
        public static BitmapImage GetImage(string imageBytesBase64String)
        {
            if (imageBytesBase64String == null || imageBytesBase64String.Length == 0)
                return null;

            BitmapImage bitmapImage = new BitmapImage();
            var data = Convert.FromBase64String(imageBytesBase64String);
            using (MemoryStream memStream = new MemoryStream(data, 0, data.Length))
            {
                bitmapImage.SetSource(memStream);
            }
            return bitmapImage;
        }

        /// <summary>
        /// Sets the Image's Source from base64 text. Null or empty input clears the Source, since
        /// GetImage returns null. If decoding throws, the Image keeps whatever Source it had
        /// before.
        /// </summary>
        public static void DisplayImage(string imageBytesBase64String, Image image)
        {
            try
            {
                image.Source = GetImage(imageBytesBase64String);
            }
            catch (System.Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Expands every level of the tree, starting from each top-level item's container.
        /// Containers that have not been generated come back null, and ExpandTreeViewItems skips
        /// them.
        /// </summary>
        public static void ExpandTree(TreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                // expand first level to get their children.
                ExpandTreeViewItems((TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i));
            }
        }

        /// <summary>
        /// Expands an item and all its descendants. An item that is not yet expanded is expanded
        /// first, and the method then runs again for it later on the dispatcher, because its child
        /// containers exist only after that expansion takes effect. An item that is already
        /// expanded recurses into its children right away.
        /// </summary>
        public static void ExpandTreeViewItems(TreeViewItem currentTreeViewItem)
        {
            if (currentTreeViewItem == null)
                return;

            // this will load the children the first time the parent is expanded
            if (!currentTreeViewItem.IsExpanded)
            {
                currentTreeViewItem.IsExpanded = true;
                // The call is queued rather than made directly. On the queued run IsExpanded is
                // already true, so the else branch walks the child containers that now exist.
                currentTreeViewItem.Dispatcher.BeginInvoke( new Action(() => { ExpandTreeViewItems(currentTreeViewItem); }) );
            }
            else 
            {
                for (int i = 0; i < currentTreeViewItem.Items.Count; i++)
                {
                    // the children are already loaded, can expand right now.
                    TreeViewItem childTreeViewItem = (TreeViewItem)currentTreeViewItem.ItemContainerGenerator.ContainerFromIndex(i);
                    ExpandTreeViewItems(childTreeViewItem);
                }
            }
        }

        public static void CollapseTree(TreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                CollapseTreeViewItems((TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i));
            }
        }


        /// <summary>
        /// Collapses an item and all its descendants, using an explicit stack in place of
        /// recursion; children are pushed without a null check and filtered when they are popped.
        /// </summary>
        public static void CollapseTreeViewItems(TreeViewItem rootTreeViewItem)
        {
            Stack<TreeViewItem> stack = new Stack<TreeViewItem>();
            stack.Push(rootTreeViewItem);
            while (stack.Count != 0)
            {
                TreeViewItem treeViewItem = stack.Pop();

                // ContainerFromIndex gives null for items that have no container, and the root
                // passed in may itself be null.
                if (treeViewItem == null)
                    continue;
                
                // make actions, one sample action, collapse them
                treeViewItem.IsExpanded = false;

                // push back the children
                for (int i = 0; i < treeViewItem.Items.Count; i++)
                {
                    stack.Push(treeViewItem.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                }
            }
        }

        /// <summary>
        /// Returns the names of an enum type's public static fields, that is, its values. Any value
        /// whose name matches Target.NOTSET is left out, so pickers never offer the unset value.
        /// </summary>
        public static List<string> GetEnumList(Type enumType)
        { 
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            List<string> strList = new List<string>();

            foreach (FieldInfo field in fields)
            {
                // GetValue(null) reads the static field, and ToString on the value gives its name.
                string name = field.GetValue(null).ToString();
                if ( !name.Equals(Target.NOTSET.ToString()) )
                {
                    strList.Add(name);
                }
            }
            return strList;
        }

        /// <summary>
        /// Collects the distinct version strings of platforms whose Target name equals
        /// selectedOSType, compared case-sensitively, in first-seen order. For example, X/1.0,
        /// X/2.0, X/1.0 and Y/3.0 with "X" give ["1.0", "2.0"]. A null list gives an empty list.
        /// </summary>
        public static List<string> GetVersionList(List<Platform> platformList, string selectedOSType)
        {
            List<string> versionList = new List<string>();
            if (platformList != null)
            {
                foreach( Platform platform in platformList )
                {
                    if (platform.Target.ToString().Equals(selectedOSType) && !versionList.Contains(platform.Version.ToString()))
                    {
                        versionList.Add(platform.Version.ToString());
                    }
                }
            }
            return versionList;
        }

        /// <summary>
        /// Parses a name into enum T, case-sensitively. T must be an enum type, and a name that
        /// matches no value throws ArgumentException.
        /// </summary>
        public static T GetEnum<T>(string enumString)
        {
            T objEnum = (T) Enum.Parse(typeof(T), enumString, false);
            return objEnum;
        }
    }
}
