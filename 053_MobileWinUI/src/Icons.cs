/*
 * Fills a Windows Forms ImageList with the console's mobile icons and maps devices to positions in
 * it. The constructor adds a blank at position 0 and then one image per ImageNames entry, so each
 * name's position equals the matching IconsIndex value. Each file is looked for in the Mobility
 * bitmap folder and then the Discovery one, and a blank is used when neither loads, which keeps
 * later positions aligned. GetImageIndex is static and only returns numbers, so it relies on the
 * list being built this way.
 */
using System;
using Mobile.Public;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Drawing;

namespace Mobile.WinUI
{
    class Icons
    {
        private ImageList _imageList;

        public Icons(ImageList imageList)
        {
            _imageList = imageList;

            // Paths are resolved beside the executing assembly, so the working directory does not
            // matter.
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var mobileBmpDir = Path.Combine(assemblyPath, "resources", "Mobility", "bmps");
            var discoveryBmpDir = Path.Combine(assemblyPath, "resources", "Discovery", "bmps");

            // IconsIndex starts at 1, so position 0 is blank and index 0 shows nothing.
            _imageList.Images.Add(BlankImage);

            foreach (string ImageName in ImageNames)
            {
                var imagePath = Path.Combine(mobileBmpDir, ImageName);
                try
                {
                    if (!File.Exists(imagePath))
                    {
                        imagePath = Path.Combine(discoveryBmpDir, ImageName);
                        if (!File.Exists(imagePath))
                            throw new ArgumentException("file not present in either discovery or mobility");
                    }

                    // Image.FromFile throws on unreadable files, which the catch also turns into a
                    // blank.
                    using (Image image = Image.FromFile(imagePath))
                        _imageList.Images.Add(new Bitmap(image));
                }
                catch (Exception)
                {
                    // A blank on any failure keeps one image per name; without it, every later
                    // icon would shift by one position.
                    _imageList.Images.Add(BlankImage);
                }
            }
        }

        /// <summary>
        /// Value n is ImageNames[n - 1] at list position n, e.g. IPad = 8 is ipad.bmp, the eighth
        /// name.
        /// </summary>
        public enum IconsIndex
        {
            HistoryNode = 1,
            MobilityTopNode = 2,
            MobilityGroup = 3,
            DeviceNode = 4,
            UserNode = 5,
            UsersFolder = 6,
            HistoryFolder = 7,

            IPad = 8,
            IPhone = 9,
            Android = 10,
            Blackberry = 11,
            WindowsMobile = 12,
            GenericDevice = 13,

            MobilePoliciesTopNode = 14,
            MobilePoliciesGroupNode = 15,
            MobileConfigurationsGroupNode = 16,
            MobilePolicyNode = 17,
            MobileConfigurationNode = 18,
            MobilePolicyAssignmentsGroup = 19,
            MobileUserPoliciesNode = 20,
            MobileGroupPoliciesNode = 21,
            MobileADGroupsNode = 22
        }

        public ImageList ImageList
        {
            get { return _imageList; }
        }
       
        /// <summary>
        /// Order matters: inserting or moving a name changes the icon shown for every later
        /// IconsIndex value.
        /// </summary>
        readonly string[] ImageNames = { "history.png", // 1
                                        "mobility_icon.png",
                                        "mobility_group.png",
                                        "single_mobile_device.png",
                                        "users.png",        // 5
                                        "UsersFolder.bmp",
                                        "history_group.png",
                                        "ipad.bmp",
                                        "iphone.bmp",
                                        "android_device.bmp",       // 10
                                        "blackberry_device.bmp",
                                        "windows_mobile_device.bmp",
                                        "generic_mobile_device.bmp",
                                        "policies_and_assigments.png",
                                        "policies_folder.png",      // 15
                                        "configurations_folder.png",
                                        "policy.png",
                                        "individual_configuration.png",
                                        "policy_assigment_folder.png",
                                        "user.png",     // 20
                                        "groups.png",
                                        "ADFolder.bmp"
        }; // 22

        /// <summary>
        /// Chooses by OS, and for ios also by Type: an ios Tablet gives 8 (IPad), while an ios
        /// Phone or any other type gives 9 (IPhone); Unknown or unlisted systems give 13
        /// (GenericDevice).
        /// </summary>
        public static int GetImageIndex(DeviceUIData data)
        {
            switch (data.OS)
            {
                case Device.OperatingSystems.Android: 
                    return (int)IconsIndex.Android;
                case Device.OperatingSystems.BlackBerry:
                    return (int)IconsIndex.Blackberry;
                case Device.OperatingSystems.IOS:
                    switch (data.Type)
                    {
                        case Device.Types.Tablet:
                            return (int)IconsIndex.IPad;
                        case Device.Types.MobileDevice:
                        default:
                            return (int)IconsIndex.IPhone;
                    }
                case Device.OperatingSystems.WindowsMobile:
                    return (int)IconsIndex.WindowsMobile;
                case Device.OperatingSystems.Unknown:
                default:
                    return (int)IconsIndex.GenericDevice;
            }
        }

        /// <summary>
        /// Creates a new bitmap of the list's ImageSize on every read, so each blank slot holds its
        /// own image.
        /// </summary>
        Image BlankImage
        {
            get
            {
                Size imageSize = _imageList.ImageSize;
                return new Bitmap(imageSize.Width, _imageList.ImageSize.Height);
            }
        }
    }
}
