/*
 * Models the device restrictions payload: each property reads or writes one key in the payload XML
 * through the base class's typed helpers, and a few properties tie keys together. Disabling the
 * camera or Safari deletes the keys that depend on them, and the dependent properties throw
 * KeyNotValidInCurrentState while their parent is disallowed. The three content ratings are stored
 * relative to RatingRegion, so the region must be set before any rating, and setting the region
 * resets all three rating keys to 1000. Instances come from scratch, from a BasicPayload of the
 * same type, or from serialized XML.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace SolraNor
{
    /// <summary>
    /// Provides the restriction payload configuration
    /// </summary>
    [Serializable]
    public class RestrictionPayload : BasicPayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Used for Safari's cookies setting
        /// </summary>
        public enum AcceptCookies
        {
            /// <summary>
            /// Do not accept cookies.
            /// </summary>
            Never = 0,

            /// <summary>
            /// Accept cookies from sites I visit.
            /// </summary>
            FromAcceptedSites = 1,

            /// <summary>
            /// Always accept cookies.
            /// </summary>
            Always = 2
        }

        /// <summary>
        /// The payload type of Restrictions
        /// </summary>
        public const String PAYLOAD_TYPE = "com.apple.applicationaccess";

        /// <summary>
        /// Initializes a new instance of "RestrictionPayload" class
        /// </summary>
        public RestrictionPayload()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of "RestrictionPayload" class with a specified basic payload
        /// </summary>
        /// <param name="bp">A basic payload object</param>
        public RestrictionPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // Checks the source payload's type against the restrictions constant after its XML has
            // been copied; a payload of any other type raises PayloadTypeMismatch.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Constructor as required when implementing ISerializable interface
        /// </summary>
        public RestrictionPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
            : this(new BasicPayload(info.GetString("XML")))
        { }

        /// <summary>
        /// The payload type of Restrictions
        /// </summary>
        public override String PayloadType
        {
            get
            {
                // Fixed to the restrictions type regardless of what the stored XML says.
                return PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// Allow the installation of apps using iTunes or the App Store. If this restriction is disabled, the App Store will be disabled and its icon will be removed from the Home screen. On supervised devices, users will not be able to update apps. This restriction was deprecated in iOS 5 and replaced with the App Store setting.
        /// </summary>
        public Boolean AllowAppInstallation
        {
            get
            {
                return GetBoolValue("allowAppInstallation");
            }
            set
            {
                SetBoolValue("allowAppInstallation", value);
            }
        }

        /// <summary>
        /// Allow the use of the camera. Disabling the camera also removes the video conferencing setting.
        /// </summary>
        public Boolean AllowCamera
        {
            get
            {
                return GetBoolValue("allowCamera");
            }
            set
            {
                // Turning the camera off deletes the video conferencing key first, so no FaceTime
                // setting survives without a camera; turning it back on restores nothing.
                if (value == false) this.RemoveValue("allowVideoConferencing");
                SetBoolValue("allowCamera", value);
            }
        }

        /// <summary>
        /// Allow explicit content in the iTunes Store and the App Store. Available in iOS 5.0 and later.
        /// </summary>
        public Boolean AllowExplicitContent
        {
            get
            {
                return GetBoolValue("allowExplicitContent");
            }
            set
            {
                SetBoolValue("allowExplicitContent", value);
            }
        }

        /// <summary>
        /// Allow global background fetch activity when the device is roaming.
        /// </summary>
        public Boolean AllowGlobalBackgroundFetchWhenRoaming
        {
            get
            {
                return GetBoolValue("allowGlobalBackgroundFetchWhenRoaming");
            }
            set
            {
                SetBoolValue("allowGlobalBackgroundFetchWhenRoaming", value);
            }
        }

        /// <summary>
        /// Allow the user to make in-app purchases in iOS 6 and later.
        /// </summary>
        public Boolean AllowInAppPurchases
        {
            get
            {
                return GetBoolValue("allowInAppPurchases");
            }
            set
            {
                SetBoolValue("allowInAppPurchases", value);
            }
        }

        /// <summary>
        /// Allow multiplayer gaming.
        /// </summary>
        public Boolean AllowMultiplayerGaming
        {
            get
            {
                return GetBoolValue("allowMultiplayerGaming");
            }
            set
            {
                SetBoolValue("allowMultiplayerGaming", value);
            }
        }

        /// <summary>
        /// Allow adding Game Center friends.
        /// </summary>
        public Boolean AllowAddingGameCenterFriends
        {
            get
            {
                return GetBoolValue("allowAddingGameCenterFriends");
            }
            set
            {
                SetBoolValue("allowAddingGameCenterFriends", value);
            }
        }

        /// <summary>
        /// Whether the Safari browser is enabled. This setting controls visibility of the Safari icon. Even if the Safari icon is hidden, the user can still open web clips.
        /// </summary>
        public Boolean AllowSafari
        {
            get
            {
                return GetBoolValue("allowSafari");
            }
            set
            {
                if (value == false)
                {
                    // Disabling Safari removes all five Safari sub-settings, which their own
                    // properties refuse to write while allowSafari is false; re-enabling Safari
                    // leaves them absent until they are set again.
                    this.RemoveValue("safariAcceptCookies");
                    this.RemoveValue("safariAllowAutoFill");
                    this.RemoveValue("safariAllowJavaScript");
                    this.RemoveValue("safariAllowPopups");
                    this.RemoveValue("safariForceFraudWarning");
                }
                SetBoolValue("allowSafari", value);
            }
        }

        /// <summary>
        /// Whether the user is allowed to capture the screen. The user can still capture the screen by using the hardware buttons.
        /// </summary>
        public Boolean AllowScreenShot
        {
            get
            {
                return GetBoolValue("allowScreenShot");
            }
            set
            {
                SetBoolValue("allowScreenShot", value);
            }
        }

        /// <summary>
        /// Whether FaceTime is enabled. Only available while the camera is allowed.
        /// </summary>
        public Boolean AllowVideoConferencing
        {
            get
            {
                // Reading FaceTime runs the AllowCamera getter first; with the camera disallowed
                // the call throws instead of reporting the stored value.
                if (this.AllowCamera == false) throw new KeyNotValidInCurrentState("AllowVideoConferencing not available when camera is disabled.");
                return GetBoolValue("allowVideoConferencing");
            }
            set
            {
                // Writing is refused the same way, so callers must set AllowCamera to true before
                // setting this property.
                if (this.AllowCamera == false) throw new KeyNotValidInCurrentState("AllowVideoConferencing not available when camera is disabled.");
                SetBoolValue("allowVideoConferencing", value);
            }
        }

        /// <summary>
        /// Allow Siri and voice dialing when the device is locked.
        /// </summary>
        public Boolean AllowVoiceDialing
        {
            get
            {
                return GetBoolValue("allowVoiceDialing");
            }
            set
            {
                SetBoolValue("allowVoiceDialing", value);
            }
        }

        /// <summary>
        /// Allow the YouTube app. Ignored in iOS 6 and later because there is no YouTube app.
        /// </summary>
        public Boolean AllowYouTube
        {
            get
            {
                return GetBoolValue("allowYouTube");
            }
            set
            {
                SetBoolValue("allowYouTube", value);
            }
        }

        /// <summary>
        /// Allow the iTunes Store. If this restriction is disabled, the iTunes Store will be disabled (the icon will be removed from the Home screen). Available in iOS 5.0 and later.
        /// </summary>
        public Boolean AllowiTunes
        {
            get
            {
                return GetBoolValue("allowiTunes");
            }
            set
            {
                SetBoolValue("allowiTunes", value);
            }
        }

        /// <summary>
        /// Whether the backup of this device must be encrypted.
        /// </summary>
        public Boolean ForceEncryptedBackup
        {
            get
            {
                return GetBoolValue("forceEncryptedBackup");
            }
            set
            {
                SetBoolValue("forceEncryptedBackup", value);
            }
        }

        /// <summary>
        /// The maximum app rating allowed. This value is validated against RatingRegion. Defaults to 1000 (allow all).
        /// </summary>
        public AppRestrictionRating RatingApps
        {
            get
            {
                // The key holds the rating as an offset from the numeric value of RatingRegion,
                // except for the allow-all value and zero, which are stored as they are.
                Int32 v = GetIntValue("ratingApps");
                // Example: with a region whose enum value is R, a stored 300 reads back as R +
                // 300, while a stored zero or allow-all value is returned unchanged without
                // consulting the region.
                if (v == Convert.ToInt32(AppRestrictionRating.AllowAll) || v == 0)
                    return (AppRestrictionRating)v;
                else
                    return (AppRestrictionRating)Convert.ToInt32(RatingRegion) + v;
            }
            set
            {
                // Zero and AllowAll skip the region check; every other rating must fall in the
                // region's own band.
                if (value != AppRestrictionRating.AllowAll && Convert.ToInt32(value) != 0)
                {
                    // For region value R, ratings from R through R + 10000 inclusive are accepted;
                    // a rating outside that band raises RegionMismatch before anything is written.
                    if (Convert.ToInt32(value) >= Convert.ToInt32(RatingRegion) && Convert.ToInt32(value) <= ((int)RatingRegion + 10000))
                    {
                        // all good, continue
                    }
                    else
                        throw new RegionMismatch("Region mismatch");
                }

                // Storing the offset keeps the key independent of the region number: a rating of R
                // + 300 is written as 300, and the getter adds R back.
                if (value == AppRestrictionRating.AllowAll || Convert.ToInt32(value) == 0)
                    SetIntValue("ratingApps", Convert.ToInt32(value));
                else
                    SetIntValue("ratingApps", (Convert.ToInt32(value) - Convert.ToInt32(RatingRegion)));
            }
        }

        /// <summary>
        /// The maximum movie allowed. This value is validated by iOS against ratingRegion if supplied. Defaults to 1000 (allow all).
        /// </summary>
        public MovieRestrictionRating RatingMovies
        {
            get
            {
                // Same offset scheme as RatingApps: the stored number is relative to RatingRegion
                // unless it is zero or the movie allow-all value.
                Int32 v = GetIntValue("ratingMovies");
                if (v == Convert.ToInt32(MovieRestrictionRating.AllowAll) || v == 0)
                    return (MovieRestrictionRating)v;
                else
                    return (MovieRestrictionRating)Convert.ToInt32(RatingRegion) + v;
            }
            set
            {
                // Movie ratings get the same band check as app ratings, R to R + 10000 inclusive,
                // with RegionMismatch outside it.
                if (value != MovieRestrictionRating.AllowAll && Convert.ToInt32(value) != 0)
                {
                    if (Convert.ToInt32(value) >= Convert.ToInt32(RatingRegion) && Convert.ToInt32(value) <= ((int)RatingRegion + 10000))
                    {
                        // all good, continue
                    }
                    else
                        throw new RegionMismatch("Region mismatch");
                }

                if (value == MovieRestrictionRating.AllowAll || Convert.ToInt32(value) == 0)
                    SetIntValue("ratingMovies", Convert.ToInt32(value));
                else
                    SetIntValue("ratingMovies", (Convert.ToInt32(value) - Convert.ToInt32(RatingRegion)));
            }
        }

        /// <summary>
        /// Determines the region whose restrictions apply. Available in iOS 5.0 and later.
        /// </summary>
        public Region RatingRegion
        {
            get
            {
                // The key holds a lower-case region name; it is upper-cased before Enum.Parse,
                // which throws ArgumentException when the text matches no Region member.
                if (!this.KeyPresent("ratingRegion")) return Region.None;
                return (Region)Enum.Parse(typeof(Region), GetStringValue("ratingRegion").ToUpper());
            }
            set
            {
                // Region.None is represented by removing the key; any other region is written as
                // its lower-cased enum name, which the getter upper-cases again.
                if (value != Region.None)
                    SetStringValue("ratingRegion", Enum.GetName(typeof(Region), value).ToLower());
                else
                    this.RemoveValue("ratingRegion");

                // Every region assignment resets movies, TV shows and apps to 1000, even when the
                // region is unchanged, because offsets stored under the old region would give
                // different ratings under the new one; set the region first and the ratings after
                // it.
                SetIntValue("ratingMovies", 1000);
                SetIntValue("ratingTVShows", 1000);
                SetIntValue("ratingApps", 1000);
            }
        }

        /// <summary>
        /// The maximum TV show allowed. This value is validated by iOS against ratingRegion if supplied. Defaults to 1000 (allow all).
        /// </summary>
        public TVRestrictionRating RatingTVShows
        {
            get
            {
                // TV ratings follow the same offset scheme: stored relative to RatingRegion except
                // for zero and the TV allow-all value.
                Int32 v = GetIntValue("ratingTVShows");
                if (v == Convert.ToInt32(TVRestrictionRating.AllowAll) || v == 0)
                    return (TVRestrictionRating)v;
                else
                    return (TVRestrictionRating)Convert.ToInt32(RatingRegion) + v;
            }
            set
            {
                // Same validation band as the other ratings, from the region's value up to 10000
                // above it.
                if (value != TVRestrictionRating.AllowAll && Convert.ToInt32(value) != 0)
                {
                    if (Convert.ToInt32(value) >= Convert.ToInt32(RatingRegion) && Convert.ToInt32(value) <= ((int)RatingRegion + 10000))
                    {
                        // all good, continue
                    }
                    else
                        throw new RegionMismatch("Region mismatch");
                }

                if (value == TVRestrictionRating.AllowAll || Convert.ToInt32(value) == 0)
                    SetIntValue("ratingTVShows", Convert.ToInt32(value));
                else
                    SetIntValue("ratingTVShows", (Convert.ToInt32(value) - Convert.ToInt32(RatingRegion)));
            }
        }

        /// <summary>
        /// Safari - configures the use of cookies.
        /// </summary>
        public AcceptCookies SafariAcceptCookies
        {
            get
            {
                // Every Safari sub-setting first reads allowSafari and throws while Safari is
                // disallowed, matching the removal of these keys in the AllowSafari setter.
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAcceptCookies not available when Safari is disabled.");
                // The stored integer is mapped back case by case rather than cast, so any number
                // other than 0, 1 or 2 raises FormatException instead of producing an unnamed enum
                // value.
                switch (this.GetIntValue("safariAcceptCookies"))
                {
                    case (Int32)AcceptCookies.Always: return AcceptCookies.Always;
                    case (Int32)AcceptCookies.FromAcceptedSites: return AcceptCookies.FromAcceptedSites;
                    case (Int32)AcceptCookies.Never: return AcceptCookies.Never;
                    default: throw new FormatException("safariAcceptCookies contains an invalid value.");
                }
            }
            set
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAcceptCookies not available when Safari is disabled.");
                // A value outside the three named members matches no case, so nothing is written
                // and the existing key stays as it was.
                switch (value)
                {
                    case AcceptCookies.Always: SetIntValue("safariAcceptCookies", (Int32)AcceptCookies.Always); break;
                    case AcceptCookies.FromAcceptedSites: SetIntValue("safariAcceptCookies", (Int32)AcceptCookies.FromAcceptedSites); break;
                    case AcceptCookies.Never: SetIntValue("safariAcceptCookies", (Int32)AcceptCookies.Never); break;
                }
            }
        }

        /// <summary>
        /// Whether to force fraud warning in Safari.
        /// </summary>
        public Boolean SafariForceFraudWarning
        {
            get
            {
                // Reads are refused while Safari is disallowed, like the other Safari
                // sub-settings.
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariForceFraudWarning not available when Safari is disabled.");
                return GetBoolValue("safariForceFraudWarning");
            }
            set
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariForceFraudWarning not available when Safari is disabled.");
                SetBoolValue("safariForceFraudWarning", value);
            }
        }

        /// <summary>
        /// Whether to enable auto-fill in Safari.
        /// </summary>
        public Boolean SafariAllowAutoFill
        {
            get
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowAutoFill not available when Safari is disabled.");
                return GetBoolValue("safariAllowAutoFill");
            }
            set
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowAutoFill not available when Safari is disabled.");
                SetBoolValue("safariAllowAutoFill", value);
            }
        }

        /// <summary>
        /// Whether to enable JavaScript in Safari.
        /// </summary>
        public Boolean SafariAllowJavaScript
        {
            get
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowJavaScript not available when Safari is disabled.");
                return GetBoolValue("safariAllowJavaScript");
            }
            set
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowJavaScript not available when Safari is disabled.");
                SetBoolValue("safariAllowJavaScript", value);
            }
        }

        /// <summary>
        /// Whether to enable popup windows in Safari.
        /// </summary>
        public Boolean SafariAllowPopups
        {
            get
            {
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowPopups not available when Safari is disabled.");
                return GetBoolValue("safariAllowPopups");
            }
            set
            {
                // Writes are refused while allowSafari is false, so AllowSafari must be set to
                // true first.
                if (this.AllowSafari == false) throw new KeyNotValidInCurrentState("SafariAllowPopups not available when Safari is disabled.");
                SetBoolValue("safariAllowPopups", value);
            }
        }

    }
}
