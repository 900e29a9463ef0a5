/*
 * Defines the data contract types exchanged with the restrictions web service. A base payload
 * carries identifying text and a version number. A derived payload adds one setting per
 * restriction and four nested enums for ratings, rating region and cookie policy. Every property
 * setter stores a new value only when it differs from the held one, then calls the base class's
 * RaisePropertyChanged, which forwards the property name to any PropertyChanged subscriber so
 * bound screens refresh. The data contract serializer reads and writes through the same
 * properties. The KnownType attribute on the base lets a value declared as BasicPayload arrive as
 * a RestrictionsPayload.
 */
namespace MasterEditor.RestrictionsService {
    
    
    /// <remarks/>
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(RestrictionsPayload))]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="BasicPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public partial class BasicPayload : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// None of the seven backing fields is initialised, so each string reads as null and
        /// PayloadVersionField as 0 until a setter or the serializer assigns it. Code in this class
        /// that writes a field directly skips the change notification that the matching property
        /// raises.
        /// </summary>
        private string PayloadDescriptionField;
        
        private string PayloadDisplayNameField;
        
        private string PayloadIdentifierField;
        
        private string PayloadOrganizationField;
        
        private string PayloadTypeField;
        
        private string PayloadUUIDField;
        
        /// <summary>
        /// This is the base class's only value-typed member. If a message has no version element,
        /// the field stays at 0, and nothing here can tell that apart from an explicit 0.
        /// </summary>
        private int PayloadVersionField;
        
        /// <summary>
        /// With no Name argument, the member travels under the property name, PayloadDescription,
        /// in the contract's namespace, so renaming the property changes what is sent and accepted.
        /// IsRequired is not set, so a message without this element still deserializes and leaves
        /// the value null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDescription {
            get {
                // Returns exactly what was last stored and substitutes no default, so a
                // description that was never set reads as null.
                return this.PayloadDescriptionField;
            }
            set {
                // The guard compares references, not characters. Assigning the same string object
                // again does nothing, and assigning null while the field is already null does
                // nothing. A different string object holding the same text, such as one built by
                // concatenation, passes the check, is stored and raises the event.
                if ((object.ReferenceEquals(this.PayloadDescriptionField, value) != true)) {
                    // The field is written before the event is raised, so a handler that reads
                    // PayloadDescription already sees the new value. Reversing these two steps
                    // would hand subscribers the old value.
                    this.PayloadDescriptionField = value;
                    // The literal must match the property name exactly, because bound views look
                    // up the property by this string. After a rename, a stale literal leaves the
                    // screen showing the old value and reports no error.
                    this.RaisePropertyChanged("PayloadDescription");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDisplayName {
            get {
                // Like every getter here, this only reads the field and never raises an event, so
                // reading inside a PropertyChanged handler cannot trigger another notification.
                return this.PayloadDisplayNameField;
            }
            set {
                // Assigning null while text is held passes the guard, stores null and notifies, so
                // a bound view sees the display name cleared rather than keeping stale text.
                if ((object.ReferenceEquals(this.PayloadDisplayNameField, value) != true)) {
                    this.PayloadDisplayNameField = value;
                    // The event argument carries only the name "PayloadDisplayName". Subscribers
                    // receive neither the old nor the new text and must read the property to learn
                    // the value.
                    this.RaisePropertyChanged("PayloadDisplayName");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadIdentifier {
            get {
                return this.PayloadIdentifierField;
            }
            set {
                // The serializer also writes through this setter while reading a message, so the
                // guard and the notification run then too. A freshly deserialized object has no
                // subscribers, so that notification reaches nobody.
                if ((object.ReferenceEquals(this.PayloadIdentifierField, value) != true)) {
                    this.PayloadIdentifierField = value;
                    // The event is raised synchronously on the thread that called the setter.
                    // Handlers run in subscription order and all finish before the setter returns.
                    this.RaisePropertyChanged("PayloadIdentifier");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadOrganization {
            get {
                return this.PayloadOrganizationField;
            }
            set {
                // If a handler throws, the exception leaves this setter after
                // PayloadOrganizationField has already changed. The new value stays even though
                // the caller sees a failure.
                if ((object.ReferenceEquals(this.PayloadOrganizationField, value) != true)) {
                    this.PayloadOrganizationField = value;
                    this.RaisePropertyChanged("PayloadOrganization");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadType {
            get {
                return this.PayloadTypeField;
            }
            set {
                // A handler that assigns PayloadType again with the instance just stored hits the
                // reference guard and raises nothing, so the nested call stops there instead of
                // looping. Assigning any other string object from inside a handler starts a
                // second, nested notification.
                if ((object.ReferenceEquals(this.PayloadTypeField, value) != true)) {
                    this.PayloadTypeField = value;
                    this.RaisePropertyChanged("PayloadType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadUUID {
            get {
                return this.PayloadUUIDField;
            }
            set {
                // The text is stored as given, with no format or case check. Two strings that
                // differ only in letter case count as different values here and notify on change.
                if ((object.ReferenceEquals(this.PayloadUUIDField, value) != true)) {
                    this.PayloadUUIDField = value;
                    this.RaisePropertyChanged("PayloadUUID");
                }
            }
        }
        
        /// <summary>
        /// This is the only member compared by value: an int has no identity to test, so the setter
        /// uses Equals instead of ReferenceEquals.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int PayloadVersion {
            get {
                return this.PayloadVersionField;
            }
            set {
                // Example: with PayloadVersion at 3, assigning 3 changes nothing and raises
                // nothing, while assigning 4 stores 4 and raises "PayloadVersion". Any int is
                // accepted, including 0 and negatives. Nothing here increments the version when
                // other properties change.
                if ((this.PayloadVersionField.Equals(value) != true)) {
                    this.PayloadVersionField = value;
                    this.RaisePropertyChanged("PayloadVersion");
                }
            }
        }
        
        /// <summary>
        /// Declared once in the base and used by every setter in both classes, so one subscription
        /// on a RestrictionsPayload hears about base and derived properties alike. The event is not
        /// a data member, so its subscribers are never serialized with the payload.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Protected so the derived class's setters can reuse it. The name is passed through
        /// unchecked, so a misspelt string reaches subscribers exactly as written.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            // The event is read into a local first. If the last handler is removed after the null
            // test, the call still uses the delegate seen by that test instead of a field that has
            // become null.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            // With no subscribers the event is null, and the setter's only effect is the stored
            // value.
            if ((propertyChanged != null)) {
                // Each call creates a new argument object and passes this payload as sender, so a
                // handler attached to several payloads can tell which one changed.
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public partial class RestrictionsPayload : MasterEditor.RestrictionsService.BasicPayload {
        
        /// <summary>
        /// All 23 fields of this class start null. The class declares no constructor and the
        /// serializer runs none, so a setting that was never assigned, or is missing from a
        /// message, reads back as null rather than as a default MPEBool or MPEEnum.
        /// </summary>
        private global::MasterPolicyEditorLib.MPEBool AllowAddingGameCenterFriendsField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowAppInstallationField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowCameraField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowExplicitContentField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowGlobalBackgroundFetchWhenRoamingField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowInAppPurchasesField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowMultiplayerGamingField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowSafariField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowScreenShotField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowVideoConferencingField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowVoiceDialingField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowYouTubeField;
        
        private global::MasterPolicyEditorLib.MPEBool AllowiTunesField;
        
        private global::MasterPolicyEditorLib.MPEBool ForceEncryptedBackupField;
        
        /// <summary>
        /// The four rating fields wrap enums nested in this class: AppRestrictionRating,
        /// MovieRestrictionRating, Region and TVRestrictionRating. Each is held separately, and
        /// nothing here ties a stored rating to the stored region.
        /// </summary>
        private global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.AppRestrictionRating> RatingAppsField;
        
        private global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.MovieRestrictionRating> RatingMoviesField;
        
        private global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.Region> RatingRegionField;
        
        private global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.TVRestrictionRating> RatingTVShowsField;
        
        /// <summary>
        /// The cookie setting wraps a three-member enum numbered 0 to 2 (Never, FromAcceptedSites,
        /// Always). It uses none of the country bands found in the rating enums.
        /// </summary>
        private global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.AcceptCookies> SafariAcceptCookiesField;
        
        private global::MasterPolicyEditorLib.MPEBool SafariAllowAutoFillField;
        
        private global::MasterPolicyEditorLib.MPEBool SafariAllowJavaScriptField;
        
        private global::MasterPolicyEditorLib.MPEBool SafariAllowPopupsField;
        
        private global::MasterPolicyEditorLib.MPEBool SafariForceFraudWarningField;
        
        /// <summary>
        /// This class's members are serialized after the inherited BasicPayload members. With no
        /// Order given, the members of each class go in alphabetical order of name, so a new
        /// property lands among these by its name.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowAddingGameCenterFriends {
            get {
                // Returns the stored MPEBool with no default substituted. On a new payload this is
                // null, so code reading it must handle null before using the setting.
                return this.AllowAddingGameCenterFriendsField;
            }
            set {
                // For an MPEBool the guard tests identity, not content.
                // "AllowAddingGameCenterFriends" is raised only when a different MPEBool is
                // assigned, and a change made within the held object raises nothing from this
                // class.
                if ((object.ReferenceEquals(this.AllowAddingGameCenterFriendsField, value) != true)) {
                    this.AllowAddingGameCenterFriendsField = value;
                    this.RaisePropertyChanged("AllowAddingGameCenterFriends");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowAppInstallation {
            get {
                return this.AllowAppInstallationField;
            }
            set {
                // Assigning null over a held MPEBool passes the guard, stores null and notifies,
                // so a setting can be returned to the unset state through this property.
                if ((object.ReferenceEquals(this.AllowAppInstallationField, value) != true)) {
                    this.AllowAppInstallationField = value;
                    this.RaisePropertyChanged("AllowAppInstallation");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowCamera {
            get {
                return this.AllowCameraField;
            }
            set {
                // The field is assigned before the event, so a handler bound to AllowCamera that
                // reads the property during the notification gets the newly assigned MPEBool.
                if ((object.ReferenceEquals(this.AllowCameraField, value) != true)) {
                    this.AllowCameraField = value;
                    this.RaisePropertyChanged("AllowCamera");
                }
            }
        }
        
        /// <summary>
        /// The element name comes from the property automatically, but the literal passed to
        /// RaisePropertyChanged does not. A rename must update that string by hand, or
        /// serialization follows the new name while bindings stop refreshing.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowExplicitContent {
            get {
                return this.AllowExplicitContentField;
            }
            set {
                if ((object.ReferenceEquals(this.AllowExplicitContentField, value) != true)) {
                    this.AllowExplicitContentField = value;
                    this.RaisePropertyChanged("AllowExplicitContent");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowGlobalBackgroundFetchWhenRoaming {
            get {
                return this.AllowGlobalBackgroundFetchWhenRoamingField;
            }
            set {
                // The guarded comparison and the literal below must both name this property.
                // Copying the block for a new setting and forgetting one of them either updates
                // the wrong field or announces the wrong name.
                if ((object.ReferenceEquals(this.AllowGlobalBackgroundFetchWhenRoamingField, value) != true)) {
                    this.AllowGlobalBackgroundFetchWhenRoamingField = value;
                    this.RaisePropertyChanged("AllowGlobalBackgroundFetchWhenRoaming");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowInAppPurchases {
            get {
                return this.AllowInAppPurchasesField;
            }
            set {
                // While a message is read, the serializer calls this setter once for each element
                // present. Elements that are absent leave the field null, because no setter runs
                // for them.
                if ((object.ReferenceEquals(this.AllowInAppPurchasesField, value) != true)) {
                    this.AllowInAppPurchasesField = value;
                    this.RaisePropertyChanged("AllowInAppPurchases");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowMultiplayerGaming {
            get {
                return this.AllowMultiplayerGamingField;
            }
            set {
                // A throwing handler leaves AllowMultiplayerGamingField already replaced. The
                // caller sees the exception, but the payload keeps the new MPEBool.
                if ((object.ReferenceEquals(this.AllowMultiplayerGamingField, value) != true)) {
                    this.AllowMultiplayerGamingField = value;
                    this.RaisePropertyChanged("AllowMultiplayerGaming");
                }
            }
        }
        
        /// <summary>
        /// Held independently of the five Safari-prefixed settings below. Setting AllowSafari
        /// neither changes nor clears them, and none of their setters reads it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowSafari {
            get {
                return this.AllowSafariField;
            }
            set {
                if ((object.ReferenceEquals(this.AllowSafariField, value) != true)) {
                    this.AllowSafariField = value;
                    this.RaisePropertyChanged("AllowSafari");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowScreenShot {
            get {
                return this.AllowScreenShotField;
            }
            set {
                // Re-entry stops at the guard: a handler that writes back the same MPEBool it just
                // received raises nothing, while writing a different instance raises a nested
                // "AllowScreenShot" before the outer setter returns.
                if ((object.ReferenceEquals(this.AllowScreenShotField, value) != true)) {
                    this.AllowScreenShotField = value;
                    this.RaisePropertyChanged("AllowScreenShot");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowVideoConferencing {
            get {
                return this.AllowVideoConferencingField;
            }
            set {
                // All handlers run before this setter returns, so slow work in a handler delays
                // whatever code assigned AllowVideoConferencing.
                if ((object.ReferenceEquals(this.AllowVideoConferencingField, value) != true)) {
                    this.AllowVideoConferencingField = value;
                    this.RaisePropertyChanged("AllowVideoConferencing");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowVoiceDialing {
            get {
                return this.AllowVoiceDialingField;
            }
            set {
                if ((object.ReferenceEquals(this.AllowVoiceDialingField, value) != true)) {
                    this.AllowVoiceDialingField = value;
                    // Subscribers learn only the name "AllowVoiceDialing". To compare old and new
                    // values, a handler must have kept the earlier MPEBool itself.
                    this.RaisePropertyChanged("AllowVoiceDialing");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowYouTube {
            get {
                return this.AllowYouTubeField;
            }
            set {
                // Assigning an MPEBool equal in content but distinct in identity still replaces
                // the field and raises "AllowYouTube", so subscribers can be notified with no
                // visible change.
                if ((object.ReferenceEquals(this.AllowYouTubeField, value) != true)) {
                    this.AllowYouTubeField = value;
                    this.RaisePropertyChanged("AllowYouTube");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool AllowiTunes {
            get {
                return this.AllowiTunesField;
            }
            set {
                if ((object.ReferenceEquals(this.AllowiTunesField, value) != true)) {
                    this.AllowiTunesField = value;
                    // The literal keeps the lowercase i of the property name. Any other casing
                    // would not match the property that bindings look up.
                    this.RaisePropertyChanged("AllowiTunes");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool ForceEncryptedBackup {
            get {
                return this.ForceEncryptedBackupField;
            }
            set {
                // Handled exactly like the Allow settings: same reference guard, null accepted,
                // and no link to any other member.
                if ((object.ReferenceEquals(this.ForceEncryptedBackupField, value) != true)) {
                    this.ForceEncryptedBackupField = value;
                    this.RaisePropertyChanged("ForceEncryptedBackup");
                }
            }
        }
        
        /// <summary>
        /// AppRestrictionRating shares the Region bands: a country's members lie between its Region
        /// value and the next multiple of 10000. Dividing by 10000 and multiplying back gives the
        /// region, so GB_12 = 90300 gives 90000, Region.GB. DontAllow (0) and AllowAll (1000) give
        /// 0, which matches no Region member. Within a band the values rise with the age in the
        /// name: 100, 200, 300 and 600 for 4, 9, 12 and 17.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.AppRestrictionRating> RatingApps {
            get {
                return this.RatingAppsField;
            }
            set {
                // For the generic MPEEnum, too, the guard compares instances. Two wrappers holding
                // the same rating still count as a change.
                if ((object.ReferenceEquals(this.RatingAppsField, value) != true)) {
                    this.RatingAppsField = value;
                    this.RaisePropertyChanged("RatingApps");
                }
            }
        }
        
        /// <summary>
        /// MovieRestrictionRating uses the same bands with uneven steps inside them. For AU the
        /// values are G 20100, PG 20200, M 20350, M15 20375 and R 20400, and DE_0 at 40075 sits
        /// below its band's 100 step. Comparing values across countries compares bands, not
        /// ratings, so any CA member is greater than any AU member.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.MovieRestrictionRating> RatingMovies {
            get {
                return this.RatingMoviesField;
            }
            set {
                if ((object.ReferenceEquals(this.RatingMoviesField, value) != true)) {
                    this.RatingMoviesField = value;
                    this.RaisePropertyChanged("RatingMovies");
                }
            }
        }
        
        /// <summary>
        /// Region members are the band bases, from US 10000 to GB 90000. The declaration lists them
        /// alphabetically, so ordering by value gives US, AU, CA, DE, FR, IE, JP, NZ, GB instead.
        /// No member is 0, so an enum value of 0 matches no region.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.Region> RatingRegion {
            get {
                return this.RatingRegionField;
            }
            set {
                if ((object.ReferenceEquals(this.RatingRegionField, value) != true)) {
                    this.RatingRegionField = value;
                    this.RaisePropertyChanged("RatingRegion");
                }
            }
        }
        
        /// <summary>
        /// TVRestrictionRating covers countries unevenly. US has six members, from US_TVY 10100 to
        /// US_TVM 10600, while GB and JP have one each: GB_C 90500 and JP_E 70500. DontAllow 0 and
        /// AllowAll 1000 again sit below every band.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.TVRestrictionRating> RatingTVShows {
            get {
                return this.RatingTVShowsField;
            }
            set {
                if ((object.ReferenceEquals(this.RatingTVShowsField, value) != true)) {
                    this.RatingTVShowsField = value;
                    this.RaisePropertyChanged("RatingTVShows");
                }
            }
        }
        
        /// <summary>
        /// SafariAcceptCookies sorts before the other Safari members by name, so it is serialized
        /// first among them. Its three values are plain 0, 1 and 2, and banding arithmetic does not
        /// apply.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEEnum<MasterEditor.RestrictionsService.RestrictionsPayload.AcceptCookies> SafariAcceptCookies {
            get {
                return this.SafariAcceptCookiesField;
            }
            set {
                if ((object.ReferenceEquals(this.SafariAcceptCookiesField, value) != true)) {
                    this.SafariAcceptCookiesField = value;
                    this.RaisePropertyChanged("SafariAcceptCookies");
                }
            }
        }
        
        /// <summary>
        /// Like the other Safari-prefixed settings, this is stored whatever AllowSafari holds. A
        /// payload can carry auto-fill settings while AllowSafari is null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool SafariAllowAutoFill {
            get {
                return this.SafariAllowAutoFillField;
            }
            set {
                if ((object.ReferenceEquals(this.SafariAllowAutoFillField, value) != true)) {
                    this.SafariAllowAutoFillField = value;
                    this.RaisePropertyChanged("SafariAllowAutoFill");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool SafariAllowJavaScript {
            get {
                return this.SafariAllowJavaScriptField;
            }
            set {
                // Assigning the held MPEBool again is a no-op with no notification. Only a
                // different instance, including null, updates the field.
                if ((object.ReferenceEquals(this.SafariAllowJavaScriptField, value) != true)) {
                    this.SafariAllowJavaScriptField = value;
                    this.RaisePropertyChanged("SafariAllowJavaScript");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool SafariAllowPopups {
            get {
                return this.SafariAllowPopupsField;
            }
            set {
                // Raising after the store keeps a consistent order for bound views: by the time
                // "SafariAllowPopups" arrives, the getter already returns the new MPEBool.
                if ((object.ReferenceEquals(this.SafariAllowPopupsField, value) != true)) {
                    this.SafariAllowPopupsField = value;
                    this.RaisePropertyChanged("SafariAllowPopups");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::MasterPolicyEditorLib.MPEBool SafariForceFraudWarning {
            get {
                return this.SafariForceFraudWarningField;
            }
            set {
                // The last data member in this class's alphabetical order. It follows the same
                // guard, store and notify sequence as every setter above, through the base class's
                // RaisePropertyChanged.
                if ((object.ReferenceEquals(this.SafariForceFraudWarningField, value) != true)) {
                    this.SafariForceFraudWarningField = value;
                    this.RaisePropertyChanged("SafariForceFraudWarning");
                }
            }
        }
        
        /// <remarks/>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload.AcceptCookies", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum AcceptCookies {
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            Never = 0,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FromAcceptedSites = 1,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            Always = 2,
        }
        
        /// <remarks/>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload.AppRestrictionRating", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum AppRestrictionRating {
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AllowAll = 1000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_12 = 20300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_17 = 20600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_4 = 20100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_9 = 20200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_12 = 30300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_17 = 30600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_4 = 30100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_9 = 30200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_12 = 40300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_17 = 40600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_4 = 40100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_9 = 40200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DontAllow = 0,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_12 = 50300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_17 = 50600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_4 = 50100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_9 = 50200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_12 = 90300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_17 = 90600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_4 = 90100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_9 = 90200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_12 = 60300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_17 = 60600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_4 = 60100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_9 = 60200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_12 = 70300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_17 = 70600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_4 = 70100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_9 = 70200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_12 = 80300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_17 = 80600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_4 = 80100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_9 = 80200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_12 = 10300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_17 = 10600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_4 = 10100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_9 = 10200,
        }
        
        /// <remarks/>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload.MovieRestrictionRating", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum MovieRestrictionRating {
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AllowAll = 1000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_G = 20100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_M = 20350,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_M15 = 20375,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_PG = 20200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_R = 20400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_14A = 30325,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_18A = 30400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_G = 30100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_PG = 30200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_R = 30500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_0 = 40075,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_12 = 40200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_16 = 40500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_18 = 40600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_6 = 40100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DontAllow = 0,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_10 = 50100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_12 = 50200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_16 = 50500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_18 = 50600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_12 = 90300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_12A = 90325,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_15 = 90350,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_18 = 90400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_PG = 90200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_U = 90100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_UC = 90150,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_12 = 60300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_15 = 60350,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_16 = 60375,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_18 = 60400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_G = 60100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_PG = 60200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_15 = 70300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_18 = 70400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_G = 70100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_PG = 70200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_G = 80100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_M = 80300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_PG = 80200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_R = 80500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_R13 = 80325,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_R15 = 80350,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_R16 = 80375,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_R18 = 80400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_RP16 = 80600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_G = 10100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_NC17 = 10500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_PG = 10200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_PG13 = 10300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_R = 10400,
        }
        
        /// <remarks/>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload.TVRestrictionRating", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum TVRestrictionRating {
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AllowAll = 1000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_AV15 = 20575,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_C = 20200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_G = 20300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_M = 20500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_MA15 = 20550,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_P = 20100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU_PG = 20400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_14 = 30500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_18 = 30600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_C = 30100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_C8 = 30200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_G = 30300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA_PG = 30400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_0 = 40075,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_12 = 40200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_16 = 40500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_18 = 40600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE_6 = 40100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DontAllow = 0,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_10 = 50100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_12 = 50200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_16 = 50500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR_18 = 50600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB_C = 90500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_CH = 60200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_GA = 60100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_MA = 60600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_PS = 60500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE_YA = 60400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP_E = 70500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_AO = 80600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_G = 80200,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ_PGR = 80400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TV14 = 10500,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TVG = 10300,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TVM = 10600,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TVPG = 10400,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TVY = 10100,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US_TVY7 = 10200,
        }
        
        /// <remarks/>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [global::System.Runtime.Serialization.DataContractAttribute(Name="RestrictionsPayload.Region", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum Region {
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            AU = 20000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            CA = 30000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            DE = 40000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            FR = 50000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            GB = 90000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            IE = 60000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            JP = 70000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            NZ = 80000,
            
            /// <remarks/>
            [global::System.Runtime.Serialization.EnumMemberAttribute()]
            US = 10000,
        }
    }
}
