/*
 * Holds contents grouped first by category and then by GroupType; both constructors create empty
 * observable collections, so bound views see additions and the lists start non-null.
 */
using System.Collections.ObjectModel;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.WebConsole
{
    public class OBCCategoryWithContents
    {
        public OBCCategoryWithContents()
        {
            ContentsByType = new ObservableCollection<OBCContentsByType>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public ObservableCollection<OBCContentsByType> ContentsByType { get; set; }
    }

    public class OBCContentsByType
    {
        public OBCContentsByType()
        {
            Contents = new ObservableCollection<Content>();
        }

        public GroupType GroupType { get; set; }
        public ObservableCollection<Content> Contents { get; set; }
    }
}
