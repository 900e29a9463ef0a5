/*
 * Parses a device's restrictions reply into typed objects. The reply must carry the Restrictions
 * response type, and its GlobalRestrictions and ProfileRestrictions dictionaries are exposed as
 * nested payload objects. Every accessor reparses XML on each call: it wraps a raw fragment in a
 * <dict> element and hands it to a payload constructor, so nothing is cached and the returned
 * objects share no state. GlobalRestriction and each ProfileRestriction hold a restrictedBool and
 * a restrictedValue dictionary, read through RestrictedBool and RestrictedValue. Their getters
 * look up one nested entry per setting, read its "value" key, and fall back to a fixed default or
 * sentinel instead of throwing.
 */
using SolraNor;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Permissions;

namespace EvdeVio.Response
{
    /// <summary>
    /// Deserialization reads the "XML" entry and reruns the string constructor, so objects restored
    /// from the serialization store pass the same type check as newly parsed ones.
    /// </summary>
    [Serializable]
    public class RestrictionsResponse : EvdeVio.Response.Response, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private RestrictionsResponse() : base(string.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a RestrictionsResponse from the supplied XML fragment found within a plist
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within another parent plist, corresponding to this Response</param>
        public RestrictionsResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            // Type is read after the base constructor has parsed the XML. A reply of any other
            // kind is rejected here, so a RestrictionsResponse always wraps a Restrictions reply.
            if (this.Type != ResponseType.Restrictions)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid Restrictions Response");
            }
        }

        /// <summary>
        /// Constructs a RestrictionsResponse subclass from the general Response passed in
        /// </summary>
        /// <param name="r">A base class of Response defining a valid RestrictionsResponse</param>
        public RestrictionsResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            // The new object is built from the XML text of r and held to the same type check as
            // the string constructor.
            if (this.Type != ResponseType.Restrictions)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid Restrictions Response");
            }
        }

        /// <summary>
        /// Reconstructs a RestrictionsResponse from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public RestrictionsResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion

        #region GlobalRestrictions
        /// <summary>
        /// Raw XML fragment from the /dict/dict element of the Response
        /// representing the GlobalRestrictions in this RestrictionsResponse
        /// </summary>
        protected string GlobalRestrictionsXML
        {
            // An absent key yields an empty fragment instead of an exception. GlobalRestrictions
            // then still returns an object, built from an empty <dict>, whose getters all fall
            // back to their defaults.
            get { if (!KeyPresent("GlobalRestrictions")) { return String.Empty; } return GetCustomValue("GlobalRestrictions", true); }
        }

        /// <summary>
        /// The RestrictionsResponse.GlobalRestrictions object representing the GlobalRestrictions
        /// within this RestrictionsResponse
        /// </summary>
        public GlobalRestriction GlobalRestrictions
        {
            get
            {
                // A new document is parsed on every read. Callers that read many settings should
                // keep the returned object instead of reading this property repeatedly.
                XmlDocument doc = new XmlDocument();
                // The fragment holds only the dictionary's children, so it is wrapped in a <dict>
                // root to form a well-formed document. Malformed fragment text makes LoadXml throw
                // an XmlException, which is not caught here.
                doc.LoadXml("<dict>" + GlobalRestrictionsXML + "</dict>");
                XmlNodeList list = doc.SelectNodes("/dict");
                // The /dict query always matches the single root element, so list[0] exists. Its
                // OuterXml, root included, is what the payload constructor receives.
                return new GlobalRestriction(list[0].OuterXml);
            }
        }

        /// <summary>
        /// The GlobalRestrictions for this RestrictionsResponse
        /// </summary>
        [Serializable]
        public class GlobalRestriction : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            #region Private Constructors
            // No default constructor without parameters, obviously
            private GlobalRestriction() : base(String.Empty) { }
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs a GlobalRestrictions from the supplied XML fragment found within a GlobalRestriction dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within another GlobalRestriction dictionary, corresponding to these GlobalRestrictions</param>
            public GlobalRestriction(string xmlCommandNode) : base(xmlCommandNode) { }

            /// <summary>
            /// Reconstructs a GlobalRestriction from a SerializationInfo object from the serialization store
            /// </summary>
            /// <param name="info">A valid SerializationInfo node</param>
            /// <param name="ctxt">Ignored</param>
            public GlobalRestriction(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }
            #endregion

            #region RestrictedBool Dictionary
            /// <summary>
            /// Raw XML fragment from the /dict/dict element of the Response
            /// representing the RestrictedBool for these GlobalRestrictions
            /// </summary>
            protected string RestrictedBool
            {
                // Uses the same empty-fragment fallback as GlobalRestrictionsXML, applied to the
                // restrictedBool entry inside the global dictionary.
                get { if (!KeyPresent("restrictedBool")) { return String.Empty; } return GetCustomValue("restrictedBool", true); }
            }

            /// <summary>
            /// The RestrictionsResponse.RestrictedBools object representing the RestrictedBools
            /// within these GlobalRestrictions from this RestrictionsResponse
            /// </summary>
            public RestrictedBool RestrictedBools
            {
                get
                {
                    XmlDocument doc = new XmlDocument();
                    // In this expression RestrictedBool is the string property above. In the
                    // return statement below, the same name after new binds to the nested
                    // RestrictedBool type of RestrictionsResponse, because a type is required
                    // there. Renaming either member changes what each use refers to.
                    doc.LoadXml("<dict>" + RestrictedBool + "</dict>");
                    XmlNodeList list = doc.SelectNodes("/dict");
                    // Each read returns a new RestrictedBool parsed from the wrapped fragment.
                    return new RestrictedBool(list[0].OuterXml);
                }
            }
            #endregion

            #region RestrictedValue Dictionary
            /// <summary>
            /// Raw XML fragment from the /dict/dict element of the Response
            /// representing the RestrictedValue for these GlobalRestrictions
            /// </summary>
            protected string RestrictedValue
            {
                // Returns an empty string when restrictedValue is absent, so RestrictedValues
                // builds an object whose numeric getters all return their sentinels.
                get { if (!KeyPresent("restrictedValue")) { return String.Empty; } return GetCustomValue("restrictedValue", true); }
            }

            /// <summary>
            /// The RestrictionsResponse.RestrictedValues object representing the RestrictedValues
            /// within these GlobalRestrictions from this RestrictionsResponse
            /// </summary>
            public RestrictedValue RestrictedValues
            {
                get
                {
                    XmlDocument doc = new XmlDocument();
                    // Uses the same wrapping as RestrictedBools. An absent restrictedValue entry
                    // gives an empty <dict>, so every RestrictedValue getter returns its fallback.
                    doc.LoadXml("<dict>" + RestrictedValue + "</dict>");
                    XmlNodeList list = doc.SelectNodes("/dict");
                    return new RestrictedValue(list[0].OuterXml);
                }
            }
            #endregion

        }
        #endregion

        #region ProfileRestrictions
        /// <summary>
        /// Raw XML fragment from the /dict/dict element of the Response
        /// representing the ProfileRestrictions in this RestrictionsResponse
        /// </summary>
        protected string ProfileRestrictionsXML
        {
            // Returns the raw ProfileRestrictions fragment, or an empty string when the key is
            // absent. The ProfileRestrictions list below reads the whole reply rather than this
            // fragment.
            get { if (!KeyPresent("ProfileRestrictions")) { return String.Empty; } return GetCustomValue("ProfileRestrictions", true); }
        }

        /// <summary>
        /// A list of ProfileRestrictions from this RestrictionsResponse
        /// </summary>
        public List<ProfileRestriction> ProfileRestrictions
        {
            get
            {
                // Unlike the other accessors, this parses the complete reply XML rather than a
                // single fragment.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetXmlString());
                // Selects every dictionary value directly inside the ProfileRestrictions
                // dictionary, in document order.
                XmlNodeList dicts = doc.SelectNodes("/dict/key[.='ProfileRestrictions']/following-sibling::*[1][self::dict]/dict[preceding-sibling::*[1][self::key]]");
                // Selects the keys in that dictionary whose value is a dictionary, also in
                // document order, so dicts[i] pairs with keys[i].
                XmlNodeList keys = doc.SelectNodes("/dict/key[.='ProfileRestrictions']/following-sibling::*[1][self::dict]/key[following-sibling::*[1][self::dict]]");
                List<ProfileRestriction> retVal = new List<ProfileRestriction>();

                for (int i = 0; i < dicts.Count; i++)
                {
                    // Skips the restrictedBool and restrictedValue entries, which sit under
                    // GlobalRestrictions, so only per-profile dictionaries become
                    // ProfileRestriction objects. FirstChild is the key element's text node; an
                    // empty key element has none, and reading it throws a NullReferenceException.
                    if (!keys[i].FirstChild.InnerText.Equals("restrictedBool")
                        && !keys[i].FirstChild.InnerText.Equals("restrictedValue"))
                    {
                        // Builds a new dictionary that starts with an Identifier entry holding the
                        // key text, followed by the original entries. For example, key
                        // com.example.app over
                        // <dict><key>restrictedBool</key><dict>…</dict></dict> becomes
                        // <dict><key>Identifier</key><string>com.example.app</string><key>restrictedBool</key><dict>…</dict></dict>,
                        // which the Identifier property reads back.
                        retVal.Add(new ProfileRestriction("<dict><key>Identifier</key><string>" + 
                            keys[i].FirstChild.InnerText + "</string>" + dicts[i].InnerXml + "</dict>"));
                    }
                }
                // Returns an empty list when no per-profile dictionaries are found. The list is
                // new on every read, so changing it does not affect the response.
                return retVal;
            }
        }

        /// <summary>
        /// A specific ProfileRestriction encapsulating the specific restriction for a specific domain under the Profile heading
        /// </summary>
        [Serializable]
        public class ProfileRestriction : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            #region Private Constructors
            // No default constructor without parameters, obviously
            private ProfileRestriction() : base(String.Empty) { }
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs a ProfileRestriction from the supplied XML fragment found within a ProfileRestriction dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within a ProfileRestriction dictionary, 
            /// optionally corresponding to this ProfileRestriction</param>
            public ProfileRestriction(string xmlCommandNode) : base(xmlCommandNode) { }

            /// <summary>
            /// Reconstructs a ProfileRestriction from a SerializationInfo object from the serialization store
            /// </summary>
            /// <param name="info">A valid SerializationInfo node</param>
            /// <param name="ctxt">Ignored</param>
            public ProfileRestriction(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }
            #endregion

            #region Domain
            /// <summary>
            /// The reverse-domain name of this ProfileRestriction, indicating the system/domain that is affected by the following
            /// restriction values
            /// </summary>
            public string Identifier
            {
                // Returns an empty string rather than throwing when the Identifier entry is
                // missing.
                get { try { return GetStringValue("Identifier"); } catch { return string.Empty; } }
            }
            #endregion

            #region RestrictedBool Dictionary
            /// <summary>
            /// Raw XML fragment from the /dict/dict element of the Response
            /// representing the RestrictedBool for this ProfileRestrictions
            /// </summary>
            protected string RestrictedBool
            {
                // Reads restrictedBool from this profile's own dictionary, not from the global
                // one, with the same empty-fragment fallback.
                get { if (!KeyPresent("restrictedBool")) { return String.Empty; } return GetCustomValue("restrictedBool", true); }
            }

            /// <summary>
            /// The RestrictionsResponse.RestrictedBools object representing the RestrictedBools
            /// within this ProfileRestrictions dictionary for this RestrictionsResponse
            /// </summary>
            public RestrictedBool RestrictedBools
            {
                get
                {
                    XmlDocument doc = new XmlDocument();
                    // Uses the same <dict> wrapping as the global accessor. An absent entry gives
                    // a RestrictedBool whose getters all return their defaults.
                    doc.LoadXml("<dict>" + RestrictedBool + "</dict>");
                    XmlNodeList list = doc.SelectNodes("/dict");
                    return new RestrictedBool(list[0].OuterXml);
                }
            }
            #endregion

            #region RestrictedValue Dictionary
            /// <summary>
            /// Raw XML fragment from the /dict/dict element of the Response
            /// representing the RestrictedValue for this ProfileRestrictions
            /// </summary>
            protected string RestrictedValue
            {
                // Reads this profile's restrictedValue entry, or an empty string when it is
                // absent.
                get { if (!KeyPresent("restrictedValue")) { return String.Empty; } return GetCustomValue("restrictedValue", true); }
            }

            /// <summary>
            /// The RestrictionsResponse.RestrictedValues object representing the RestrictedValues
            /// within this ProfileRestrictions dictionary for this RestrictionsResponse
            /// </summary>
            public RestrictedValue RestrictedValues
            {
                get
                {
                    XmlDocument doc = new XmlDocument();
                    // An empty fragment becomes an empty <dict>, so the resulting RestrictedValue
                    // reports sentinels for every number.
                    doc.LoadXml("<dict>" + RestrictedValue + "</dict>");
                    XmlNodeList list = doc.SelectNodes("/dict");
                    return new RestrictedValue(list[0].OuterXml);
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Represents a parsed dictionary of restriction values for various OS-specified values
        /// </summary>
        [Serializable]
        public class RestrictedValue : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            #region Constructors
            // No default constructor without parameters, obviously
            private RestrictedValue() : base(String.Empty) { }

            /// <summary>
            /// Constructs a RestrictedValue from the supplied XML fragment found within a RestrictedValue dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within another RestrictedValue dictionary, corresponding to these GlobalRestrictions</param>
            public RestrictedValue(string xmlCommandNode) : base(xmlCommandNode) { }

            /// <summary>
            /// Reconstructs a RestrictedValue from a SerializationInfo object from the serialization store
            /// </summary>
            /// <param name="info">A valid SerializationInfo node</param>
            /// <param name="ctxt">Ignored</param>
            public RestrictedValue(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }
            #endregion

            #region ratingRegion
            /// <summary>
            /// Represents the rating region for these restrictions.  This likely
            /// unused except for collection purposes and indirect comparisons
            /// </summary>
            public SolraNor.Region RatingRegion
            {
                // Enum.Parse is case-sensitive here, and the stored text is upper-cased first, so
                // only Region members with all upper-case names can match. A missing entry, an
                // unmatched name or any other failure returns Region.None.
                get { try { return (Region)Enum.Parse(typeof(Region), GetInternalPayload("ratingRegion").GetStringValue("value").ToUpper()); } 
                    catch { return Region.None; } }
            }
            #endregion

            #region ratingApps
            /// <summary>
            /// Represents the app rating restrictions for these restrictions
            /// </summary>
            public SolraNor.AppRestrictionRating RatingApps
            {
                // Adds the stored integer to the underlying value of RatingRegion and casts the
                // sum, so the region acts as an offset into AppRestrictionRating. With a region
                // worth R and a stored 200, the result is R + 200; the cast does not check that
                // the sum is a named member. When RatingRegion has fallen back to None, that
                // member's value is the offset. A missing or non-integer ratingApps gives Unknown.
                get { try { return (AppRestrictionRating)(RatingRegion + GetInternalPayload("ratingApps").GetIntValue("value")); } 
                    catch { return AppRestrictionRating.Unknown; } }
            }
            #endregion

            #region ratingTVShows
            /// <summary>
            /// Represents the TV show rating restrictions for these restrictions
            /// </summary>
            public SolraNor.TVRestrictionRating RatingTVShows
            {
                // Applies the same region offset as RatingApps to the ratingTVShows value, cast to
                // TVRestrictionRating, with Unknown on failure.
                get { try { return (TVRestrictionRating)(RatingRegion + GetInternalPayload("ratingTVShows").GetIntValue("value")); } 
                    catch { return TVRestrictionRating.Unknown; } }
            }
            #endregion

            #region ratingMovies
            /// <summary>
            /// Represents the movie restrictions for these restrictions
            /// </summary>
            public SolraNor.MovieRestrictionRating RatingMovies
            {
                // Applies the same region offset to ratingMovies, cast to MovieRestrictionRating,
                // with Unknown on failure.
                get { try { return (MovieRestrictionRating)(RatingRegion + GetInternalPayload("ratingMovies").GetIntValue("value")); } 
                    catch { return MovieRestrictionRating.Unknown; } }
            }
            #endregion

            #region safariAcceptCookies
            /// <summary>
            /// Represents the Accept Cookies settings for Safari
            /// </summary>
            public RestrictionPayload.AcceptCookies SafariAcceptCookies
            {
                get
                {
                    try
                    {
                        // Translates the stored integer explicitly: 2, 1 and 0 each map to one
                        // cookie setting.
                        switch (GetInternalPayload("safariAcceptCookies").GetIntValue("value"))
                        {
                            case 2: return RestrictionPayload.AcceptCookies.Always;
                            case 1: return RestrictionPayload.AcceptCookies.FromAcceptedSites;
                            case 0: return RestrictionPayload.AcceptCookies.Never;
                            // Any other number throws, and the catch below turns that into
                            // FromAcceptedSites, the same result as a missing entry. A caller
                            // therefore cannot tell a stored 1 from missing or invalid data.
                            default: throw new FormatException("safariAcceptCookies contains an invalid value.");
                        }
                    }
                    catch { return RestrictionPayload.AcceptCookies.FromAcceptedSites; }
                }
            }
            #endregion

            #region maxFailedAttempts
            /// <summary>
            /// Represents the maximum failed attempts for PIN entry (iOS6+)
            /// </summary>
            public int MaxFailedAttempts
            {
                // Int32.MinValue marks a missing or non-integer entry. Test for it before using
                // the number, because subtracting from it wraps around in unchecked arithmetic.
                get { try { return GetInternalPayload("maxFailedAttempts").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region maxGracePeriod
            /// <summary>
            /// Represents the maximum grace period either between locks (iOS6+) or phone locks (iOS7+)
            /// </summary>
            public int MaxGracePeriod
            {
                // Uses the same Int32.MinValue sentinel; the stored number is returned as is, with
                // no unit conversion.
                get { try { return GetInternalPayload("maxGracePeriod").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region maxInactivity
            /// <summary>
            /// Represents the maximum amount of time in minutes for the period of inactivity before the device locks
            /// </summary>
            public int MaxInactivity
            {
                // Returns Int32.MinValue when maxInactivity is absent, so a zero here is a real
                // stored value, not a fallback.
                get { try { return GetInternalPayload("maxInactivity").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region maxPINAgeInDays
            /// <summary>
            /// Represents the maximum age in days for the PIN lock
            /// </summary>
            public int MaxPINAgeInDays
            {
                // Uses the same sentinel for a missing or unreadable maxPINAgeInDays.
                get { try { return GetInternalPayload("maxPINAgeInDays").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region minComplexChars
            /// <summary>
            /// Represents the minimum number of complex characters in the PIN
            /// </summary>
            public int MinComplexChars
            {
                // Uses the same sentinel; compare against Int32.MinValue, not zero, to detect
                // absence.
                get { try { return GetInternalPayload("minComplexChars").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region pinHistory
            /// <summary>
            /// Represents the number of passwords in history
            /// </summary>
            public int PINHistory
            {
                // Uses the same sentinel for a missing pinHistory entry.
                get { try { return GetInternalPayload("pinHistory").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion

            #region minLength
            /// <summary>
            /// Represents the minimum length of the PIN
            /// </summary>
            public int MinLength
            {
                // Uses the same sentinel for a missing minLength entry.
                get { try { return GetInternalPayload("minLength").GetIntValue("value"); } catch { return Int32.MinValue; } }
            }
            #endregion
            
        }

        /// <summary>
        /// Encapsulates the restrictedBool portion of the GlobalRestriction section of a RestrictionsResponse
        /// </summary>
        [Serializable]
        public class RestrictedBool : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            #region Constructors
            // No default constructor without parameters, obviously
            private RestrictedBool() : base(String.Empty) { }

            /// <summary>
            /// Constructs a RestrictedBool from the supplied XML fragment found within a RestrictedBool dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within the RestrictedBool dictionary, corresponding to these GlobalRestrictions</param>
            public RestrictedBool(string xmlCommandNode) : base(xmlCommandNode) { }

            /// <summary>
            /// Reconstructs a RestrictedBool from a SerializationInfo object from the serialization store
            /// </summary>
            /// <param name="info">A valid SerializationInfo node</param>
            /// <param name="ctxt">Ignored</param>
            public RestrictedBool(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }
            #endregion

            #region allowAppInstallation
            /// <summary>
            /// Represents the allowed setting for installing and managing apps from the App Store.  
            /// If false, App Store state will be set to No Apps (devices supervised, iOS 7+ only).
            /// </summary>
            public bool AllowAppInstallation
            {
                // Each setting is read from the "value" key of its own nested entry. A missing
                // entry, missing value or non-boolean value falls back to true here, so absence
                // reads as allowed.
                get { try { return GetInternalPayload("allowAppInstallation").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowCamera
            /// <summary>
            /// Represents the allowed setting for camera use.  If false, the user can not use the system's cameras.
            /// </summary>
            public bool AllowCamera
            {
                // Falls back to true, like most allow settings.
                get { try { return GetInternalPayload("allowCamera").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowExplicitContent
            /// <summary>
            /// Represents the allowed setting for Explicit Content (set in iTunes store)
            /// </summary>
            public bool AllowExplicitContent
            {
                // Falls back to true when allowExplicitContent is missing or unreadable.
                get { try { return GetInternalPayload("allowExplicitContent").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowGlobalBackgroundFetchWhenRoaming
            /// <summary>
            /// Represents the allowed setting for background fetch on network roaming (iOS7+)
            /// </summary>
            public bool AllowGlobalBackgroundFetchWhenRoaming
            {
                // Unlike most allow settings, this falls back to false when absent.
                get { try { return GetInternalPayload("allowGlobalBackgroundFetchWhenRoaming").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

            #region allowInAppPurchases
            /// <summary>
            /// Represents the allowed setting for In-App purchases.  
            /// If false, the user will be prevented from making In-App purchases.
            /// </summary>
            public bool AllowInAppPurchases
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowInAppPurchases").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowMultiplayerGaming
            /// <summary>
            /// Represents the allowed setting for Multiplayer Gaming within Game Center (supervised only, iOS 7+).  
            /// If false, multiplayer games are disabled.
            /// </summary>
            public bool AllowMultiplayerGaming
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowMultiplayerGaming").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowAddingGameCenterFriends
            /// <summary>
            /// Represents the allowed setting for adding friends within Game Center (supervised only, iOS 7+).  
            /// If false, friend additions are disallowed.
            /// </summary>
            public bool AllowAddingGameCenterFriends
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowAddingGameCenterFriends").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowSafari
            /// <summary>
            /// Represents the allowed setting for the Safari browser.
            /// If false, the Safari web browser will be prevented from running.
            /// </summary>
            public bool AllowSafari
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowSafari").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowScreenShot
            /// <summary>
            /// Represents the allowed setting for screen shots.
            /// If false, the user will not be able to grab screen shots via the standard functionality on the device.
            /// </summary>
            public bool AllowScreenShot
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowScreenShot").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowVideoConferencing
            /// <summary>
            /// Represents the allowed setting for video conferencing (supervised only, iOS7+).
            /// If false, video conferencing will be prevented from running.
            /// </summary>
            public bool AllowVideoConferencing
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowVideoConferencing").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowVoiceDialing
            /// <summary>
            /// Represents the allowed setting for voice dialing (four-button iPhone only).
            /// If false, voice dialing will be prevented from running.  If true, will be allowed to run, but if the
            /// device is locked, a PIN will still be required to continue.
            /// </summary>
            public bool AllowVoiceDialing
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowVoiceDialing").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowYouTube
            /// <summary>
            /// Represents the allowed setting for YouTube.
            /// If false, YouTube will be prevented from running.
            /// </summary>
            public bool AllowYouTube
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowYouTube").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowiTunes
            /// <summary>
            /// Represents the allowed setting for the iTunes music store.
            /// If false, the iTunes music store will not be available (but the iTunes Radio will still be)
            /// </summary>
            public bool AllowiTunes
            {
                // Falls back to true when the entry is missing.
                get { try { return GetInternalPayload("allowiTunes").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region forceEncryptedBackup
            /// <summary>
            /// Represents the required setting for encrypted backups (iOS7+).
            /// If true, when a user creates a backup of the device through iTunes, the backup will be encrypted.
            /// </summary>
            public bool ForceEncryptedBackup
            {
                // Falls back to false, so an absent entry reads as not forced.
                get { try { return GetInternalPayload("forceEncryptedBackup").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

            #region safariAllowAutoFill
            /// <summary>
            /// Represents the allowed setting for the Auto-Fill functionality in Safari (iOS7+)
            /// </summary>
            public bool SafariAllowAutoFill
            {
                // Falls back to false, unlike SafariAllowJavaScript.
                get { try { return GetInternalPayload("safariAllowAutoFill").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

            #region safariAllowJavaScript
            /// <summary>
            /// Represents the allowed setting for javascript execution in the Safari browser
            /// </summary>
            public bool SafariAllowJavaScript
            {
                // Falls back to true when safariAllowJavaScript is missing.
                get { try { return GetInternalPayload("safariAllowJavaScript").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region safariAllowPopups
            /// <summary>
            /// Represents the allowed setting for popup execution in the Safari browser
            /// </summary>
            public bool SafariAllowPopups
            {
                // Falls back to false when safariAllowPopups is missing.
                get { try { return GetInternalPayload("safariAllowPopups").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

            #region safariForceFraudWarning
            /// <summary>
            /// Represents the required setting for fraud warnings within Safari (iOS8+)
            /// </summary>
            public bool SafariForceFraudWarning
            {
                // This force setting falls back to true, unlike ForceEncryptedBackup and ForcePIN.
                get { try { return GetInternalPayload("safariForceFraudWarning").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region allowSimple
            /// <summary>
            /// Represents the allowed setting for simple values within the PIN, if one is required
            /// </summary>
            public bool AllowSimple
            {
                // Falls back to true when allowSimple is missing.
                get { try { return GetInternalPayload("allowSimple").GetBoolValue("value"); } catch { return true; } }
            }
            #endregion

            #region forcePIN
            /// <summary>
            /// Represents the required setting for a PIN to be forced on the device
            /// </summary>
            public bool ForcePIN
            {
                // Falls back to false, so an absent entry reads as no PIN required.
                get { try { return GetInternalPayload("forcePIN").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

            #region requireAlphanumeric
            /// <summary>
            /// Represents the required setting for a PIN to include alphanumeric values if one is required
            /// </summary>
            public bool RequireAlphanumeric
            {
                // Falls back to false when requireAlphanumeric is missing.
                get { try { return GetInternalPayload("requireAlphanumeric").GetBoolValue("value"); } catch { return false; } }
            }
            #endregion

        }
    }
}
