/*
 * Wraps an EDeliveryMethod entity that stores its settings as named key/value pairs, and exposes
 * them as typed properties with fallbacks, range checks and validation. Constructors either reset
 * the entity to defaults through Clear, or load a stored entity by id or by name and owner, or
 * take an existing one. UnMarshallData then turns the stored CustomMessageTimeout seconds into an
 * amount and a unit held in fields. Most setters write straight to the entity. The custom message
 * timeout is the exception: it stays in memory until Commit validates everything, converts the
 * timeout back to seconds and saves. FindSimilarDeliveryMethod, Clone and Delete build on these
 * steps to reuse, copy or remove methods.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.RBA;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// This class PROBABLY should connect to/ be a collection of ExportableObject.
	/// But we decided it was kind of too much work to implement all that.  So this
	/// class encapsulates the same thing, but without some of the communication
	/// benefits (like being able to inherit ExportableClass and pass itself into some
	/// distribution calls that work asynchronously
	/// </summary>
	public class DeliveryMethod
	{
		#region private data members

		/// <summary>
		/// Not tied to SADPercentage in this class. MinDynamicBandwidth uses it as its read
		/// fallback and as the first argument of MinDynamicBandwidthRange.
		/// </summary>
		public const int DefaultSADPercentage = 50;
		/// <summary>
		/// Limit in UTF-8 bytes that ValidateCustomMessage enforces. It is separate from the
		/// MaxCustomMessageLength property, which reads MethodTable.
		/// </summary>
		private const int CustomMessageMaxLength = 255;

        /// <summary>
        /// Holds every persisted setting as a named pair, and the properties below are typed views
        /// over it. It is created here so that Clear and the copy constructor always have an
        /// instance to write into. The loading constructors replace it with the entity they load.
        /// </summary>
        public EDeliveryMethod _eDeliveryMethod = new EDeliveryMethod();
		/// <summary>
		/// Used by Clear for the multicast defaults, by Clone for unique names and by IsUsedByTask.
		/// The EDeliveryMethod constructor fills it from the global database connection, and the
		/// copy constructor takes the source's value.
		/// </summary>
		public string _connectionString;
		protected   TIMEOUT_PERIOD _snoozePeriod = TIMEOUT_PERIOD.HOURS;
		/// <summary>
		/// Together with _timeout, holds the custom message timeout as an amount plus a unit.
		/// UnMarshallData fills both from the stored seconds and Commit writes them back as
		/// seconds, so edits made through CustomMessageTimeout stay in memory until Commit.
		/// </summary>
		private		TIMEOUT_PERIOD _timeoutPeriod;
		/// <summary>
		/// Amount in the unit of _timeoutPeriod, not in seconds: 300 stored seconds become 5 with
		/// MINUTES.
		/// </summary>
		private		int			   _timeout;
		#endregion private data members

		#region constructors


		/// <summary>
		/// call this from base constructors to make sure all constructors operate
		/// identically - and this was you won't forget things if you add another constructor
		/// </summary>
		/// <param name="connectionString"> </param>
		/// <param name="deliveryMethodIdn"> </param>
		private void CommonConstructor(string connectionString, Int32 deliveryMethodIdn)
		{
			// Assigned before Clear runs, because Clear builds MulticastOptions from this
			// connection string.
			_connectionString = connectionString;

			//if this is a new object, set it to defaults and quit
			if (-1 == deliveryMethodIdn)
			{
				// -1 marks a new, unsaved method. Clear gives it the full default set, including
				// DeliveryMethodIdn -1, and no database read happens.
				Clear();
				return;
			}

            // Loads the stored entity by id. A null result means there is no such row, and it is
            // turned into DeliveryMethodNotFoundException instead of leaving an empty object.
            EDeliveryMethod eDeliveryMethod = (EDeliveryMethod)Exportable.LoadFromDB(typeof(EDeliveryMethod), deliveryMethodIdn);

			if (eDeliveryMethod == null)
			{
				throw new DeliveryMethodNotFoundException();
			}

            // Hands the loaded entity to the other overload, so both loading paths share the same
            // timeout unmarshalling.
            CommonConstructor(connectionString, eDeliveryMethod);
		}

		private void CommonConstructor(string connectionString, EDeliveryMethod eDeliveryMethod)
		{
			_connectionString = connectionString;

            // The loaded entity replaces the default instance from the field initializer, and from
            // here on every property reads and writes this object.
            _eDeliveryMethod = eDeliveryMethod;

            // Round-trips the entity's own values through UnMarshallData. The main effect is
            // turning the stored CustomMessageTimeout seconds into _timeout and _timeoutPeriod.
            HybridDictionary unmarshalledData = eDeliveryMethod.ToDictionary();
            UnMarshallData(unmarshalledData);
		}

		public DeliveryMethod(EDeliveryMethod eDeliveryMethod)
		{
			// Uses the global database connection, because this overload receives no connection
			// string.
			CommonConstructor(CyviVia.ManagementSuite.Data.DB.db.ConnectionString, eDeliveryMethod);
		}

		public DeliveryMethod(String connectionString)
		{
			// Passing -1 takes the Clear path, so the method starts with every default and no
			// database access.
			CommonConstructor(connectionString, -1);
		}

		public DeliveryMethod( String connectionString, Int32 deliveryMethodIdn )
		{
			CommonConstructor(connectionString, deliveryMethodIdn);
		}

		public DeliveryMethod(string connectionString, String name, int userId)
		{
			// The entity is looked up by name among the given owner's methods, and a miss throws
			// DeliveryMethodNotFoundException.
			using (CyviViaDatabase db = CyviViaDatabase.NewOpen(connectionString))
			{
                EDeliveryMethod eDeliveryMethod = (EDeliveryMethod)Exportable.LoadFromDBByNameAndOwner(typeof(EDeliveryMethod), name, userId);

				if (eDeliveryMethod == null)
				{
					throw new DeliveryMethodNotFoundException();
				}

				CommonConstructor(connectionString, eDeliveryMethod);
			}
		}

		public DeliveryMethod( string connectionString, HybridDictionary row )
		{
			// Starts from the defaults written by Clear and then applies the given row through
			// UnMarshallData. That call also recomputes the timeout fields from the row's
			// CustomMessageTimeout.
			CommonConstructor(connectionString, -1);
			UnMarshallData(row);
		}

		//copy constructor, uses the above constructor
		public DeliveryMethod(DeliveryMethod source)
		{
			HybridDictionary d;
			// Copies the source's connection string and its marshalled pairs. The pairs are loaded
			// into this object's own entity instance, which comes from the field initializer.
			source.GetObjectData(ref _connectionString, out d);
			// The timeout fields are then taken from the source itself, so a timeout change on
			// the source that has not been committed is carried into the copy.
			UnMarshallData(d);
			_timeout = source._timeout;
			_timeoutPeriod = source._timeoutPeriod;
		}
		#endregion constructors

		/// <summary> Sets the values used for server distributions </summary>
		public void SetServerDefaults()
		{
			// Server distributions get an optional APM policy, public ownership, no reboot, push
			// delivery and both discovery methods. Setting Type through its property also updates
			// BehaviorType, and all other settings keep their current values.
			APMType = CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.Optional;
			ConsoleUserIdn = Convert.ToInt32(UserEnum.Public);
			RebootOption = REBOOT_OPTIONS.NEVER;
			Type = DELIVERY_METHODS.PUSH;
			DiscoveryMethod = DiscoveryMethods.Both;
		}

		/// <summary>
		/// A delivery method can be used for servers only if it doesn't use
		/// SAD, peer-only download or multicast
		/// </summary>
		public bool IsServerManagerCompatible()
		{
			bool compatible = true;
			// Any one of these rules out server use: SAD (a nonzero SADPercentage), peer-only
			// download or multicast.
			if (SADEnabled || OnlyDownloadFromPeer || UseMulticast)
			{
				compatible = false;
			}
			return compatible;
		}

		internal void GetObjectData(ref string connectionString, out HybridDictionary data)
		{
			// Used by the copy constructor. The data comes from MarshallData, so it holds the
			// entity's pairs and not the in-memory _timeout.
			connectionString = _connectionString;
			data = MarshallData();
		}

		/// <summary> Clears all fields to default values </summary>
		private void Clear()
		{
			// clear it all first
			_eDeliveryMethod.values.Clear();

			// -1 matches the id that CommonConstructor treats as new.
			_eDeliveryMethod.SetPair("DeliveryMethodIdn", -1);
			_eDeliveryMethod.SetPair("AllowCancel", true);
			_eDeliveryMethod.SetPair("AllowPreDownloadPopup", true);
			_eDeliveryMethod.SetPair("AllowPreDeployPopup", true);
			_eDeliveryMethod.SetPair("AllowUserDelay", false);
			_eDeliveryMethod.SetPair("AllowOfflineInstall", false);
			_eDeliveryMethod.SetPair("APMFrequency", (int)CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY.ONCE);
			_eDeliveryMethod.SetPair("APMPeriodicPeriod", 0);
			_eDeliveryMethod.SetPair("APMType", (int)CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.Required);
			_eDeliveryMethod.SetPair("APMStartNow", false);
			_eDeliveryMethod.SetPair("BandwidthOption", (int)BANDWIDTH.NO_LIMIT);
			_eDeliveryMethod.SetPair("ClientDowngrade", false);
			_eDeliveryMethod.SetPair("CustomMessage", "");
			// The custom message timeout lives in fields, not in pairs. 5 MINUTES is stored by
			// Commit as 300 seconds, which matches the 300 fallback in UnMarshallData.
			_timeoutPeriod = TIMEOUT_PERIOD.MINUTES;
			_timeout = 5;
			_eDeliveryMethod.SetPair("DelayUntilLogin", false);
			_eDeliveryMethod.SetPair("Description", "");
			_eDeliveryMethod.SetPair("HideAllFeedback", true);
			// No range check happens here; ValidateMaxDistThreads compares this value with
			// MaxDistThreadsRange when the method is committed.
			_eDeliveryMethod.SetPair("MaxDistThreads", 61);
			_eDeliveryMethod.SetPair("MinDynamicBandwidth", 0);
			_eDeliveryMethod.SetPair("Name", "");
			_eDeliveryMethod.SetPair("OnlyDownloadFromPeer", false);
			_eDeliveryMethod.SetPair("DownloadFromSourceOnly", false);
			_eDeliveryMethod.SetPair("AllowedBandwidthLAN", 75);
			_eDeliveryMethod.SetPair("AllowedBandwidthWAN", 25);
			_eDeliveryMethod.SetPair("OSDowngrade", true);
			_eDeliveryMethod.SetPair("PeerPacketDelay", (int)1);
			_eDeliveryMethod.SetPair("RebootOption", (int)REBOOT_OPTIONS.DEFER_TO_USER);
			_eDeliveryMethod.SetPair("ShowFullUI", true);
			_eDeliveryMethod.SetPair("SourcePacketDelay", (int)1);
			// Written with SetPair rather than through the Type property, so the BehaviorType
			// mapping in that setter does not run here.
			_eDeliveryMethod.SetPair("Type", (int)DELIVERY_METHODS.PUSH_AND_PULL);
			_eDeliveryMethod.SetPair("UseCustomMessage", false);
			_eDeliveryMethod.SetPair("UseDynamicBandwidth", true);
			_eDeliveryMethod.SetPair("DiscoveryRetries", 3);
			_eDeliveryMethod.SetPair("DiscoveryTimeout", 500);
			_eDeliveryMethod.SetPair("DiscoveryMethod", (int)DiscoveryMethods.Both);
			_eDeliveryMethod.SetPair("SubnetBroadcastTimeout", 2500);
			_eDeliveryMethod.SetPair("IsSubnetBroadcastDisabled", true);
			_eDeliveryMethod.SetPair("IsDNSWINSLookupDisabled", true);
			// 0 means SAD is off. Writing the pair directly skips the 1 to 100 check in EnableSAD.
			_eDeliveryMethod.SetPair("SADPercentage", 0);

			// These go through the property setters, so the snooze time and the deferral count
			// pass IntRange.Validate. The snooze time is checked against the range of whatever
			// period is stored at this moment, because the period is only set on the next line.
			DeferralSnoozeTime				= 1;
			DeferralSnoozeTimePeriod		= TIMEOUT_PERIOD.HOURS;
			MaximumNumberOfDeferrals		= 3;
			WaitForUserResponse				= false;
			DefaultTimeoutAction			= TimeoutAction.DeployPackage;
			DisplayResultToUser				= false;

			// set public to be the owner
			_eDeliveryMethod.SetPair("ConsoleUserIdn", (int) UserEnum.Public);

			DiscoveryMethod					= DiscoveryMethods.Both;

			// The multicast defaults come from MulticastOptions built with _connectionString, so
			// CommonConstructor must assign that field before calling Clear.
			MulticastOptions m = new MulticastOptions(_connectionString);

			// Applied after the defaults above, so the UseMulticast line that follows sees the
			// BehaviorType produced by this step.
			_eDeliveryMethod.FromDictionary(m.ToDictionary());

            // multicast is used unless the behavior is unicast
            _eDeliveryMethod.SetPair("UseMulticast", _eDeliveryMethod.BehaviorType != BehaviorTypeEnum.Unicast);
		}

		#region marshalling methods

		public HybridDictionary MarshallData()
		{
			// Returns only the entity's pairs. _timeout and _timeoutPeriod are not included, so
			// CustomMessageTimeout appears as last loaded or committed.
			HybridDictionary h = _eDeliveryMethod.ToDictionary();

			return h;
		}

		public void UnMarshallData(HybridDictionary methoddata)
		{
            // The pairs are loaded first so that the timeout read below sees the new
            // CustomMessageTimeout.
            _eDeliveryMethod.FromDictionary(methoddata);

			#region timeout conversions
			// A missing CustomMessageTimeout counts as 300 seconds, which becomes 5 MINUTES below.
			// A value of 0 or less is kept as read, and _timeoutPeriod keeps whatever value it had
			// before.
			_timeout = _eDeliveryMethod.GetIntValue("CustomMessageTimeout", 300);

			// convert the numeric timeout back into hours, minutes, and seconds
			if (_timeout > 0)
			{
				// check for hours first (see if i can divide the timeout by 1 hours worth of seconds and have no remainder
				if (_timeout % (60 * 60) == 0)
				{
					// Hours are tested before minutes so the largest exact unit wins: 7200 seconds
					// divides evenly by 3600 and becomes 2 HOURS.
					_timeoutPeriod =  TIMEOUT_PERIOD.HOURS;
					_timeout = _timeout / (60 * 60);
				}
				// next check for minutes
				else if (_timeout % 60 == 0)
				{
					// 300 seconds is not a whole hour, but 300 % 60 is 0, so it becomes 5 MINUTES.
					_timeoutPeriod =  TIMEOUT_PERIOD.MINUTES;
					_timeout = _timeout / 60;
				}
				else
				{
					// 90 seconds is neither a whole hour nor a whole minute, so it stays 90 with
					// SECONDS.
					_timeoutPeriod =  TIMEOUT_PERIOD.SECONDS;
				}
			}	
			#endregion timeout conversions
		}

		#endregion marshalling methods
		
		public override string ToString()
		{
			// List controls and string formatting therefore show the method's name.
			return Name;
		}

		public bool SupportsMaxDistThreads()
		{
			// Only PUSH and PUSH_AND_PULL use MaxDistThreads; every other type returns false.
			return (DELIVERY_METHODS.PUSH_AND_PULL == Type) || (DELIVERY_METHODS.PUSH == Type);
		}

		public static int MaxNameLength
		{
			get
			{
				// The Name setter truncates to this many characters, while ValidateName compares
				// the name's UTF-8 byte count with it.
				return MethodTable.MaxNameLength;
			}
		}

		public static int MaxCustomMessageLength
		{
			get
			{
				// ValidateCustomMessage does not use this limit; it checks CustomMessageMaxLength
				// instead.
				return MethodTable.MaxCustomMessageLength;
			}
		}

		public static int MaxDescriptionLength
		{
			get
			{
				// ValidateDescription compares the description's UTF-8 byte count with this limit.
				return MethodTable.MaxDescriptionLength;
			}
		}

		#region properties

		/** \property Id
		* \brief The Id that will be assigned to the current delivery method instance 
		*
		*/
		public int Id
		{
			// -1 marks an unsaved method. Clone returns null for it and gives every copy this id.
			get { return _eDeliveryMethod.ID; }
			set { _eDeliveryMethod.ID = value; }
		}

        public string Guid
        {
            get { return _eDeliveryMethod.Guid; }
            // Clone sets this to null on the copy it returns.
            set { _eDeliveryMethod.Guid = value; }
        }

		public int ConsoleUserIdn
		{
			// Reads OwnerIDAsInt and writes OwnerID. IsPublic compares this value with
			// UserEnum.Public.
			get { return _eDeliveryMethod.OwnerIDAsInt; }
			set { _eDeliveryMethod.OwnerID = value; }
		}

        public SyncEnabledEnum SyncEnabled
        {
            get { return _eDeliveryMethod.SyncEnabled; }
            set { _eDeliveryMethod.SyncEnabled = value; }
        }
		


		public bool IsPublic
		{
			get
			{
				// True only when the owner id equals UserEnum.Public converted to int.
				return (Convert.ToInt32(UserEnum.Public) == ConsoleUserIdn);
			}
		}

		public DELIVERY_METHODS Type
		{
			get
			{
				// A missing pair reads as 0, cast to DELIVERY_METHODS.
				return (DELIVERY_METHODS)_eDeliveryMethod.GetIntValue("Type", 0);

			}
			set 
			{
				// Every assignment through this property also overwrites BehaviorType with the
				// value mapped from the new type.
				_eDeliveryMethod.SetPair("Type", (int)value);
			
				// Map from the DeliveryMethodType to the new System for
				// configurable behavior.
                _eDeliveryMethod.BehaviorType = EDeliveryMethod.MapMethodTypeToBehaviorType(value);
			}
		}


		/** \property RunFromSource
		* \brief If set to True, the package will not be copied to the target machine
		* before beginning executing, but will be executed from its source on the core
		*/
		public bool RunFromSource
		{
			get
			{
				return _eDeliveryMethod.GetBool("RunFromSource");
			}
			set 
			{
				_eDeliveryMethod.SetPair("RunFromSource", value);
			}
		}

		/**
		* \brief sets the localized default name and makes it unique
		*/
		public void SetDefaultName()
		{
			// Goes through the Name setter, so it is truncated to MaxNameLength before the entity
			// makes it unique.
			Name = L10n.GetString("DeliveryMethod.Default.Name");
			_eDeliveryMethod.MakeNameUnique();
		}

		/** \property Name
		* \brief the name of the delivery method
		*/
		public string Name
		{
			get
			{
				return _eDeliveryMethod.Name;
			}
			set 
			{
				// Truncation counts characters, while ValidateName counts UTF-8 bytes. A name
				// within MaxNameLength characters can therefore still fail validation as too long.
				// A null value passes through unchanged.
				_eDeliveryMethod.Name = value;
                if (_eDeliveryMethod.Name != null)
                    if (_eDeliveryMethod.Name.Length > (int)MethodTable.MaxNameLength)
                        _eDeliveryMethod.Name = _eDeliveryMethod.Name.Substring(0, (int)MethodTable.MaxNameLength);
			}
		}

		/** \property Description
		* \brief the description of the delivery method
		*/
		public string Description
		{
			get
			{
				return _eDeliveryMethod.GetValue("Description");
			}
			set 
			{
				_eDeliveryMethod.SetPair("Description", value);
			}
		}

		/** \property BandwidthOption
		* \brief bandwidth throttling option
		*/
		public BANDWIDTH BandwidthOption
		{
			get
			{
				// A missing pair reads as 0, cast to BANDWIDTH.
				return (BANDWIDTH)_eDeliveryMethod.GetIntValue("BandwidthOption", 0);
			}
			set 
			{
				_eDeliveryMethod.SetPair("BandwidthOption", (int) value);
			}
		}

		/** \property HideAllFeedback
		* \brief if true, don't show the client any UI when
		* the delivery method is executed
		*/
		public bool HideAllFeedback
		{
			get
			{
				return _eDeliveryMethod.GetBool("HideAllFeedback");
			}
			set 
			{
				_eDeliveryMethod.SetPair("HideAllFeedback", value);
			}
		}

        /// <summary>
        /// Indicates whether or not to use multicast
        /// </summary>
        public bool UseMulticast
        {
            get
            {
                return _eDeliveryMethod.GetBool("UseMulticast");
            }
            set
            {
                _eDeliveryMethod.SetPair("UseMulticast", value);
            }
        }


		/** \property AllowCancel
		* \brief set true to allow the user to cancel the job on the target
		*/
		public bool AllowCancel
		{
			get
			{
				return _eDeliveryMethod.GetBool("AllowCancel");
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowCancel", value);
			}		
		}
		
		/** \property AllowPreDownloadPopup
		* \brief allow the user to present a dialog before any pre-download actions
		*/
		public bool AllowPreDownloadPopup
		{
			get
			{
				return _eDeliveryMethod.GetBool("AllowPreDownloadPopup");
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowPreDownloadPopup", value);
			}		
		}

		/** \property AllowPreDeployPopup
		* \brief allow the user to present a dialog before any predeploy actions
		*/
		public bool AllowPreDeployPopup
		{
			get
			{
				return _eDeliveryMethod.GetBool("AllowPreDeployPopup");
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowPreDeployPopup", value);
			}		
		}

		/** \property ShowFullUI
		* \brief show the full UI
		*/
		public bool ShowFullUI
		{
			get
			{
				return _eDeliveryMethod.GetBool("ShowFullUI");
			}
			set 
			{
				_eDeliveryMethod.SetPair("ShowFullUI", value);
			}		
		}

		/** \property OnlyDownloadFromPeer
		* \brief set true to force the client to download only from a peer
		*/
		public bool OnlyDownloadFromPeer
		{
			get
			{
				return _eDeliveryMethod.GetBool("OnlyDownloadFromPeer");
			}
			set 
			{
				_eDeliveryMethod.SetPair("OnlyDownloadFromPeer", value);
			}		
		}

		/** \property DownloadFromSourceOnly
		* \brief force the package to be downloaded from source
		*/
		public bool DownloadFromSourceOnly
		{
			get
			{
				return _eDeliveryMethod.GetBool("DownloadFromSourceOnly");
			}
			set 
			{
				_eDeliveryMethod.SetPair("DownloadFromSourceOnly", value);
			}		
		}



		/** \property AllowedBandwidthLAN
		* \brief allow the package to take LAN percentage of bandwidth
		*/
		public int AllowedBandwidthLAN
		{
			get
			{
				// The fallbacks 75 and 25 match the values Clear stores.
				return _eDeliveryMethod.GetIntValue("AllowedBandwidthLAN", 75);
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowedBandwidthLAN", value);
			}		
		}

		/** \property AllowedBandwidthWAN
		* \brief allow the package to take WAN percentage of bandwidth
		*/
		public int AllowedBandwidthWAN
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("AllowedBandwidthWAN", 25);
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowedBandwidthWAN", value);
			}
		}

		/** \property UseDynamicBandwidth
		* \brief Use CyviVia's algorithm to determine how much bandwidth to use
		*/
		public bool UseDynamicBandwidth
		{
			get
			{
				return _eDeliveryMethod.GetBool("UseDynamicBandwidth");
			}
			set 
			{
				_eDeliveryMethod.SetPair("UseDynamicBandwidth", value);
			}		
		}

		/** \property MinDynamicBandwidth
		* \brief Minimum percentage to take for dynamic bandwidth calculation
		*
		*/
		public int MinDynamicBandwidth
		{
			get
			{
				// The read fallback is DefaultSADPercentage (50), although Clear stores 0. The
				// setter stores the result of IntRange.Validate against MinDynamicBandwidthRange.
				return _eDeliveryMethod.GetIntValue("MinDynamicBandwidth", DefaultSADPercentage);
			}
			set 
			{
				_eDeliveryMethod.SetPair("MinDynamicBandwidth", IntRange.Validate(value, MinDynamicBandwidthRange) );
			}		
		}

		/** \property MinDynamicBandwidthRange
		* \brief the range of the minimum dynamic bandwidth
		*
		*/
		public IntRange MinDynamicBandwidthRange
		{
			get
			{
				// A new IntRange is built on every read, so callers cannot alter the bounds of
				// later reads.
				return new IntRange(DefaultSADPercentage,0,1);
			}
		}

		/** \property PeerPacketDelay
		* \brief number of miliseconds to wait in between each chunk while downloading from peer
		*/
		public int PeerPacketDelay
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("PeerPacketDelay", 0);
			}
			set 
			{
				// Both packet delays share the range arguments 1000, 0, 1. Reads fall back to 0,
				// while Clear stores 1.
				_eDeliveryMethod.SetPair("PeerPacketDelay", IntRange.Validate(value, PeerPacketDelayRange ) );
			}		
		}

		/** \property PeerPacketDelayRange
		* \brief the range of the peer delay values
		*/
		public IntRange PeerPacketDelayRange
		{
			get
			{
				return new IntRange(1000,0,1);
			}
		}

		/** \property SourcePacketDelay
		* \brief delay to waits between each peice of a package downloaded from the source
		*/
		public int SourcePacketDelay
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("SourcePacketDelay", 0);
			}
			set 
			{
				_eDeliveryMethod.SetPair("SourcePacketDelay", IntRange.Validate(value, SourcePacketDelayRange ) );
			}		
		}

		/** \property SourcePacketDelayRange
		* \brief the range of the source delay values
		*/
		public IntRange SourcePacketDelayRange
		{
			get
			{
				return new IntRange(1000,0,1);
			}
		}

		/** \property RebootOption
		* \brief 
		*/
		public REBOOT_OPTIONS RebootOption
		{
			get
			{
				// A missing pair reads as 0, cast to REBOOT_OPTIONS.
				return (REBOOT_OPTIONS) _eDeliveryMethod.GetIntValue("RebootOption", 0);
			}
			set 
			{
				_eDeliveryMethod.SetPair("RebootOption", (int)  value);
			}		
		}

		/** \property DelayUntilLogin
		* \brief
		*/
		public bool DelayUntilLogin
		{
			get
			{
				return _eDeliveryMethod.GetBool("DelayUntilLogin");
			}
			set 
			{
				_eDeliveryMethod.SetPair("DelayUntilLogin", value);
			}		
		}

		/** \property AllowUserDelay
		* \brief
		*/
		public bool AllowUserDelay
		{
			get
			{
				return _eDeliveryMethod.GetBool("AllowUserDelay");
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowUserDelay", value);
			}		
		}

		/** \property AllowOfflineInstall
		* \brief set to true to share the job on the TaskServer so that machines can
		* process the job offline
		*/
		public bool AllowOfflineInstall
		{
			get
			{
				return _eDeliveryMethod.GetBool("AllowOfflineInstall");
			}
			set 
			{
				_eDeliveryMethod.SetPair("AllowOfflineInstall", value);
			}		
		}

		/** \property UseCustomMessage
		* \brief set to true to override the message for reboot, etc
		*
		*/
		public bool UseCustomMessage
		{
			get
			{
				return _eDeliveryMethod.GetBool("UseCustomMessage");
			}
			set 
			{
				_eDeliveryMethod.SetPair("UseCustomMessage", value);
			}		
		}

		/** \property CustomMessage
		* \brief the custom message to present to the user
		* override the message for reboot, etc
		*/
		public string CustomMessage
		{
			get
			{
				return _eDeliveryMethod.GetValue("CustomMessage");
			}
			set 
			{
				_eDeliveryMethod.SetPair("CustomMessage", value);
			}		
		}

		/** \property CustomMessageTimeout
		* \brief the timeout for the user to process the custom message
		*/
		public int CustomMessageTimeout
		{
			get
			{
				// Returns the amount in the unit of _timeoutPeriod, not in seconds;
				// GetCustomMessageTimeoutInSeconds gives seconds. Writes are not range-checked
				// here, and they reach the database only through Commit.
				return _timeout;
			}
			set 
			{
				_timeout = value;
			}		
		}

		/** \property CustomMessageTimeoutPeriod
		* \brief whether the custom message timeout is in seconds, minutes or hours
		*/
		public TIMEOUT_PERIOD CustomMessageTimeoutPeriod
		{
			get
			{
				int dummy = CustomMessageTimeout;
				return _timeoutPeriod;
			}
			set 
			{
				// Changing the unit does not rescale _timeout: 5 with MINUTES becomes 5 HOURS.
				// CustomMessageTimeoutRange follows the new unit.
				_timeoutPeriod = value;
			}		
		}

		/**
		 * Setting the period should also change the range.
		 */
		protected IntRange TimeoutRangeFromPeriod(TIMEOUT_PERIOD period)
		{
			// Larger units get larger first arguments: 216000 for HOURS, 3600 for MINUTES and 60
			// for anything else. The other two arguments are always 1 and 1. Both the custom
			// message timeout and the deferral snooze time use this.
			if (TIMEOUT_PERIOD.HOURS == period)
				return new IntRange(60 * 60 * 60, 1, 1);
			else if (TIMEOUT_PERIOD.MINUTES == period)
				return new IntRange(60 * 60, 1, 1);
			else
				return new IntRange(60, 1, 1);
		}

		/** \property CustomMessageTimeoutRange
		* \brief the range of the custom message timeout values
		*/
		public IntRange CustomMessageTimeoutRange
		{
			get
			{
				// Recomputed from _timeoutPeriod on every read.
				return TimeoutRangeFromPeriod(_timeoutPeriod);
			}
		}

		/** \property MaxDistThreads
		* \brief the maximum distribution threads to run at once
		*/
		public int MaxDistThreads
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("MaxDistThreads", 0);
			}
			set 
			{
				// No range check happens in this setter; ValidateMaxDistThreads applies
				// MaxDistThreadsRange when the method is committed.
				_eDeliveryMethod.SetPair("MaxDistThreads", value);
			}		
		}

		/** \property MaxDistThreadsRange
		* \brief the range of the MaxDistThreads values
		*/
		public IntRange MaxDistThreadsRange
		{
			get
			{
				return new IntRange(240, 1, 1);
			}
		}

		/** \property APMType
		* \brief the APM priority of this delivery method
		*/
		public CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE APMType
		{
			get
			{
				// Unlike most getters in this class, GetIntValue is called here without an
				// explicit fallback.
				return (CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE)_eDeliveryMethod.GetIntValue("APMType");
			}
			set 
			{
				_eDeliveryMethod.SetPair("APMType", (int) value);
			}		
		}

		/** \property APMFrequency
		* \brief how often to deliver this delivery method
		*/
		public CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY APMFrequency
		{
			get
			{
				return (CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY)_eDeliveryMethod.GetIntValue("APMFrequency");
			}
			set 
			{
				_eDeliveryMethod.SetPair("APMFrequency", (int) value);
			}		
		}

		/** \property APMPeriodicPeriod
		* \brief set the interval for the periodic period
		*/
		public int APMPeriodicPeriod
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("APMPeriodicPeriod");
			}
			set 
			{
				// Holds seconds. The periodic helpers compare it with APMPeriodOneDay,
				// APMPeriodOneWeek and APMPeriodOneMonth, and Clear stores 0.
				_eDeliveryMethod.SetPair("APMPeriodicPeriod", (int) value);
			}		
		}

		/** \property APMStartNow
		* \brief timer: set to true to run the deployment immediately after the timer is commited
		*/
		public bool APMStartNow
		{
			get
			{
				return _eDeliveryMethod.GetBool("APMStartNow");
			}
			set 
			{
				_eDeliveryMethod.SetPair("APMStartNow", value);
			}		
		}

		protected int APMPeriodOneMonth
		{
			get
			{
				// 30 days of 86400 seconds, giving 2592000.
				return 30 * APMPeriodOneDay;
			}
		}

		protected int APMPeriodOneWeek
		{
			get
			{
				// 7 days of 86400 seconds, giving 604800.
				return 7 * APMPeriodOneDay;
			}
		}

		protected int APMPeriodOneDay
		{
			get
			{
				// 86400 seconds, the unit for the week and month values.
				return 60 * 60 * 24;
			}
		}

		/** \property OSDowngrade
		* \brief allow the delivery method to distribute software that is older than
		* the currently running operating system
		*/
		public bool OSDowngrade
		{
			get
			{
				return _eDeliveryMethod.GetBool("OSDowngrade");
			}
			set 
			{
				_eDeliveryMethod.SetPair("OSDowngrade", value);
			}		
		}

		/** \property ClientDowngrade
		* \brief allow the delivery method to distribute software only if newer than
		* what's installed
		*/
		public bool ClientDowngrade
		{
			get
			{
				return _eDeliveryMethod.GetBool("ClientDowngrade");
			}
			set 
			{
				_eDeliveryMethod.SetPair("ClientDowngrade", value);
			}		
		}

		/** \property DiscoveryMethod
		* \brief which method to use when locating network machines
		*/
		public DiscoveryMethods DiscoveryMethod
		{
			get
			{
				// Falls back to Both when the pair is missing.
				return (DiscoveryMethods) _eDeliveryMethod.GetIntValue("DiscoveryMethod", (int) DiscoveryMethods.Both);
			}
			set 
			{
				_eDeliveryMethod.SetPair("DiscoveryMethod", (int) value);
			}		
		}

		/** \property DiscoveryRetries
		* \brief retries to connect to a host
		*/
		public int DiscoveryRetries
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("DiscoveryRetries");
			}
			set 
			{
				// The setter passes the value through IntRange.Validate, while Clear writes the
				// default of 3 directly.
				_eDeliveryMethod.SetPair("DiscoveryRetries", IntRange.Validate(value, DiscoveryRetriesRange ) );
			}		
		}

		/** \property DiscoveryRetriesRange
		* \brief the range of discovery retries
		*/
		public IntRange DiscoveryRetriesRange
		{
			get
			{
				return new IntRange(10,1,1);
			}
		}


		/** \property DiscoveryTimeout
		* \brief timeout to connect to a host
		*/
		public int DiscoveryTimeout
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("DiscoveryTimeout");
			}
			set 
			{
				// The discovery timeout and the subnet broadcast timeout share the range arguments
				// 10000, 100, 1. Clear writes 500 and 2500 directly.
				_eDeliveryMethod.SetPair("DiscoveryTimeout", IntRange.Validate(value, DiscoveryTimeoutRange ) );
			}		
		}

		/** \property DiscoveryTimeoutRange
		* \brief the range of discovery timeout
		*/
		public IntRange DiscoveryTimeoutRange
		{
			get
			{
				return new IntRange(10000,100,1);
			}
		}

		/** \property DiscoverySubnetBroadcastTimeout
		* \brief timeout to connect to a subnet broadcast host
		*/
		public int DiscoverySubnetBroadcastTimeout
		{
			get
			{
				// The property name differs from the pair key, which is SubnetBroadcastTimeout.
				return _eDeliveryMethod.GetIntValue("SubnetBroadcastTimeout");
			}
			set 
			{
				_eDeliveryMethod.SetPair("SubnetBroadcastTimeout", IntRange.Validate(value, DiscoverySubnetBroadcastTimeoutRange ) );
			}		
		}

		/** \property DiscoverySubnetBroadcastTimeoutRange
		* \brief the range of discovery timeout
		*/
		public IntRange DiscoverySubnetBroadcastTimeoutRange
		{
			get
			{
				return new IntRange(10000,100,1);
			}
		}

		/** \property IsSubnetBroadcastDisabled
		* \brief disable subnet bradcast
		*/
		public bool IsSubnetBroadcastDisabled
		{
			get
			{
				return _eDeliveryMethod.GetBool("IsSubnetBroadcastDisabled");
			}
			set 
			{
				_eDeliveryMethod.SetPair("IsSubnetBroadcastDisabled", value);
			}		
		}

		/** \property IsDNSWINSLookupDisabled
		* \brief disable DNS and WINS lookup
		*/
		public bool IsDNSWINSLookupDisabled
		{
			get
			{
				return _eDeliveryMethod.GetBool("IsDNSWINSLookupDisabled");
			}
			set 
			{
				_eDeliveryMethod.SetPair("IsDNSWINSLookupDisabled", value);
			}		
		}

		/** \property SupportsMultiplePackages
		* \brief if the delivery method supports using more than one package at a time
		* @return true if the delivery method will support multiple packages at once
		*/
		public bool SupportsMultiplePackages
		{
			get
			{
				//don't enable for NO_LIMIT or OWN_SEGMENT methods
				if ( ( DELIVERY_METHODS.PULL == this.Type)
					||( DELIVERY_METHODS.PUSH == this.Type)
					||( DELIVERY_METHODS.PUSH_AND_PULL == this.Type) )
				{
					// True only for PULL, PUSH and PUSH_AND_PULL; every other type falls through
					// to false.
					return true;
				}
				return false;
			}
		}


		/** \property Owner
		* \brief the owner of the delivery method
		* @return the name of the owner
		*/
		public string Owner
		{
			get
			{
				return _eDeliveryMethod.Owner;
			}
		}

		/** \property LastSavedBy
		* \brief get the string of the last user name saved this package
		* @return the string of the last user to save this package
		*/
		public string LastSavedBy
		{
			get
			{
				return _eDeliveryMethod.LastSavedBy;
			}
		}

		/** \property LastSavedDate
		* \brief get the string of the last date saved
		* @return the string representing the date this package was last saved
		*/
		public string LastSavedDate
		{
			get
			{
												
				// DateTime.MinValue is treated as never saved and yields null. Any other date is
				// formatted with the general "G" pattern of the current culture.
				if (_eDeliveryMethod.LastSavedDate != DateTime.MinValue)
				{
					return _eDeliveryMethod.LastSavedDate.ToString("G", CultureInfo.CurrentCulture);
				}
				else
					return null;
			}
		}

		/** \property SourceCore
		* \brief get the wserver URL where this package originates from
		* @return the wserver URL where this package originates from
		*/
		public string SourceCore
		{
			get
			{
				return _eDeliveryMethod.SourceCore;
			}
		}

		/** \property Revision
		* \brief get the revision number of this delivery method
		* @return the revision number of the current delivery method
		*/
		public int Revision
		{
			get
			{
				return _eDeliveryMethod.Revision;
			}
		}

		/** \property SyncEnabledAsString
		* \brief get whether this packages is allowed to be synced to other cores or not
		* @return true if package is synced to other cores, otherwise false
		*/
		public string SyncEnabledAsString
		{
			get
			{
				return _eDeliveryMethod.SyncEnabledAsString;
			}
		}

        public Exportable ExportableItem
        {
            get
            {
                // Exposes the underlying entity itself, so changes made through it bypass this
                // class's range checks and its timeout fields.
                return _eDeliveryMethod;
            }
        }

		#endregion properties

		#region periodic

		public void SetPeriodicPeriodFromString(string interval)
		{
			// Compares the string with the current culture's localized names. Any other string,
			// including a daily name or an unknown value, sets one day (86400).
			if (interval == L10n.GetString("Interval.Weekly"))
				APMPeriodicPeriod = APMPeriodOneWeek;
			else if (interval == L10n.GetString("Interval.Monthly"))   
				APMPeriodicPeriod = APMPeriodOneMonth;
			else
				APMPeriodicPeriod = APMPeriodOneDay;

		}

		public bool IsSelectedPeriodicInterval(string interval)
		{
			// Daily is the catch-all: it is true for any period that is neither a week nor 30
			// days, including the 0 stored by Clear.
			switch (Task.StringIntervalToEnum(interval))
			{
				case Task.Interval.Monthly:
					return (APMPeriodOneMonth == APMPeriodicPeriod);
				case Task.Interval.Weekly:
					return (APMPeriodOneWeek == APMPeriodicPeriod);
				case Task.Interval.Daily:
				default:
					return (APMPeriodOneMonth != APMPeriodicPeriod) && 
						(APMPeriodOneWeek !=  APMPeriodicPeriod);
			}
		}

		#endregion periodic


		/// <summary>
		/// If there is another method of the same type, and it has all
		/// the same properties except name, return it. Otherwise save this
		/// one and return it.
		/// </summary>
		/// <returns>A similar, already existing delivery method, or this one,
		/// if there is not a similar one.</returns>
		public DeliveryMethod FindSimilarDeliveryMethod()
		{
			// Candidates are methods of the same Type, read through the global database connection
			// rather than _connectionString.
			DeliveryMethodTypes deliveryMethodTypes = new DeliveryMethodTypes(CyviVia.ManagementSuite.Data.DB.db.ConnectionString, this.Type);
			ArrayList arr = deliveryMethodTypes.GetMethods();

			foreach (DeliveryMethod deliveryMethod in arr)
			{
				// Only the listed settings are compared. Name, Description, CustomMessage text,
				// discovery, SAD, deferral and multicast settings play no part, so methods that
				// differ only in those count as similar. The first match in list order is
				// returned.
				if (deliveryMethod.APMFrequency == this.APMFrequency
					&& deliveryMethod.APMPeriodicPeriod == this.APMPeriodicPeriod
					&& deliveryMethod.APMType == this.APMType
					&& deliveryMethod.APMStartNow == this.APMStartNow
					&& deliveryMethod.RebootOption == this.RebootOption
					&& deliveryMethod.HideAllFeedback == this.HideAllFeedback
					&& deliveryMethod.ShowFullUI == this.ShowFullUI
					&& deliveryMethod.AllowCancel == this.AllowCancel
					&& deliveryMethod.AllowPreDownloadPopup == this.AllowPreDownloadPopup
					&& deliveryMethod.AllowPreDeployPopup == this.AllowPreDeployPopup
					&& deliveryMethod.OnlyDownloadFromPeer == this.OnlyDownloadFromPeer
					&& deliveryMethod.DownloadFromSourceOnly == this.DownloadFromSourceOnly
					&& deliveryMethod.AllowedBandwidthLAN == this.AllowedBandwidthLAN
					&& deliveryMethod.AllowedBandwidthWAN == this.AllowedBandwidthWAN
					&& deliveryMethod.UseDynamicBandwidth == this.UseDynamicBandwidth
					&& deliveryMethod.MinDynamicBandwidth == this.MinDynamicBandwidth
					&& deliveryMethod.PeerPacketDelay == this.PeerPacketDelay
					&& deliveryMethod.SourcePacketDelay == this.SourcePacketDelay
					&& deliveryMethod.BandwidthOption == this.BandwidthOption
					&& deliveryMethod.AllowUserDelay == this.AllowUserDelay
					&& deliveryMethod.AllowOfflineInstall == this.AllowOfflineInstall 
					&& deliveryMethod.UseCustomMessage == this.UseCustomMessage
					&& deliveryMethod.GetCustomMessageTimeoutInSeconds() == this.GetCustomMessageTimeoutInSeconds()
					&& deliveryMethod.DelayUntilLogin == this.DelayUntilLogin)
				{
					return deliveryMethod;
				}
			}

			// With no match, this method is validated and saved. The call can therefore throw, and
			// it stores a new row as a side effect.
			this.Commit();
			return this;
		}

		/// <summary>
		/// Disver if this one is similar to an already existing one, or return
		/// this one if it is unique
		/// </summary>
		/// <returns> The ID of a similar delivery method</returns>
		public int FindSimilarDeliveryMethodId()
		{
			DeliveryMethod similarDeliveryMethod;

			// This call may save the current method before its Id is read (see
			// FindSimilarDeliveryMethod).
			similarDeliveryMethod = this.FindSimilarDeliveryMethod();

			return similarDeliveryMethod.Id;
		}

		public static string GetUsernameById(int userID)
		{
			// The id is passed as a positional parameter, not concatenated into the SQL text.
			string sql = "Select UserName from ConsoleUser where ConsoleUser_Idn = ?";
			DataRow row = CyviVia.ManagementSuite.Data.DB.db.ExecuteRowP(sql, userID);
			if (null != row)
			{
				// The user name is trimmed; when no row matches, an empty string is returned
				// instead.
				return row["UserName"].ToString().Trim();
			}

			else 
			{
				return "";
			}
		}

		public DeliveryMethod Clone()
		{
			// An unsaved method (Id -1) cannot be cloned, and null is returned.
			if (-1 == this.Id)
			{
				return null;
			}

			// The copy gets Id -1 and a null Guid, so it is treated as new. Its name is made
			// unique against existing methods within MaxNameLength.
			DeliveryMethod ret = new DeliveryMethod(this);
			ret.Id = -1;
            ret._eDeliveryMethod.Guid = null;
			ret.Name = NameHelper.GetUniqueName(_connectionString, this.Name, Data.NameHelper.NameTypes.DeliveryMethod, MethodTable.MaxNameLength);

			return ret;
		}

		#region getTextFromEnums


		private string GetApmFrequency()
		{
			Hashtable ht = new Hashtable();

			// Maps each frequency to a resource key, and L10n resolves the key selected by the
			// current APMFrequency.
			ht[CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY.AS_DESIRED] = "DeliveryMethod.APM.Frequency.AsDesired" ;
			ht[CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY.PERIODIC]   = "DeliveryMethod.APM.Frequency.Periodic" ;
			ht[CyviVia.ManagementSuite.Database.APMAPI_FREQUENCY.ONCE]       = "DeliveryMethod.APM.Frequency.Once";

			return L10n.GetString(true, (string)ht[APMFrequency]);
		}

		private string GetApmType()
		{
			Hashtable ht = new Hashtable();

			// Maps each policy type to a resource key, and L10n resolves the key selected by the
			// current APMType.
			ht[CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.Optional]    = "DeliveryMethod.APM.JobType.Optional" ;
			ht[CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.Recommended] = "DeliveryMethod.APM.JobType.Recommended" ;
			ht[CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.Required]    = "DeliveryMethod.APM.JobType.Required";

			return L10n.GetString(true, (string)ht[APMType]);
		}

		private string GetApmInterval()
		{
			// Tested against the month, week and day constants in that order; any other value
			// gives an empty string.
			if (APMPeriodOneMonth == APMPeriodicPeriod)
				return L10n.GetString(true, "Interval.Monthly");
			else if (APMPeriodOneWeek == APMPeriodicPeriod)
				return L10n.GetString(true, "Interval.Weekly");
			else if (APMPeriodOneDay == APMPeriodicPeriod)
				return L10n.GetString(true, "Interval.Daily");
			else //current value of -2 is "As Desired" which should be "".
				return "";
		}

		#endregion getTextFromEnums

		#region helpers

		private string SetUniqueNameFromSettings()
		{
			// Only returns a name built from the localized type and frequency text; Name itself is
			// not changed here.
			return NameHelper.GetUniqueDeliveryMethodName(this._connectionString, GetApmType(), GetApmFrequency(), MethodTable.MaxNameLength );
		}
		#endregion helpers

		#region methods

		#region SADSettings

		/// <summary>
        /// Convenience property to check if SAD is enabled for this delivery method
		/// </summary>
		public bool SADEnabled
		{
			get
			{
				// True for any nonzero stored value.
				return (SADPercentage != 0);
			}
		}

		public int SADPercentage
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("SADPercentage");
			}
			set
			{
				// 0 disables SAD, and any other value goes through EnableSAD. So 150 or -5 throw
				// InvalidSADPercentageException and leave the stored value unchanged.
				if (value == 0)
					DisableSAD();
				else
					EnableSAD(value);
			}
		}

		public void EnableSAD(int percentage)
		{
			// Accepts 1 through 100 inclusive.
			if (percentage <= 0 || percentage > 100)
				throw new InvalidSADPercentageException();
			_eDeliveryMethod.SetPair("SADPercentage", percentage);  
		}

		public void DisableSAD()
		{
			_eDeliveryMethod.SetPair("SADPercentage", 0);
		}
		#endregion SADSettings

		#region DeferralOptions

		/// <summary>
		/// How long to snooze, in deferral option user interface, before deploying
		/// (determined by clicking the 'Snooze button').  This value should default to 1.
		/// </summary>
		public int DeferralSnoozeTime
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("DeferralSnoozeTime", 1);
			}
			set
			{
				// Validated against the range of the currently stored period. When changing both,
				// set DeferralSnoozeTimePeriod first, or the time is checked against the old
				// unit's bounds.
				_eDeliveryMethod.SetPair("DeferralSnoozeTime", IntRange.Validate(value, DeferralSnoozeTimeRange));
			}
		}

		public IntRange DeferralSnoozeTimeRange
		{
			get
			{
				return TimeoutRangeFromPeriod(DeferralSnoozeTimePeriod);
			}
		}

		/// <summary>
		/// Whether the 'snooze time' is on hours, minutes, or seconds.
		/// </summary>
		public TIMEOUT_PERIOD DeferralSnoozeTimePeriod
		{
			get
			{
				// When the pair is absent, the fallback 2 is cast to TIMEOUT_PERIOD.
				return (TIMEOUT_PERIOD)_eDeliveryMethod.GetIntValue("DeferralSnoozeTimePeriod", 2);
			}
			set
			{
				_eDeliveryMethod.SetPair("DeferralSnoozeTimePeriod", (int)value);
			}
		}

		/// <summary>
		/// Get the value of the deferral snooze time, in seconds
		/// </summary>
		public int GetDeferralSnoozeTimeInSeconds()
		{
			// For example, 2 with MINUTES gives 120, and 1 with HOURS gives 3600.
			return TimeValueAndPeriodToSeconds(DeferralSnoozeTime,DeferralSnoozeTimePeriod);
		}

		public bool UnlimitedDeferrals
		{
			get
			{
				// 0 or any negative count means unlimited; Clear stores 3.
				return (MaximumNumberOfDeferrals <= 0);
			}
		}

		/// <summary>
		/// The range of allowed values for the maximum number of deferrals. This range
		/// is a fixed property.
		/// </summary>
		public IntRange MaximumNumberOfDeferralsRange
		{
			get
			{
				return new IntRange(100,0,1);
			}
		}

		/// <summary>
		/// How many times a user is allowed to defer installation.  To make the user have unlimited deferrals, set to 0.
		/// </summary>
		public int MaximumNumberOfDeferrals
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("MaximumNumberOfDeferrals", 3);
			}
			set
			{
				// Passes through IntRange.Validate with the fixed MaximumNumberOfDeferralsRange.
				_eDeliveryMethod.SetPair("MaximumNumberOfDeferrals", IntRange.Validate(value, MaximumNumberOfDeferralsRange));
			}
		}

		/// <summary>
		/// Whether or not to wait for a response from the user before deploying the package.
		/// If false, the 'Cancel' and 'OK' buttons will be disabled.  If true, then a timeout period
		/// MUST be set.
		/// </summary>
		public bool WaitForUserResponse
		{
			get
			{
				return _eDeliveryMethod.GetBool("WaitForUserResponse");
			}
			set
			{
				_eDeliveryMethod.SetPair("WaitForUserResponse", value);
			}
		}

		/// <summary>
		/// This is a value or an enum that indicates what should occur when the timeout has expired and no response has been received from the user
		/// </summary>
		public TimeoutAction DefaultTimeoutAction
		{
			get
			{
				// A missing pair reads as 0, cast to TimeoutAction. The setter stores
				// Convert.ToInt32 of the enum.
				return (TimeoutAction)_eDeliveryMethod.GetIntValue("DefaultTimeoutAction", 0);
			}
			set
			{
				_eDeliveryMethod.SetPair("DefaultTimeoutAction", Convert.ToInt32(value));
			}
		}

		/// <summary>
		/// this will determine whether the results the client machine should display to the user
		/// upon successful deployment of a package, e.g., we should present to the client side user if
		/// the package was successfully deployed or not.  This will be a checkbox that is either checked (on)
		/// or unchecked (off).  If you check it(on) this value 'DisplayResultToUser' = 1 or !0.  It will either be 
		/// a 1 or a 0.....
		/// </summary>
		public bool DisplayResultToUser
		{
			get
			{
				return _eDeliveryMethod.GetBool("DisplayResultToUser");
			}
			set
			{
				_eDeliveryMethod.SetPair("DisplayResultToUser", value);
			}
		}


		#endregion DeferralOptions

		#region multicast

		/// <summary>
		/// Gets or sets the domain discovery option for multicast
		/// </summary>
		public DOMAIN_DISCOVERY Multicast_DomainDiscoveryOption
		{
			get
			{
				// The pair keys here drop the Multicast_ prefix (DomainDiscoveryOption, MaxThreads
				// and so on), and their defaults come from the MulticastOptions merged in Clear.
				return (DOMAIN_DISCOVERY)_eDeliveryMethod.GetIntValue("DomainDiscoveryOption");
			}
			set
			{
				_eDeliveryMethod.SetPair("DomainDiscoveryOption", (int)value);
			}
		}

		/// <summary>
		/// Gets or sets the max amount of threads to request from the Multicast Server
		/// </summary>
		public int Multicast_MaxThreads
		{
			get
			{
				// MaxThreads is a different pair from MaxDistThreads.
				return _eDeliveryMethod.GetIntValue("MaxThreads");
			}
			set
			{
				_eDeliveryMethod.SetPair("MaxThreads", IntRange.Validate(value, Multicast_MaxThreadsRange));
			}
		}

		/// <summary>
		/// Gets the range of allowed values for Multicast_MaxThreads
		/// </summary>
		public IntRange Multicast_MaxThreadsRange
		{
			get
			{
				return new IntRange(1500, 1, 1);
			}
		}

		/// <summary>
		/// Gets or sets the percentage of failed machines Multicast will retry before quitting
		/// </summary>
		public int Multicast_FailedMachineLimit
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("FailedMachineLimit");
			}
			set
			{
				_eDeliveryMethod.SetPair("FailedMachineLimit", IntRange.Validate(value, Multicast_FailedMachineLimitRange));
			}
		}

		/// <summary>
		/// Gets the range of allowed values for Multicast_FailedMachineLimit
		/// </summary>
		public IntRange Multicast_FailedMachineLimitRange
		{
			get
			{
				return new IntRange(1500, 0, 1);
			}
		}

		/// <summary>
		/// Gets or sets the number of Multicast days in Cache
		/// </summary>
		public int Multicast_DaysInCache
		{
			get
			{
				// Unlike most getters, this one also validates the stored value on read, so a
				// stored value passes through IntRange.Validate before callers see it.
				return IntRange.Validate(_eDeliveryMethod.GetIntValue("DaysInCache"), Multicast_DaysInCacheRange);
			}
			set
			{
				_eDeliveryMethod.SetPair("DaysInCache", IntRange.Validate(value, Multicast_DaysInCacheRange));
			}
		}

		/// <summary>
		/// Gets the range of allowed values for Multicast_DaysInCache
		/// </summary>
		public IntRange Multicast_DaysInCacheRange
		{
			get
			{
				return new IntRange(3650, 1, 1);
			}
		}

		/// <summary>
		/// Gets or sets the number of Multicast days in Cache On Representative
		/// </summary>
		public int Multicast_DaysInCacheOnRep
		{
			get
			{
				// Validated on read as well as on write, against Multicast_DaysInCacheOnRepRange.
				return IntRange.Validate(_eDeliveryMethod.GetIntValue("DaysInCacheOnRep"), Multicast_DaysInCacheOnRepRange);
			}
			set
			{
				_eDeliveryMethod.SetPair("DaysInCacheOnRep", IntRange.Validate(value, Multicast_DaysInCacheOnRepRange));
			}
		}

		/// <summary>
		/// Gets the range of allowed values for Multicast_DaysInCacheOnRep
		/// </summary>
		public IntRange Multicast_DaysInCacheOnRepRange
		{
			get
			{
				return new IntRange(7300, 1, 1);
			}
		}

		/// <summary>
		/// Gets or sets whether to wake choosen representative machines on the client's local subnet with WakeOnLAN. This is only used if the client has other machines on their subnet.
		/// If this is set to FALSE then the client will look for the first machine on the subnet to reply to it's subnet broadcast and use that as the representative (rather than waking others up).
		/// </summary>
		public bool Multicast_MCRepWakeOnLAN
		{
			get
			{
				return _eDeliveryMethod.GetBool("MCRepWakeOnLAN");
			}
			set
			{
				_eDeliveryMethod.SetPair("MCRepWakeOnLAN", value);
			}
		}

		/// <summary>
		/// Gets or sets how long (ms) to wait between multicast representative machines
		/// so that you don't overwhelm the network with traffic after a wake on LAN
		/// </summary>
		public int Multicast_WakeOnLANSleep
		{
			get
			{
				return _eDeliveryMethod.GetIntValue("WakeOnLANSleep");
			}
			set
			{
				// The value is in milliseconds and is validated against range arguments 3600, 0,
				// 1.
				_eDeliveryMethod.SetPair("WakeOnLANSleep", IntRange.Validate(value, Multicast_WakeOnLANSleepRange));
			}
		}

		/// <summary>
		/// Gets the range of Multicast_WakeOnLANSleep
		/// </summary>
		public IntRange Multicast_WakeOnLANSleepRange
		{
			get
			{
				return new IntRange(60 * 60, 0, 1);
			}
		}

		#endregion multicast

		#region validate/commit methods

		/// <summary> Validates the Name - Don't allow empty, non-unique, or too long
		/// </summary>
		/// <returns> "" if it passes, the message if it fails</returns>
		public string ValidateName()
		{
			// Null, empty and whitespace-only names all give the empty-name message. The checks
			// run in order, and only the first failure is returned.
			if ((Name == null) || (Name.Length == 0) || (Name.Trim().Length == 0))
				return L10n.GetString("Error.EmptyMethodName");

			// Any non-null result from FindDuplicate counts as a clash with another stored method.
			if (this._eDeliveryMethod.FindDuplicate() != null)
			{
				return L10n.GetString("Error.MethodNameNotUnique");
			}

			// Counts bytes, not characters: 100 characters that each take 3 UTF-8 bytes count as
			// 300.
			int byteLength = System.Text.Encoding.UTF8.GetByteCount(Name);	
			if (byteLength> MethodTable.MaxNameLength)
			{
				return L10n.GetString("Error.MethodNameTooLong");
			}

			return "";
		}

		/// <summary> Validates the length of the description </summary>
		/// <returns> validation string if validation fails</returns>
		public string ValidateDescription()
		{
			// A null description always passes.
			if (this.Description == null)
				return "";

			int byteLength = System.Text.Encoding.UTF8.GetByteCount(Description);	
			if (byteLength> MethodTable.MaxDescriptionLength)
			{
				return L10n.GetString("Error.MethodDescriptionTooLong");
			}

			return "";
		}

		/// <summary>
		/// Take a time value and period and convert it to seconds
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="period"></param>
		/// <returns></returns>
		protected int TimeValueAndPeriodToSeconds(int amount, TIMEOUT_PERIOD period)
		{
			// Any period other than HOURS or MINUTES keeps multiplier 1 and treats the amount as
			// seconds. For example, 3 HOURS gives 10800.
			int multiplier = 1;
			switch(period)
			{
				case TIMEOUT_PERIOD.HOURS:
					multiplier = 60 * 60;
					break;
				case TIMEOUT_PERIOD.MINUTES:
					multiplier = 60;
					break;
			}
			return amount * multiplier;
		}

		/// <summary>
		/// Take a time amount in seconds and convert it to the
		/// desired amount and period.
		/// </summary>
		/// <param name="seconds"></param>
		/// <param name="amount"></param>
		/// <param name="period"></param>
		public void TimeValueAndPeriodFromSeconds(int seconds, ref int amount, ref TIMEOUT_PERIOD period)
		{
			// check for hours first (see if i can divide the timeout by 1 hours worth of seconds and have no remainder
			if (seconds % (60 * 60) == 0)
			{   
				// Zero divides evenly, so 0 seconds becomes 0 HOURS here. UnMarshallData, by
				// contrast, leaves non-positive timeouts unconverted.
				amount = seconds / (60 * 60);
				period = TIMEOUT_PERIOD.HOURS;
			}
				// next check for minutes
			else if (seconds % 60 == 0)
			{       
				// 5400 seconds leaves 1800 over a whole hour, but divides evenly by 60, giving 90
				// MINUTES.
				amount = seconds / 60;
				period = TIMEOUT_PERIOD.MINUTES;
			}
			else
			{
				// 45 seconds stays 45 with SECONDS.
				amount = seconds;
				period = TIMEOUT_PERIOD.SECONDS;
			}
		}


		/// <summary> Pass this to SetPair, always gives back the timeout in seconds</summary>
		/// <returns> the value of the custom messages timeout in seconds</returns>
		public int GetCustomMessageTimeoutInSeconds()
		{
			// Uses the same conversion that Commit applies before saving.
			return TimeValueAndPeriodToSeconds(CustomMessageTimeout, CustomMessageTimeoutPeriod);
		}

		/// <summary>
		/// Convert a seconds property to X hours, X minutes, or X seconds
		/// </summary>
		/// <param name="seconds"></param>
		/// <param name="timeout"></param>
		/// <param name="period"></param>
		public void CustomMessageTimeoutAndPeriod(int seconds, ref int timeout, ref TIMEOUT_PERIOD period)
		{
			// Only fills the ref arguments; _timeout and _timeoutPeriod are not changed.
			TimeValueAndPeriodFromSeconds(seconds, ref timeout, ref period);
		}

		/// <summary>
		/// Validates the length of the custom message
		/// </summary>
		/// <returns>
		/// validation message if the custom message is too long, or "" if OK
		/// </returns>
		public string ValidateCustomMessage()
		{
			// A null message counts as 0 bytes.
			int byteLength = (CustomMessage == null) ? 0 : System.Text.Encoding.UTF8.GetByteCount(CustomMessage);	

			// The length is enforced only when UseCustomMessage is on. A 300-byte message fails,
			// and the 255 limit is inserted into the localized message.
			if (UseCustomMessage && CustomMessage != null && byteLength > CustomMessageMaxLength)
			{
				return string.Format(L10n.GetString("Validation.CustomMessageTooLong"), CustomMessageMaxLength);
			}
			return "";
		}

		/// <summary> Validates the maximum number of distribution threads </summary>
		/// <returns> validation string if validation fails</returns>
		public string ValidateMaxDistThreads()
		{
			// Checked here because the MaxDistThreads setter does not validate; both bounds are
			// inserted into the message.
			if (MaxDistThreads < MaxDistThreadsRange.Minimum || MaxDistThreads > MaxDistThreadsRange.Maximum)
			{
				return string.Format(L10n.GetString("Validation.MaxDistThreadsRange"), MaxDistThreadsRange.Minimum, MaxDistThreadsRange.Maximum);
			}
			return "";
		}

		/// <summary> Validate the DeliveryMethod for commit/update</summary>
		/// <exception cref="System.Exception"> when validation fails</exception>
		protected void Validate()
		{
			// Collects every validation result into one exception; an empty string means that
			// check passed.
			InvalidDeliveryMethodException idme = new InvalidDeliveryMethodException();

			idme.CheckValidationForError(ValidateName());
			idme.CheckValidationForError(ValidateDescription());	
			idme.CheckValidationForError(ValidateCustomMessage());
			idme.CheckValidationForError(ValidateMaxDistThreads());

			// All four checks have run before ThrowIfNeeded decides whether to throw.
			idme.ThrowIfNeeded();
		}

        /// <summary>
        /// Make the name unique
        /// </summary>
        /// <returns>true if it worked</returns>
        public bool MakeNameUnique()
        {
            return _eDeliveryMethod.MakeNameUnique();
        }

		/// <summary> Validate the delivery method and commit it</summary>
		/// <exception cref="System.Exception">when validation or commit fails</exception>
		public bool Commit()
		{
			// Runs first, so a method that fails validation is never saved.
			this.Validate();

            // The in-memory amount and unit become seconds only here, just before saving: 5
            // MINUTES is stored as 300.
            int totalSeconds = TimeValueAndPeriodToSeconds(CustomMessageTimeout, CustomMessageTimeoutPeriod);
            _eDeliveryMethod.SetPair("CustomMessageTimeout", totalSeconds);

            _eDeliveryMethod.SaveToDB(false, (DBLoadSaveLevel)3);

			// Failures in validation or saving surface as exceptions, so a returned value is
			// always true.
			return true;
		}

		public bool IsUsedByTask()
		{
			string retVal;

            using (CyviViaDatabase l = CyviViaDatabase.NewOpen(this._connectionString))
			{
				retVal = "SELECT COUNT(LD_TASK_IDN) FROM LD_TASK WHERE DELIVERYMETHOD_IDN = ?";
				// Counts the tasks whose DELIVERYMETHOD_IDN equals this Id; the scalar result is
				// cast directly to int.
				int count = (int) l.ExecuteScalarP( retVal, this.Id );
				return count > 0;
			}
		}


		public bool Delete()
		{
			// A method referenced by any task cannot be deleted, and TaskReferencesMethodException
			// carries its name.
			if (this.IsUsedByTask())
			{
				throw new TaskReferencesMethodException(this.Name);
			}

			try
			{
                _eDeliveryMethod.DeleteFromDB();

			}
			catch(System.Exception ex)
			{
				// A delete error is logged and reported as false, and this object's values are
				// left as they were.
				RollingLog.Log(ex.ToString());
				return false;
			}

			// After a successful delete the object is reset to the defaults from Clear, including
			// DeliveryMethodIdn -1.
			Clear();

			return true;
		}

		#endregion validate/commit methods

		#endregion methods
	}
}
