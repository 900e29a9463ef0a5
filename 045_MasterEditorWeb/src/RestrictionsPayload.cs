/*
 * Describes a device restrictions payload as a data contract. It holds allow switches for apps,
 * media and Safari, a cookie policy, and content ratings for apps, movies and TV together with
 * their region. Each public property reads and writes a private backing field whose initializer
 * sets the default: every switch false, every rating DontAllow, cookies Never and region US. Those
 * defaults apply only to objects made with new. DataContractSerializer builds instances without
 * running constructors or field initializers, so members missing from the stream stay at their
 * type's default.
 */
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// An iOS restrictions payload.
    /// </summary>
    [DataContract]
    public class RestrictionsPayload : BasicPayload {


        /// <summary>
        /// The AppRestrictionRating enumeration.
        /// </summary>
        public enum AppRestrictionRating {
            /// <summary>
            /// Each rating value sits in the band of its Region member, because its ten-thousands
            /// part matches Region: AU ratings are 20xxx and Region.AU is 20000. Every one of the
            /// nine regions has the same four levels at offsets 100, 200, 300 and 600, so AU_4 is
            /// 20100, AU_9 20200, AU_12 20300 and AU_17 20600.
            /// </summary>
            AU_12 = 20300,
            AU_17 = 20600,
            AU_4 = 20100,
            AU_9 = 20200,
            CA_12 = 30300,
            CA_17 = 30600,
            CA_4 = 30100,
            CA_9 = 30200,
            DE_12 = 40300,
            DE_17 = 40600,
            DE_4 = 40100,
            DE_9 = 40200,
            FR_12 = 50300,
            FR_17 = 50600,
            FR_4 = 50100,
            FR_9 = 50200,
            GB_12 = 90300,
            GB_17 = 90600,
            GB_4 = 90100,
            GB_9 = 90200,
            IE_12 = 60300,
            IE_17 = 60600,
            IE_4 = 60100,
            IE_9 = 60200,
            JP_12 = 70300,
            JP_17 = 70600,
            JP_4 = 70100,
            JP_9 = 70200,
            NZ_12 = 80300,
            NZ_17 = 80600,
            NZ_4 = 80100,
            NZ_9 = 80200,
            US_12 = 10300,
            US_17 = 10600,
            US_4 = 10100,
            US_9 = 10200,
            /// <summary>
            /// AllowAll at 1000 and DontAllow at 0 fall outside every region's band, so neither
            /// belongs to any region.
            /// </summary>
            AllowAll = 1000,
            DontAllow = 0
        }

        /// <summary>
        /// The MovieRestrictionRating enum.
        /// </summary>
        public enum MovieRestrictionRating {
            /// <summary>
            /// Movie ratings follow the same region banding, but the offsets within a region are
            /// uneven. AU runs G 20100, PG 20200, M 20350, M15 20375, R 20400, and DE_0 at 40075
            /// sits below DE_6 at 40100. AllowAll and DontAllow again lie outside all bands.
            /// </summary>
            AU_G = 20100,
            AU_M = 20350,
            AU_M15 = 20375,
            AU_PG = 20200,
            AU_R = 20400,
            CA_14A = 30325,
            CA_18A = 30400,
            CA_G = 30100,
            CA_PG = 30200,
            CA_R = 30500,
            DE_0 = 40075,
            DE_12 = 40200,
            DE_16 = 40500,
            DE_18 = 40600,
            DE_6 = 40100,
            FR_10 = 50100,
            FR_12 = 50200,
            FR_16 = 50500,
            FR_18 = 50600,
            GB_12 = 90300,
            GB_12A = 90325,
            GB_15 = 90350,
            GB_18 = 90400,
            GB_PG = 90200,
            GB_U = 90100,
            GB_UC = 90150,
            IE_12 = 60300,
            IE_15 = 60350,
            IE_16 = 60375,
            IE_18 = 60400,
            IE_G = 60100,
            IE_PG = 60200,
            JP_15 = 70300,
            JP_18 = 70400,
            JP_G = 70100,
            JP_PG = 70200,
            NZ_G = 80100,
            NZ_M = 80300,
            NZ_PG = 80200,
            NZ_R = 80500,
            NZ_R13 = 80325,
            NZ_R15 = 80350,
            NZ_R16 = 80375,
            NZ_R18 = 80400,
            NZ_RP16 = 80600,
            US_G = 10100,
            US_NC17 = 10500,
            US_PG = 10200,
            US_PG13 = 10300,
            US_R = 10400,
            AllowAll = 1000,
            DontAllow = 0
        }

        /// <summary>
        /// The Region enum.
        /// </summary>
        public enum Region {
            /// <summary>
            /// Region values are multiples of 10000, from US at 10000 to GB at 90000. There is no
            /// member at 0, so this enum's default value is not a named region, and m_RatingRegion
            /// is initialized to US explicitly.
            /// </summary>
            AU = 20000,
            CA = 30000,
            DE = 40000,
            FR = 50000,
            GB = 90000,
            IE = 60000,
            JP = 70000,
            NZ = 80000,
            US = 10000
        }

        /// <summary>
        /// The TVRestrictionRating enum.
        /// </summary>
        public enum TVRestrictionRating {
            /// <summary>
            /// TV ratings use the same banding, but the set of levels differs by region. GB and JP
            /// have a single entry each: GB_C at 90500 and JP_E at 70500.
            /// </summary>
            AU_AV15 = 20575,
            AU_C = 20200,
            AU_G = 20300,
            AU_M = 20500,
            AU_MA15 = 20550,
            AU_P = 20100,
            AU_PG = 20400,
            CA_14 = 30500,
            CA_18 = 30600,
            CA_C = 30100,
            CA_C8 = 30200,
            CA_G = 30300,
            CA_PG = 30400,
            DE_0 = 40075,
            DE_12 = 40200,
            DE_16 = 40500,
            DE_18 = 40600,
            DE_6 = 40100,
            FR_10 = 50100,
            FR_12 = 50200,
            FR_16 = 50500,
            FR_18 = 50600,
            GB_C = 90500,
            IE_CH = 60200,
            IE_GA = 60100,
            IE_MA = 60600,
            IE_PS = 60500,
            IE_YA = 60400,
            JP_E = 70500,
            NZ_AO = 80600,
            NZ_G = 80200,
            NZ_PGR = 80400,
            US_TV14 = 10500,
            US_TVG = 10300,
            US_TVM = 10600,
            US_TVPG = 10400,
            US_TVY = 10100,
            US_TVY7 = 10200,
            AllowAll = 1000,
            DontAllow = 0
        }

        /// <summary>
        /// The members are declared without values, so Never is 0, FromAcceptedSites 1 and Always
        /// 2. Inserting or reordering members renumbers them.
        /// </summary>
        public enum AcceptCookies {
            Never,
            FromAcceptedSites,
            Always
        }

        /// <summary>
        /// The constructor stamps this value into PayloadType.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.applicationaccess";

        /// <summary>
        /// These fields back the properties below. Each MPEBool starts from a plain false, which
        /// requires an implicit conversion from bool to MPEBool.
        /// </summary>
        private MPEBool m_AllowAddingGameCenterFriends = false;
        private MPEBool m_AllowAppInstallation = false;
        private MPEBool m_AllowCamera = false;
        private MPEBool m_AllowExplicitContent = false;
        private MPEBool m_AllowGlobalBackgroundFetchWhenRoaming = false;
        private MPEBool m_AllowInAppPurchases = false;
        private MPEBool m_AllowiTunes = false;
        private MPEBool m_AllowMultiplayerGaming = false;
        private MPEBool m_AllowSafari = false;
        private MPEBool m_AllowScreenShot = false;
        private MPEBool m_AllowVideoConferencing = false;
        private MPEBool m_AllowVoiceDialing = false;
        private MPEBool m_AllowYouTube = false;
        private MPEBool m_ForceEncryptedBackup = false;
        /// <summary>
        /// The three rating fields start at DontAllow (0) and the region starts at US (10000). Each
        /// enum value becomes an MPEEnum through an implicit conversion.
        /// </summary>
        private MPEEnum<AppRestrictionRating> m_RatingApps = AppRestrictionRating.DontAllow;
        private MPEEnum<MovieRestrictionRating> m_RatingMovies = MovieRestrictionRating.DontAllow;
        private MPEEnum<Region> m_RatingRegion = Region.US;
        private MPEEnum<TVRestrictionRating> m_RatingTVShows = TVRestrictionRating.DontAllow;
        private MPEEnum<AcceptCookies> m_SafariAcceptCookies = AcceptCookies.Never;
        private MPEBool m_SafariAllowAutoFill = false;
        private MPEBool m_SafariAllowJavaScript = false;
        private MPEBool m_SafariAllowPopups = false;
        private MPEBool m_SafariForceFraudWarning = false;

        /// <summary>
        /// Stamps the payload type on instances built with new. A deserialized instance keeps the
        /// type the stream held.
        /// </summary>
        public RestrictionsPayload(): base()   {
            this.PayloadType = RestrictionsPayload.PAYLOAD_TYPE;
        }

        /// <summary>
        /// Each property here passes its backing field through unchanged, with no checks.
        /// DataMember sits on the property, so the wire name is the property name.
        /// DataContractSerializer reads through the getter and fills through the setter.
        /// </summary>
        [DataMember]
        public MPEBool AllowAddingGameCenterFriends {
            get {
                return m_AllowAddingGameCenterFriends;
            }
            set {
                m_AllowAddingGameCenterFriends = value;
            }
        }
        [DataMember]
        public MPEBool AllowAppInstallation {
            get {
                return m_AllowAppInstallation;
            }
            set {
                m_AllowAppInstallation = value;
            }
        }
        [DataMember]
        public MPEBool AllowCamera {
            get {
                return m_AllowCamera;
            }
            set {
                m_AllowCamera = value;
            }
        }
        [DataMember]
        public MPEBool AllowExplicitContent {
            get {
                return m_AllowExplicitContent;
            }
            set {
                m_AllowExplicitContent = value;
            }
        }
        [DataMember]
        public MPEBool AllowGlobalBackgroundFetchWhenRoaming {
            get {
                return m_AllowGlobalBackgroundFetchWhenRoaming;
            }
            set {
                m_AllowGlobalBackgroundFetchWhenRoaming = value;
            }
        }
        [DataMember]
        public MPEBool AllowInAppPurchases {
            get {
                return m_AllowInAppPurchases;
            }
            set {
                m_AllowInAppPurchases = value;
            }
        }
        [DataMember]
        public MPEBool AllowiTunes {
            get {
                return m_AllowiTunes;
            }
            set {
                m_AllowiTunes = value;
            }
        }
        [DataMember]
        public MPEBool AllowMultiplayerGaming {
            get {
                return m_AllowMultiplayerGaming;
            }
            set {
                m_AllowMultiplayerGaming = value;
            }
        }
        [DataMember]
        public MPEBool AllowSafari {
            get {
                return m_AllowSafari;
            }
            set {
                m_AllowSafari = value;
            }
        }
        [DataMember]
        public MPEBool AllowScreenShot {
            get {
                return m_AllowScreenShot;
            }
            set {
                m_AllowScreenShot = value;
            }
        }
        [DataMember]
        public MPEBool AllowVideoConferencing {
            get {
                return m_AllowVideoConferencing;
            }
            set {
                m_AllowVideoConferencing = value;
            }
        }
        [DataMember]
        public MPEBool AllowVoiceDialing {
            get {
                return m_AllowVoiceDialing;
            }
            set {
                m_AllowVoiceDialing = value;
            }
        }
        [DataMember]
        public MPEBool AllowYouTube {
            get {
                return m_AllowYouTube;
            }
            set {
                m_AllowYouTube = value;
            }
        }
        [DataMember]
        public MPEBool ForceEncryptedBackup {
            get {
                return m_ForceEncryptedBackup;
            }
            set {
                m_ForceEncryptedBackup = value;
            }
        }
        /// <summary>
        /// Holds a single AppRestrictionRating, such as AU_12 (20300). The region band of the
        /// chosen value and RatingRegion are stored separately, and the setter does not compare
        /// them.
        /// </summary>
        [DataMember]
        public MPEEnum<AppRestrictionRating> RatingApps {
            get {
                return m_RatingApps;
            }
            set {
                m_RatingApps = value;
            }
        }
        [DataMember]
        public MPEEnum<MovieRestrictionRating> RatingMovies {
            get {
                return m_RatingMovies;
            }
            set {
                m_RatingMovies = value;
            }
        }
        /// <summary>
        /// Holds the rating region, which starts as US through m_RatingRegion's initializer.
        /// </summary>
        [DataMember]
        public MPEEnum<Region> RatingRegion {
            get {
                return m_RatingRegion;
            }
            set {
                m_RatingRegion = value;
            }
        }
        [DataMember]
        public MPEEnum<TVRestrictionRating> RatingTVShows {
            get {
                return m_RatingTVShows;
            }
            set {
                m_RatingTVShows = value;
            }
        }
        /// <summary>
        /// Stores the cookie policy as MPEEnum&lt;AcceptCookies&gt;, whose underlying numbers are
        /// the implicit 0, 1 and 2.
        /// </summary>
        [DataMember]
        public MPEEnum<AcceptCookies> SafariAcceptCookies {
            get {
                return m_SafariAcceptCookies;
            }
            set {
                m_SafariAcceptCookies = value;
            }
        }
        /// <summary>
        /// Each Safari switch and AllowSafari has its own field, and setting one does not change
        /// any other.
        /// </summary>
        [DataMember]
        public MPEBool SafariAllowAutoFill {
            get {
                return m_SafariAllowAutoFill;
            }
            set {
                m_SafariAllowAutoFill = value;
            }
        }
        [DataMember]
        public MPEBool SafariAllowJavaScript
        {
            get {
                return m_SafariAllowJavaScript;
            }
            set {
                m_SafariAllowJavaScript = value;
            }
        }
        [DataMember]
        public MPEBool SafariAllowPopups {
            get {
                return m_SafariAllowPopups;
            }
            set {
                m_SafariAllowPopups = value;
            }
        }
        [DataMember]
        public MPEBool SafariForceFraudWarning {
            get {
                return m_SafariForceFraudWarning;
            }
            set {
                m_SafariForceFraudWarning = value;
            }
        }
    }
}
