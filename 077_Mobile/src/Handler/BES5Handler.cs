/*
 * Reads users from one or more enterprise smartphone servers, turns each user that has a device
 * into a Device record, and sends or cancels a remote wipe for one device found by its PIN.
 * QueryForDevices handles each credential in turn. GetAllUsers pages through findUsers via
 * FindUserInternal, and BlackberryUserToMobileDevice merges each user's service attributes with
 * the record fetched by FindDeviceForUser. WipeDevice and CancelWipeDevice repeat a similar chain:
 * they search users by PIN and check the fetched device's PIN before acting on its device id. The
 * handler keeps no state between calls; each operation opens its own BlackberryServices from the
 * supplied credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using System.Reflection;
using BES5API.BAA;

namespace Mobile.Handler
{
    // This class is a wrapper for interaction with the Blackberry server. It will
    // allow the Managment Server to read and write information to a BES server.
    public class BES5Handler : IHandler
    {
        /// <summary>
        /// With one user per page, N users take N+1 findUsers calls in GetAllUsers; for example, 3
        /// users give three pages of one user each, then a final empty page that stops the loop.
        /// </summary>
        const int USER_PAGE_SIZE = 1;     // use this value when querying for backberry users in the AD

        #region IHandler Members

        /// <summary>
        /// Nothing to set up or release here: the handler holds no fields, and every operation
        /// builds its own BlackberryServices connection from the credentials it is handed.
        /// </summary>
        void IHandler.Initialize()
        {
        }

        void IHandler.Uninitialize()
        {

        }

        /// <summary>
        /// The name of the server that this instance of IHandler wraps.
        /// </summary>
        /// <value>The name.</value>
        ServerTypes IHandler.Name
        {
            // The same value, turned into text, is written into each Device's ServerType by
            // BlackberryUserToMobileDevice.
            get { return Mobile.Public.ServerTypes.BES; }
        }


        /// <summary>
        /// Current version of the binary containing this instance of IHandler
        /// </summary>
        /// <value>The version.</value>
        string IHandler.Version
        {
            // GetExecutingAssembly resolves to the assembly holding this class, so this reports
            // the handler's own version, not the version of the program that loaded it.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Accesses the defined server's AD and returns a list of users that have AD's that are defined on the server
        /// </summary>
        /// <param name="userDisplayName">Display Name to search for</param>
        /// <param name="blackberryService">Blackberry service to query</param>
        /// <returns>Status of the query</returns>
        private FindUsersResult FindUserInternal(BlackberryServices blackberryService, string userDisplayName, string locale, int pageSize, UserSearchResult lastResult)
        {
            // Builds a single BAS criteria entry that holds only the display name; paging is
            // driven by lastResult, which is null for the first page and the final element of the
            // previous page afterwards.
            UserSearchCriteria searchCriteria = new UserSearchCriteria();
            List<UserSearchCriteriaServiceAttributesType> list = new List<UserSearchCriteriaServiceAttributesType>();

            BASUserSearchCriteriaServiceAttributes baseServiceAttributes = new BASUserSearchCriteriaServiceAttributes();
            baseServiceAttributes.displayName = userDisplayName;
            list.Add(baseServiceAttributes);
            searchCriteria.userSearchCriteriaServiceAttributes = list.ToArray();

            findUsers queryObject = new findUsers();
            queryObject.lastResultElement = lastResult;
            queryObject.searchCriteria = searchCriteria;
            queryObject.pageSize = pageSize;
            queryObject.locale = locale;

            // Every request uses the same ascending display-name sort, so each page of a walk is
            // asked for in the same order as the page its lastResult came from.
            BASUserSearchResultSortByEnum sortBy = new BASUserSearchResultSortByEnum();        // sort criteria
            sortBy.@enum = BASUserSearchResultSortByEnumType.DisplayName;
            sortBy.enumSpecified = true;

            queryObject.sortBy = sortBy;
            queryObject.sortAscendingOrder = true;

            // There is no exception handling here: a failed service call propagates to GetAllUsers
            // and from there to the per-credential catch in QueryForDevices.
            findUsersResponse response = blackberryService.Core.findUsers(queryObject);

            // The whole result goes back, status included, and callers check findUsersReturnStatus
            // themselves.
            return response.returnValue;
        }

        /// <summary>
        /// This method calls find user as much as needed to get a list of all the users.
        /// find user returns pages of data, and we wnat to be able to gather the entire list so we do it.
        /// </summary>
        /// <param name="blackberryService">The blackberry service.</param>
        private List<UserSearchResult> GetAllUsers(BlackberryServices blackberryService)
        {
            List<UserSearchResult> userList = new List<UserSearchResult>();
            // The first page starts with a null cursor; the same display name argument and en_US
            // locale are reused on every later page.
            FindUsersResult response = FindUserInternal(blackberryService, "", "en_US", USER_PAGE_SIZE, null);

            // The walk stops at the first page that is not SUCCESS, has no result array, or is
            // empty, so a failure status midway returns the users gathered so far. An exception
            // from FindUserInternal escapes instead and discards the whole list.
            while ((response.findUsersReturnStatus.code == FindUsersReturnStatusEnumType.SUCCESS) &&
                   (response.userSearchResult != null) && (response.userSearchResult.Count() > 0))
            {
                foreach (UserSearchResult u in response.userSearchResult)
                {
                    userList.Add(u);
                }

                // The last user of this page becomes the cursor for the next request; with a page
                // size of 1 it is the only user on the page.
                UserSearchResult lastResult = response.userSearchResult[response.userSearchResult.Count()-1];
                response = FindUserInternal(blackberryService, "", "en_US", USER_PAGE_SIZE, lastResult);
            }

            return userList;
        }


        /// <summary>
        /// This helper method translates from a blackberry user to a Device.
        /// </summary>
        /// <param name="blackberryService">The blackberry service.</param>
        /// <param name="user">The user.</param>
        /// <returns>Device instance whose attributes are populated from the blackberry user.</returns>
        private Device BlackberryUserToMobileDevice(BlackberryServices blackberryService, UserSearchResult user)
        {
            // Stays null unless both BAS attributes and a device record are found, so null tells
            // the caller this user has no device to report.
            Device present = null;

            try
            {
                // A user's attributes come as one entry per service and are matched by exact
                // runtime type, so a derived type falls to the final else and is only logged. A
                // null attributes array throws on Length, and the outer catch then returns null.
                UserSearchResultServiceAttributesType[] attributes = user.userSearchResultServiceAttributes;
                BES5API.BAA.Device device = null;
                BASUserSearchResultServiceAttributesType baseAttributes = null;
                EmailExchangeUserSearchResultServiceAttributesType emailExchangeAttributes = null;

                for (int i = 0; i < attributes.Length; ++i)
                {
                    // Each BAS entry triggers a device lookup; if a user has several, the last one
                    // wins for both baseAttributes and device.
                    if (attributes[i].GetType().Equals(typeof(BASUserSearchResultServiceAttributes)))
                    {
                        baseAttributes = attributes[i] as BASUserSearchResultServiceAttributesType;
                        device = FindDeviceForUser(blackberryService, baseAttributes.userId);
                    }
                    else if (attributes[i].GetType().Equals(typeof(DispatcherUserSearchResultServiceAttributes)))
                    {
                        DispatcherUserSearchResultServiceAttributesType d = attributes[i] as DispatcherUserSearchResultServiceAttributesType;
                    }
                    else if (attributes[i].GetType().Equals(typeof(EmailExchangeUserSearchResultServiceAttributes)))
                    {
                        // Email attributes are kept for the merge after the loop; as with BAS, a
                        // later entry overwrites an earlier one.
                        emailExchangeAttributes = attributes[i] as EmailExchangeUserSearchResultServiceAttributesType;

                        if (emailExchangeAttributes.lastContactDateSpecified)
                        {
                            // Only logged here; the date is stored on the Device in the email
                            // block further down.
                            RollingLog.Log(emailExchangeAttributes.lastContactDate.ToString());
                        }
                    }
                    else
                    {
                        RollingLog.Log("\t attribute " + attributes[i].GetType().Name);
                    }
                }

                // user and device both present, make mobile device
                if ((baseAttributes != null) && (device != null))
                {
                    RollingLog.Log("BlackberryUserToMobileDevice got a device");
                    // The device record's hardware id is the Device constructor argument, turned
                    // into text.
                    present = new Device(device.hardwareId.ToString());
                    present.Ownership = DeviceOwnership.CorporateIndividual;
                    // ServerType is stored as the enum's name text, and Type and OperatingSystem
                    // are the same fixed values for every device this handler produces.
                    present.ServerType = ServerTypes.BES.ToString();

                    // hardcoded for this version  5
                    present.Type = Device.Types.BES;
                    present.OperatingSystem = Device.OperatingSystems.BlackBerry;

                    // The same fallback order holds for PIN, Model and PhoneNumber: a non-empty
                    // value on the device record wins, otherwise a non-empty BAS value, otherwise
                    // the property is left unset and a line is logged. Example: device.PIN empty
                    // and devicePIN set gives DeviceID = devicePIN. DeviceID is the value
                    // WipeDevice and CancelWipeDevice later search by and compare with the device
                    // record's PIN.
                    if ((null != device.PIN) && (device.PIN != string.Empty))
                    {
                        present.DeviceID = device.PIN;
                    }
                    else if ((null != baseAttributes.devicePIN) && (baseAttributes.devicePIN != string.Empty))
                    {
                        present.DeviceID = baseAttributes.devicePIN;
                    }
                    else
                    {
                        RollingLog.Log("BlackberryUserToMobileDevice failed to find PIN for device");
                    }

                    // Serial number, OS version and SIM id are copied without the empty checks
                    // used for the fallback fields, so null or empty values pass straight through.
                    present.IMEI = device.serialNumber;
                    present.OperatingSystemVersion = device.blackBerryVersion;

                    if ((null != device.blackBerryModel) && (device.blackBerryModel != string.Empty))
                    {
                        present.Model = device.blackBerryModel;
                    }
                    else if ((null != baseAttributes.deviceModel) && (baseAttributes.deviceModel != string.Empty))
                    {
                        present.Model = baseAttributes.deviceModel;
                    }
                    else
                    {
                        RollingLog.Log("BlackberryUserToMobileDevice failed to find Model for device");
                    }

                    if ((null != device.phoneNumber) && (device.phoneNumber != string.Empty))
                    {
                        present.PhoneNumber = device.phoneNumber;
                    }
                    else if ((null != baseAttributes.phoneNumber) && (baseAttributes.phoneNumber != string.Empty))
                    {
                        present.PhoneNumber = baseAttributes.phoneNumber;
                    }
                    else
                    {
                        RollingLog.Log("BlackberryUserToMobileDevice failed to find phone number for device");
                    }

                    present.SimID = device.SIMId;
                    // Carrier comes only from the BAS attributes; there is no device-record value
                    // to prefer.
                    present.Carrier = baseAttributes.carrier;

                    // The screen language is stored in its ToString text form and left unset when
                    // the record has none.
                    if (device.screenLanguage != null)
                        present.OperatingSystemLanguage = device.screenLanguage.ToString();
                }

                // fill out email info if this user has it
                if (null != emailExchangeAttributes)
                {
                    // Runs whenever email attributes were seen, independent of the device check
                    // above. An exception inside is logged by this inner catch, so a device
                    // already built is still returned.
                    try
                    {
                        present.SMTPAddress = emailExchangeAttributes.userEmailAddress;
                        if ((present.SMTPAddress != null) && (present.SMTPAddress != string.Empty))
                        {
                            present.Ownership = DeviceOwnership.CorporateIndividual;
                        }

                        // LastSyncTime is copied only when the service marks lastContactDate as
                        // specified, so an unset date never overwrites the Device's value.
                        if (emailExchangeAttributes.lastContactDateSpecified)
                        {
                            present.LastSyncTime = emailExchangeAttributes.lastContactDate;
                        }
                    }
                    catch (Exception ex)
                    {
                        RollingLog.Log("BlackberryUserToMobileDevice emailResultAttributes Exception {0}", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch returns whatever present holds: null if the failure came before
                // the Device was created, otherwise a Device with only the fields set up to that
                // point.
                RollingLog.Log("BlackberryUserToMobileDevice Exception {0}", ex.Message);
            }

            return present;
        }

        #region Helper debugging
        /// <summary>
        /// A debug aid that reflects over the object's public properties and logs each one's type
        /// name, name and current value, in the order GetProperties returns them.
        /// </summary>
        static private void OutputPropertiesToLog(object obj)
        {
            Type t = obj.GetType();
            foreach (PropertyInfo info in t.GetProperties())
            {
                RollingLog.Log("({0}) {1} = {2}", info.PropertyType.Name, info.Name, info.GetValue(obj, null));
            }
        }
        #endregion

        /// <summary>
        /// Helper method to find the Device object for a given user
        /// </summary>
        /// <param name="blackberryService"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        static private BES5API.BAA.Device FindDeviceForUser(BlackberryServices blackberryService, int userID)
        {
            // Returns null in every failure case (a thrown call, a null response or result, or a
            // result without a device), so callers need only one null check.
            BES5API.BAA.Device device = null;

            findDeviceForUserResponse response = null;
            findDeviceForUser queryObject = new findDeviceForUser();

            queryObject.userId = userID;
            queryObject.locale = "en_US";
            // Asks the server to load the device's service attributes as well, with the same en_US
            // locale the user searches use.
            queryObject.loadDeviceServiceAttributes = true;

            try
            {
                response = blackberryService.Core.findDeviceForUser(queryObject);
            }
            catch (Exception ex)
            {
                RollingLog.Log("FindDeviceForUser exception: {0}", ex.Message);
                response = null;
            }

            if ((response != null) && (response.returnValue != null))
            {
                device = response.returnValue.device;

                if (device != null)
                {
                    RollingLog.Log("Found a device");
                }
            }
            else
            {
                RollingLog.Log("findDeviceForUser returned an invalid response");
            }

            return device;
        }

        /// <summary>
        /// Helper method to output pending results calling findUsers. This is useful for debugging.
        /// </summary>
        /// <param name="response"></param>
        private void logResults(BlackberryServices blackberryService, findUsersResponse response)
        {
            // A debug dump of one findUsers response. For each user, every attribute's properties
            // are logged, followed by a summary line for each service. Nothing is returned or
            // changed.
            if ((response != null) && (response.returnValue != null) && (response.returnValue.userSearchResult != null))
            {
                RollingLog.Log("logResult\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\");

                for (int i = 0; i < response.returnValue.userSearchResult.Length; ++i)
                {
                    UserSearchResult user = response.returnValue.userSearchResult[i];
                    UserSearchResultServiceAttributesType[] attributes = user.userSearchResultServiceAttributes;

                    for (int j = 0; j < attributes.Length; ++j)
                    {
                        // Each attribute is first dumped in full through OutputPropertiesToLog,
                        // then matched by exact runtime type for a shorter summary.
                        RollingLog.Log("{0}............................", attributes[j].GetType().ToString());
                        OutputPropertiesToLog(attributes[j]);
                        RollingLog.Log("............................");
                        if (attributes[j].GetType().Equals(typeof(BASUserSearchResultServiceAttributes)))
                        {
                            BASUserSearchResultServiceAttributesType b = attributes[j] as BASUserSearchResultServiceAttributesType;

                            RollingLog.Log("\tName:{0}, {1}, {2}", b.displayName, b.basUserId, b.userId);

                            // found a base object. Search for device for this user object
                            BES5API.BAA.Device device = FindDeviceForUser(blackberryService, b.userId);
                        }
                        else if (attributes[j].GetType().Equals(typeof(DispatcherUserSearchResultServiceAttributes)))
                        {
                            DispatcherUserSearchResultServiceAttributesType d = attributes[j] as DispatcherUserSearchResultServiceAttributesType;
                            RollingLog.Log("\tDispatcher service instance name:" + d.dispatcherServiceInstanceName);
                        }
                        else if (attributes[j].GetType().Equals(typeof(EmailExchangeUserSearchResultServiceAttributes)))
                        {
                            EmailExchangeUserSearchResultServiceAttributesType e = attributes[j] as EmailExchangeUserSearchResultServiceAttributesType;
                            RollingLog.Log(string.Format("\tEmail Server[{0}]; email address [{1}]; User State [{2}]:", e.mailServerName, e.userEmailAddress, e.userState));

                            if (e.lastContactDateSpecified)
                            {
                                RollingLog.Log(e.lastContactDate.ToString());
                            }
                        }
                        else
                        {
                            RollingLog.Log("\t attribute " + attributes[j].GetType().Name);
                        }
                    }
                    // An empty log line separates one user's attributes from the next user's.
                    RollingLog.Log("");
                }

                RollingLog.Log("\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\");
            }

        }

        /// <summary>
        /// Queries for devices.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="presentDevices">The present devices.</param>
        void IHandler.QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices)
        {
            // data.Creds is read before the loop, so a null array throws here and reaches the
            // caller, while an empty array yields an empty result.
            RollingLog.Log("BES5Handler:QueryForDevices got {0} creds", data.Creds.Length);

            List<Device> present = new List<Device>();

            foreach (Credentials creds in data.Creds)
            {
                // The outer try isolates servers: a connection or paging failure is logged with
                // its domain, and the loop moves on to the next credential while keeping devices
                // already collected from earlier ones.
                try
                {
                    // Each credential's Domain is both the server to connect to and, below, the
                    // ManagmentServer stamped on every device found there.
                    BlackberryServices blackberryService = new BlackberryServices(creds.Domain, creds);
                    List<UserSearchResult> users = GetAllUsers(blackberryService);


                    if (users != null)
                    {
                        foreach (UserSearchResult user in users)
                        {
                            // The inner try isolates users, so one bad record is logged and
                            // skipped without dropping the rest of this server's users.
                            try
                            {
                                Device device = BlackberryUserToMobileDevice(blackberryService, user);

                                // Users without a device come back as null and are left out of the
                                // result.
                                if (device != null)
                                {
                                    RollingLog.Log("BES5Handler:QueryForDevices adding device for {0}", device.SMTPAddress);
                                    device.ManagmentServer = creds.Domain;
                                    present.Add(device);
                                }
                            }
                            catch (Exception ex)
                            {
                                RollingLog.Log("BES5Handler:QueryForDevices Exception processing users {0}", ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RollingLog.Log("BES5Handler:QueryForDevices Exception processing {0}:{1}", creds.Domain, ex.Message);
                }
            }


            // Devices from all servers end up in one array, ordered by credential and then by the
            // display-name order of each server's user pages.
            presentDevices = present.ToArray();
        }

        /// <summary>
        /// Queries for users.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="users">The users.</param>
        void IHandler.QueryForUsers(GetUsersCommandData data, out IEnumerable<Public.User> users)
        {
            throw new NotImplementedException("BES5Handler.QueryForUsers is not implemented.");
        }

        /// <summary>
        /// Queries for groups.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="groups">The groups.</param>
        void IHandler.QueryForGroups(GetGroupsCommandData data, out IEnumerable<Public.ADEntry> groups)
        {
            throw new NotImplementedException("BES5Handler.QueryForGroups is not implemented.");
        }

        /// <summary>
        /// Wipes the device.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        Device IHandler.WipeDevice(WipeDeviceCommandData data)
        {
            RollingLog.Log("BES5Handler:WipeDevice");
            // Device is a reference type, so the object passed in is the one updated and returned.
            // No exceptions are caught in this method, so a failed connect, search or wipe call
            // reaches the caller.
            Device returnDevice = data.DeviceToWipe;

            // ok get resourceID
            BlackberryServices blackberryService = new BlackberryServices(data.Creds.Domain, data.Creds);

            // Searches users by the PIN stored in DeviceID, with the same sort and locale as
            // FindUserInternal but with no cursor and a page size of 1.
            UserSearchCriteria searchCriteria = new UserSearchCriteria();
            List<UserSearchCriteriaServiceAttributesType> list = new List<UserSearchCriteriaServiceAttributesType>();

            // set up criteria
            BASUserSearchCriteriaServiceAttributes baseServiceAttributes = new BASUserSearchCriteriaServiceAttributes();
            baseServiceAttributes.devicePIN = data.DeviceToWipe.DeviceID;
            list.Add(baseServiceAttributes);
            searchCriteria.userSearchCriteriaServiceAttributes = list.ToArray();

            findUsers queryObject = new findUsers();
            queryObject.searchCriteria = searchCriteria;
            queryObject.pageSize = 1;
            queryObject.locale = "en_US";

            BASUserSearchResultSortByEnum sortBy = new BASUserSearchResultSortByEnum();        // sort criteria
            sortBy.@enum = BASUserSearchResultSortByEnumType.DisplayName;
            sortBy.enumSpecified = true;

            queryObject.sortBy = sortBy;
            queryObject.sortAscendingOrder = true;

            findUsersResponse response = blackberryService.Core.findUsers(queryObject);
            FindUsersResult r = response.returnValue;

            // ok we have a response, find ResourceID (userID)
            if ((r.findUsersReturnStatus.code == FindUsersReturnStatusEnumType.SUCCESS) &&
                  (r.userSearchResult != null) && (r.userSearchResult.Count() == 1))
            {
                // Reached only when the search succeeded with exactly one user; zero users or a
                // non-SUCCESS status skip everything and return the device unchanged.
                RollingLog.Log("BES5Handler:WipeDevice found user for device");

                UserSearchResult user = r.userSearchResult[0];

                // Created before the lookup, but only filled in and sent once the device has been
                // confirmed below.
                killHandheld kh = new killHandheld();

                // go through the services trying to find the BAS user. we use this to find the Device, which has
                // the storage to the resourceID.
                UserSearchResultServiceAttributesType[] attributes = user.userSearchResultServiceAttributes;
                BASUserSearchResultServiceAttributesType baseAttributes = null;
                BES5API.BAA.Device device = null;

                // The loop stops at the first BAS entry, unlike BlackberryUserToMobileDevice,
                // which keeps the last. That entry supplies both the userId for the device lookup
                // and the deviceId for the wipe.
                for (int i = 0; (i < attributes.Length) && (baseAttributes == null); ++i)
                {
                    if (attributes[i].GetType().Equals(typeof(BASUserSearchResultServiceAttributes)))
                    {
                        baseAttributes = attributes[i] as BASUserSearchResultServiceAttributesType;

                        RollingLog.Log("BES5Handler:WipeDevice found device {0} for user", baseAttributes.deviceId);

                        if (baseAttributes != null)
                        {
                            device = FindDeviceForUser(blackberryService, baseAttributes.userId);
                        }
                    }
                }

                // did we find the resourceID?
                if ((device != null) && (baseAttributes != null) &&
                    (string.Compare(data.DeviceToWipe.DeviceID, device.PIN) == 0))
                {
                    // The wipe goes ahead only when the device record's PIN equals the requested
                    // DeviceID under string.Compare, which is case-sensitive and culture-aware; a
                    // mismatch returns the device unchanged. The id sent is the BAS deviceId, not
                    // the PIN.
                    kh.deviceId = baseAttributes.deviceId;
                    kh.delayTime = 0;
                    kh.userOverride = false;

                    RollingLog.Log("BES5Handler:WipeDevice calling killHandheld");
                    killHandheldResponse killResponse = blackberryService.Core.killHandheld(kh);

                    KillHandheldResult killResult = killResponse.returnValue;

                    // A non-SUCCESS status is only logged, and WipeState is left as it came in.
                    if (killResult.killHandheldReturnStatus.code != KillHandheldReturnStatusEnumType.SUCCESS)
                    {
                        RollingLog.Log("BES5Handler:WipeDevice killHandheld failed with code {0}", killResult.killHandheldReturnStatus.code);
                    }
                    else
                    {
                        //
                        // at this point you should monitor IsKillHandheldPending until it terminates.
                        returnDevice.WipeState = DeviceWipeState.PendingWipe;
                        // The request time is local time, from DateTime.Now.
                        returnDevice.WipeRequestTime = DateTime.Now;

                        // Polls isKillHandheldPending for the same deviceId at most five times,
                        // with no delay between calls. The counter is tested before it is
                        // incremented, so values 0 through 4 pass.
                        isKillHandheldPending isPendingObject = new isKillHandheldPending();
                        isPendingObject.deviceId = baseAttributes.deviceId;
                        bool isPending = true;
                        int isPendingRetryCount = 0;

                        while (isPending && (isPendingRetryCount++ < 5))
                        {
                            isKillHandheldPendingResponse pr = blackberryService.Core.isKillHandheldPending(isPendingObject);
                            IsKillHandheldPendingResult ipr = pr.returnValue;
                            bool isPendingValue = ipr.killHandheldPending;
                            IsKillHandheldPendingReturnStatus ipr2 = ipr.isKillHandheldPendingReturnStatus;

                            // A poll that reports the wipe is no longer pending, with a code other than
                            // FAILURE, sets WipeState to Wiped and Ownership to Corporate and ends the
                            // polling; any other answer leaves the Pending state set above.
                            if (!ipr.killHandheldPending && (ipr2.code != IsKillHandheldPendingReturnStatusEnumType.FAILURE))
                            {
                                RollingLog.Log("BES5Handler:WipeDevice device has been wiped");
                                isPending = false;

                                returnDevice.WipeState = DeviceWipeState.Wiped;
                                returnDevice.Ownership = DeviceOwnership.Corporate;
                            }
                        }

                        // Logged once polling ends, whatever the polls reported.
                        RollingLog.Log("BES5Handler:WipeDevice killHandheld returned SUCCESS");
                    }
                }
            }

            return returnDevice;
        }

        /// <summary>
        /// Cancels the wipe device.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        Device IHandler.CancelWipeDevice(WipeDeviceCommandData data)
        {
            RollingLog.Log("BES5Handler:CancelWipeDevice");
            // As in WipeDevice, the caller's Device object is updated and returned. Unlike there,
            // a null device or DeviceID is logged and returned untouched before any connection is
            // made.
            Device returnDevice = data.DeviceToWipe;

            if ((null != data.DeviceToWipe) && (data.DeviceToWipe.DeviceID != null))
            {
                BlackberryServices blackberryService = new BlackberryServices(data.Creds.Domain, data.Creds);

                // The lookup matches WipeDevice step by step: search by PIN with page size 1,
                // require exactly one user with a SUCCESS status, take the first BAS entry, fetch
                // its device and compare PINs.
                UserSearchCriteria searchCriteria = new UserSearchCriteria();
                List<UserSearchCriteriaServiceAttributesType> list = new List<UserSearchCriteriaServiceAttributesType>();

                // set up criteria
                BASUserSearchCriteriaServiceAttributes baseServiceAttributes = new BASUserSearchCriteriaServiceAttributes();
                baseServiceAttributes.devicePIN = data.DeviceToWipe.DeviceID;
                list.Add(baseServiceAttributes);

                searchCriteria.userSearchCriteriaServiceAttributes = list.ToArray();

                findUsers queryObject = new findUsers();
                queryObject.searchCriteria = searchCriteria;
                queryObject.pageSize = 1;
                queryObject.locale = "en_US";

                BASUserSearchResultSortByEnum sortBy = new BASUserSearchResultSortByEnum();        // sort criteria
                sortBy.@enum = BASUserSearchResultSortByEnumType.DisplayName;
                sortBy.enumSpecified = true;

                queryObject.sortBy = sortBy;
                queryObject.sortAscendingOrder = true;

                findUsersResponse response = blackberryService.Core.findUsers(queryObject);
                FindUsersResult r = response.returnValue;

                // ok we have a response, find ResourceID (userID), if the blackberry user exists
                if ((r.findUsersReturnStatus.code == FindUsersReturnStatusEnumType.SUCCESS) &&
                      (r.userSearchResult != null) && (r.userSearchResult.Count() == 1))
                {
                    RollingLog.Log("BES5Handler:CancelWipeDevice found user for device");

                    UserSearchResult user = r.userSearchResult[0];

                    // go through the services trying to find the BAS user. we use this to find the Device, which has
                    // the storage to the resourceID.
                    UserSearchResultServiceAttributesType[] attributes = user.userSearchResultServiceAttributes;
                    BASUserSearchResultServiceAttributesType baseAttributes = null;
                    BES5API.BAA.Device device = null;

                    for (int i = 0; (i < attributes.Length) && (baseAttributes == null); ++i)
                    {
                        if (attributes[i].GetType().Equals(typeof(BASUserSearchResultServiceAttributes)))
                        {
                            baseAttributes = attributes[i] as BASUserSearchResultServiceAttributesType;
                            RollingLog.Log("BES5Handler:CancelWipeDevice found device {0} for user", baseAttributes.deviceId);

                            // make sure we don't exception
                            if (baseAttributes != null)
                            {
                                RollingLog.Log("BES5Handler:CancelWipeDevice calling FindDeviceForUser");
                                device = FindDeviceForUser(blackberryService, baseAttributes.userId);
                                RollingLog.Log("BES5Handler:CancelWipeDevice done calling FindDeviceForUser");
                            }
                        }
                    }

                    // did we find the resourceID?
                    if ((device != null) && (baseAttributes != null) &&
                        (string.Compare(data.DeviceToWipe.DeviceID, device.PIN) == 0))
                    {
                        // Cancels by the BAS deviceId, the same id WipeDevice passes to
                        // killHandheld and isKillHandheldPending.
                        cancelKillHandheld cancelObject = new cancelKillHandheld();
                        cancelObject.deviceId = baseAttributes.deviceId;

                        cancelKillHandheldResponse cancelResponse = blackberryService.Core.cancelKillHandheld(cancelObject);

                        CancelKillHandheldResult killResult = cancelResponse.returnValue;

                        if (killResult.cancelKillHandheldReturnStatus.code != CancelKillHandheldReturnStatusEnumType.SUCCESS)
                        {
                            RollingLog.Log("BES5Handler:CancelWipeDevice cancelKillHandheld failed with code {0}", killResult.cancelKillHandheldReturnStatus.code);

                            // Any failure code other than INVALID_VALUE sets Ownership to
                            // Corporate and leaves WipeState as it was; INVALID_VALUE changes
                            // nothing on the device.
                            if (killResult.cancelKillHandheldReturnStatus.code != CancelKillHandheldReturnStatusEnumType.INVALID_VALUE)
                            {
                                returnDevice.Ownership = DeviceOwnership.Corporate;
                            }
                        }
                        else
                        {
                            // Success resets WipeState to Normal, while Ownership and
                            // WipeRequestTime keep their earlier values.
                            returnDevice.WipeState = DeviceWipeState.None;

                            RollingLog.Log("BES5Handler:CancelWipeDevice killHandheld returned SUCCESS");
                        }
                    }
                }

            }
            else
            {
                RollingLog.Log("BES5Handler:CancelWipeDevice ERROR invalid device");
            }

            return returnDevice;

        }


        #endregion

    }
}
