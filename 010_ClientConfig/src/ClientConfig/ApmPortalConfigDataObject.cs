/*
 * Keeps the display order of the columns in two portal lists, available applications and history.
 * Each column's position is stored twice. A backing field holds it for OnOk, which writes it to
 * the settings XML as an attribute, and for OnLoad, which reads it back. A dictionary keyed by
 * column holds it for the lookup methods and the XML file writer. SetupColOrders rebuilds the
 * dictionaries from the fields, so it must run after the fields change in bulk, as OnLoad does.
 * CreatePortalConfigSettingXML then writes a shared file on the core share that lists each shown
 * column by its position.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
    public class ApmPortalConfigDataObject : ClientConfigDataObject
	{
        #region members

        #region AppColOrders
        /// <summary>
        /// Equals the number of real columns in AppHistCols, Name through LastRun, not counting
        /// InvalidCol.
        /// </summary>
        public int NumAppCols { get { return 7; } }

        /// <summary>
        /// Maps each column to its 1-based position in the application list. A position of -1 keeps
        /// the column in the map but hides it. After SetupColOrders all seven columns are present,
        /// so Count is 7.
        /// </summary>
        private Dictionary<AppHistCols, int> _appColOrders = new Dictionary<AppHistCols, int>(9); 

        //default column orders 
        private int _appName = 1;
        /// <summary>
        /// Has no setter because Name always sits at position 1, and SaveAvailableAppColOrder
        /// ignores it as well.
        /// </summary>
        public int AppName
        {
            get { return _appName; }
        }
        /// <summary>
        /// With the defaults the list shows Name 1, Desc 2, Status 3, LastRun 4 and Type 5, while
        /// Group and Size start hidden at -1.
        /// </summary>
        private int _appDesc = 2;
        public int AppDesc
        {
            get { return _appDesc; }
            set { _appDesc = value; }
        }

        private int _appGroup = -1;
        public int AppGroup
        {
            get { return _appGroup; }
            set { _appGroup = value; }
        }
        private int _appStatus = 3;
        public int AppStatus
        {
            get { return _appStatus; }
            set { _appStatus = value; }
        }
        private int _appSize = -1;
        public int AppSize
        {
            get { return _appSize; }
            set { _appSize = value; }
        }
        private int _appType = 5;
        public int AppType
        {
            get { return _appType; }
            set { _appType = value; }
        }
        private int _appLastRun = 4;
        public int AppLastRun
        {
            get { return _appLastRun; }
            set { _appLastRun = value; }
        }
        private int _appColCount = 7;
        public int AppColCount
        {
            get { return _appColCount; }
        }

        #endregion

        #region HistoryColOrders
        public int NumHisCols { get { return 7; } }

        /// <summary>
        /// Same rules as the application map, but for the history list.
        /// </summary>
        private Dictionary<AppHistCols, int> _histColOrders = new Dictionary<AppHistCols, int>(9); 

        //default column orders 
        private int _histName = 1;
        /// <summary>
        /// Has no setter, so the history Name column is also fixed at position 1.
        /// </summary>
        public int HistName
        {
            get { return _histName; }
        }
        /// <summary>
        /// The history defaults mirror the application defaults: Name 1, Desc 2, Status 3, LastRun
        /// 4, Type 5, with Group and Size hidden.
        /// </summary>
        private int _histDesc = 2;
        public int HistDesc
        {
            get { return _histDesc; }
            set { _histDesc = value; }
        }

        private int _histGroup = -1;
        public int HistGroup
        {
            get { return _histGroup; }
            set { _histGroup = value; }
        }
        private int _histStatus = 3;
        public int HistStatus
        {
            get { return _histStatus; }
            set { _histStatus = value; }
        }
        private int _histSize = -1;
        public int HistSize
        {
            get { return _histSize; }
            set { _histSize = value; }
        }
        private int _histType = 5;
        public int HistType
        {
            get { return _histType; }
            set { _histType = value; }
        }
        private int _histLastRun = 4;
        public int HistLastRun
        {
            get { return _histLastRun; }
            set { _histLastRun = value; }
        }
        #endregion

        #endregion

        #region public enum
        /// <summary>
        /// Name starts at 1 and each later member counts up, so Desc is 2 and LastRun is 7. Member
        /// names become XML element names through ToString, so renaming one changes the shared
        /// file's content. InvalidCol is the not-found result of the by-order lookups.
        /// </summary>
        public enum AppHistCols { InvalidCol = -1, Name = 1, Desc, Group, Status, Size, Type, LastRun };
        #endregion

        #region private member functions
        /// <summary>
        /// Copies every backing field into the two maps, hidden -1 positions included, so both maps
        /// hold all seven columns afterwards.
        /// </summary>
        private void SetupColOrders()
        {
            // Always clear column orders before setup as CoreService appends missing orders after backup and restore     
            ClearColOrders();

            //ApmPortal columns
            //enable the mandatory fields
            _appColOrders[AppHistCols.Name] = AppName;
            _histColOrders[AppHistCols.Name] = HistName;

            //app list col orders
            _appColOrders[AppHistCols.Desc] = AppDesc;
            _appColOrders[AppHistCols.Status] = AppStatus;
            _appColOrders[AppHistCols.LastRun] = AppLastRun;
            _appColOrders[AppHistCols.Type] = AppType;
            _appColOrders[AppHistCols.Group] = AppGroup;
            _appColOrders[AppHistCols.Size] = AppSize;

            //history col orders
            _histColOrders[AppHistCols.Desc] = HistDesc;
            _histColOrders[AppHistCols.Status] = HistStatus;
            _histColOrders[AppHistCols.LastRun] = HistLastRun;
            _histColOrders[AppHistCols.Type] = HistType;
            _histColOrders[AppHistCols.Size] = HistSize;
            _histColOrders[AppHistCols.Group] = HistGroup;
        }
        #endregion

        /// <summary>
        /// tagName is the element name OnLoad searches for in the settings XML. SetupColOrders
        /// fills the maps with the defaults, so lookups work before any load.
        /// </summary>
        public ApmPortalConfigDataObject()
        {
            this.tagName = "ApmPortal";
            SetupColOrders();
        }

        #region public properties
        public string XmlName
        {
            // For example, if Pm.Name is "Default" the name is "PortalConfig Default.xml".
            get { return "PortalConfig " + Pm.Name + ".xml"; }
        }

        public string XmlPath
        {
            get
            {
                // Builds a UNC path to the ldlogon folder on the database's core name, for example
                // \\CORE\ldlogon\. Every read of this property checks the folder and creates it if
                // it is missing, so merely reading XmlPath touches the network and can throw.
                string path = "\\\\" + ((CyviVia.ManagementSuite.Database.Database)CyviViaDatabase.Get()).CoreName + "\\ldlogon\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path + XmlName;
            }
        }
        #endregion

        #region Public functions
        #region Col Order
        /// <summary>
        /// Scans the map linearly and returns the first column whose position equals orderIndex, or
        /// InvalidCol when none does. With the defaults, -1, 6 and 7 all give InvalidCol. When two
        /// columns share a position, which one is returned depends on dictionary enumeration order.
        /// </summary>
        public AppHistCols GetAppColByOrder(int orderIndex)
        {
            foreach (KeyValuePair<AppHistCols, int> entry in _appColOrders)
            {
                if (entry.Value == orderIndex)
                    return entry.Key;
            }

           return AppHistCols.InvalidCol;
        }

        /// <summary>
        /// Same search as GetAppColByOrder, but over the history map.
        /// </summary>
        public AppHistCols GetHistColByOrder(int orderIndex)
        {
            foreach (KeyValuePair<AppHistCols, int> entry in _histColOrders)
            {
                if (entry.Value == orderIndex)
                    return entry.Key;
            }

            return AppHistCols.InvalidCol;
        }

        /// <summary>
        /// Reads only the application-list map. A column that is absent returns -1, the same value
        /// a hidden column holds, so callers can't tell the two apart.
        /// </summary>
        public int GetOrderIndexByCol(AppHistCols col)
        {
            if (_appColOrders.ContainsKey(col) == true)
            {
                return _appColOrders[col];
            }

            return -1;
        }

        /// <summary>
        /// True only for a shown optional column. With the defaults, Desc at 2 gives true, while
        /// Name at 1 and Size at -1 both give false.
        /// </summary>
        public bool IsAppColSelected(AppHistCols col)
        {
            return (_appColOrders.ContainsKey(col) && _appColOrders[col] > 1);  //index 1 is mandatory
        }

        public bool IsHistColSelected(AppHistCols col)
        {
            return (_histColOrders.ContainsKey(col) && _histColOrders[col] > 1);   //index 1 is mandatory
        }

        /// <summary>
        /// Every real column except Name counts as optional, and InvalidCol gives false.
        /// </summary>
        public static bool IsOptionalCol(AppHistCols col)
        {
            switch (col)
            {
                case AppHistCols.Desc:
                case AppHistCols.Group:
                case AppHistCols.Status:
                case AppHistCols.Size:
                case AppHistCols.Type:
                case AppHistCols.LastRun:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Empties both maps without touching the backing fields, so SetupColOrders can rebuild
        /// them from those fields.
        /// </summary>
        public void ClearColOrders()
        {
            _appColOrders.Clear();
            _histColOrders.Clear();
        }
        #endregion

        #region Col Selection
        /// <summary>
        /// Updates both the backing field, which OnOk saves, and the map, which the lookups and the
        /// file writer read, so the two stay in step without calling SetupColOrders. Name and
        /// InvalidCol fall to the default case and return early, so the mandatory column can't
        /// move. orderIndex isn't range-checked, and -1 hides the column.
        /// </summary>
        public void SaveAvailableAppColOrder(AppHistCols col, int orderIndex)
        {
            switch (col)
            {
                case AppHistCols.Desc:
                    AppDesc = orderIndex;
                    break;
                case AppHistCols.Group:
                    AppGroup = orderIndex;
                    break;
                case AppHistCols.Status:
                    AppStatus = orderIndex;
                    break;
                case AppHistCols.Size:
                    AppSize = orderIndex;
                    break;
                case AppHistCols.Type:
                    AppType = orderIndex;
                    break;
                case AppHistCols.LastRun:
                    AppLastRun = orderIndex;
                    break;
                default:
                    return;
            }
            _appColOrders[col] = orderIndex;
        }

        /// <summary>
        /// Same dual update as SaveAvailableAppColOrder, applied to the history fields and map.
        /// Name and InvalidCol are ignored here too.
        /// </summary>
        public void SaveHistoryColOrder(AppHistCols col, int orderIndex)
        {
            switch (col)
            {
                case AppHistCols.Desc:
                    HistDesc = orderIndex;
                    break;
                case AppHistCols.Size:
                    HistSize = orderIndex;
                    break;
                case AppHistCols.Group:
                    HistGroup = orderIndex;
                    break;
                case AppHistCols.Type:
                    HistType = orderIndex;
                    break;
                case AppHistCols.Status:
                    HistStatus = orderIndex;
                    break;
                case AppHistCols.LastRun:
                    HistLastRun = orderIndex;
                    break;
                default:
                    return;
            }
            _histColOrders[col] = orderIndex;
        }
        #endregion

        #region settings
        /// <summary>
        /// Walks positions 1 to the map count, which is 7, and writes one element per position that
        /// has a column, named after the column with the position as its text. With the defaults it
        /// writes Name 1, Desc 2, Status 3, LastRun 4 and Type 5, then skips 6 and 7. Hidden
        /// columns never appear, and no position above the count is ever written.
        /// </summary>
        void WriteAvaliableAppElements(XmlTextWriter writer)
        {
            string colName;

            for (int i = 1; i <= _appColOrders.Count; i++ )
            {
                AppHistCols col = GetAppColByOrder(i);

                if(col != AppHistCols.InvalidCol){
                    colName = col.ToString();
                    writer.WriteElementString(colName, i.ToString());
                }
            }
        }

        /// <summary>
        /// Same position walk as WriteAvaliableAppElements, but over the history map.
        /// </summary>
        void WriteHistoryElements(XmlTextWriter writer)
        {
            string colName;

            for (int i = 1; i <= _histColOrders.Count; i++)
            {
                AppHistCols col = GetHistColByOrder(i);
                if (col != AppHistCols.InvalidCol)
                {
                    colName = col.ToString();
                    writer.WriteElementString(colName, i.ToString());
                }
            }
        }

        /// <summary>
        /// Writes to XmlPath, replacing any existing file, using the system's default ANSI
        /// encoding. The root holds AvaliableApplication and then History, each built from its map,
        /// so the maps must be current before this runs.
        /// </summary>
        public void CreatePortalConfigSettingXML()
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Generating PortalConfigSettingXML File");

            XmlTextWriter writer = new XmlTextWriter(XmlPath, Encoding.Default);
            try
            {
			writer.Formatting = Formatting.Indented;
			writer.WriteComment("Agent setting for Software Distribution Portal Config");
			writer.WriteStartElement("PortalConfigSettings");

            //write avaliable
            writer.WriteStartElement("AvaliableApplication");
            WriteAvaliableAppElements(writer);
            writer.WriteEndElement();

            //write history
            writer.WriteStartElement("History");
            WriteHistoryElements(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.Flush();
            }
            finally
            {
                writer.Close();
            }
        }
        #endregion

        #endregion

        #region Override Member Functions
		/// <summary>
		/// InitXmlDoc and FinalizeXmlDoc belong to the base class. When InitXmlDoc returns false
		/// nothing is written and the method still returns true. Any exception while appending or
		/// finalizing makes it return false. AppName and HistName are written too, though OnLoad
		/// never reads them back because both are fixed at 1.
		/// </summary>
		public override bool OnOk(XmlDocument settings) 
        {
            bool ret = true;
            if (InitXmlDoc(settings) == true)
            {
                try
    	        {
                    // Save available columns order

                    AppendAttribute("AppName",          Convert.ToString(AppName));
			        AppendAttribute("AppDesc",          Convert.ToString(AppDesc));
			        AppendAttribute("AppGroup",         Convert.ToString(AppGroup));
			        AppendAttribute("AppStatus",        Convert.ToString(AppStatus));
			        AppendAttribute("AppSize",          Convert.ToString(AppSize));
			        AppendAttribute("AppType",          Convert.ToString(AppType));
			        AppendAttribute("AppLastRun",       Convert.ToString(AppLastRun));

			        AppendAttribute("HistName",         Convert.ToString(HistName));
			        AppendAttribute("HistDesc",         Convert.ToString(HistDesc));
			        AppendAttribute("HistType",         Convert.ToString(HistType));
			        AppendAttribute("HistGroup",        Convert.ToString(HistGroup));
			        AppendAttribute("HistStatus",       Convert.ToString(HistStatus));
			        AppendAttribute("HistSize",         Convert.ToString(HistSize));
			        AppendAttribute("HistLastRun",      Convert.ToString(HistLastRun));

                    FinalizeXmlDoc();
    	        }
    	        catch
    	        {
    		        ret = false;
    	        }
            }

            return ret;
        }

        /// <summary>
        /// For every element named tagName, each attribute that is present overrides its backing
        /// field. A missing attribute keeps the current value, and when several elements match, the
        /// last one wins. A non-numeric value makes Convert.ToInt32 throw, so the method returns
        /// false with the fields read so far changed and the maps not rebuilt.
        /// </summary>
        public override bool OnLoad(XmlDocument settings) 
        {
            bool ret = true;

            try
            {   
                XmlNodeList appNodeList = settings.GetElementsByTagName(this.tagName);

                foreach (XmlNode ChannelNode in appNodeList)
                {
                    XmlAttributeCollection attribs = ChannelNode.Attributes;
                    XmlNode node = null;

                    // Load available column orders
                    node = attribs.GetNamedItem("AppDesc");
                    if (node != null)
                    {
                        AppDesc = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("AppGroup");
                    if (node != null)
                    {
                        AppGroup = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("AppStatus");
                    if (node != null)
                    {
                        AppStatus = Convert.ToInt32(node.Value);
                    }
                    
                    node = attribs.GetNamedItem("AppSize");
                    if (node != null)
                    {
                        AppSize = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("AppType");
                    if (node != null)
                    {
                        AppType = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("AppLastRun");
                    if (node != null)
                    {
                        AppLastRun = Convert.ToInt32(node.Value);
                    }


                    node = attribs.GetNamedItem("HistDesc");
                    if (node != null)
                    {
                        HistDesc = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("HistType");
                    if (node != null)
                    {
                        HistType = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("HistGroup");
                    if (node != null)
                    {
                        HistGroup = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("HistStatus");
                    if (node != null)
                    {
                        HistStatus = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("HistSize");
                    if (node != null)
                    {
                        HistSize = Convert.ToInt32(node.Value);
                    }

                    node = attribs.GetNamedItem("HistLastRun");
                    if (node != null)
                    {
                        HistLastRun = Convert.ToInt32(node.Value);
                    }
                }
                // Rebuilds the maps after the loop, so they reflect the values from every matching
                // element.
                SetupColOrders();

                // The shared file is created only when it is missing and is never overwritten
                // here, so changed orders reach it only through a direct call to
                // CreatePortalConfigSettingXML.
                if (System.IO.File.Exists(XmlPath) == false)
                {
                    CreatePortalConfigSettingXML();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Reports success without doing any work.
        /// </summary>
        public override bool BuildMsi()
        { 
            return true;
        }
		#endregion
    }
}
