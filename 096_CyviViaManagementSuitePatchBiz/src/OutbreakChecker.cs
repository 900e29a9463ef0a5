/*
 * Runs a background thread that watches for bursts of antivirus events and raises an alert when
 * one threat is reported by many computers. Callers report events through HadAnAVEvent and
 * KeepAlive, which stamp times in fields that the worker thread reads every five seconds. Once
 * outbreak alerts are enabled in the shared static mask, a pending burst is checked either 15
 * minutes after its first event or after 2 quiet minutes. Each check queries PatchHistory for
 * threats seen on enough distinct computers in the configured window. PatchAuditTrail keeps one
 * record per threat, and that record both records the alert and suppresses repeats within the
 * alert interval.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using System.Threading;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class OutbreakChecker
	{
		// Variables
        public const string AV_ALERT_INTERVAL = "AVAlertInterval";
        public const string AV_INCLUDE_RISKYPROGRAMS = "AVIncludeRiskyPrograms";
		public const string AV_OUTBREAK_COMP_COUNT = "AvOutbreakComputerCount";
		public const string AV_OUTBREAK_FOUND_HOURS = "AvOutbreakFoundHours";
		/// <summary>
		/// Default minimum number of distinct computers, used when the setting named by
		/// AV_OUTBREAK_COMP_COUNT is absent.
		/// </summary>
		public const int AV_MIN_COMPUTER_COUNTS = 50;

		/// <summary>
		/// Written by Quit on the caller's thread and polled once a second by the worker.
		/// </summary>
		bool ShouldQuit = false;
        /// <summary>
        /// Static, so one mask is shared by every instance. Until SetAVAlertMask is called it is
        /// zero, and no outbreak check ever runs.
        /// </summary>
        static PatchSources.AVAlertMask _avMask;
        /// <summary>
        /// MinValue means no events are pending. HadAnAVEvent sets this on the first event of a
        /// burst, and CheckForOutbreaks clears it.
        /// </summary>
        private DateTime _firstAVEventSinceChecked = DateTime.MinValue;
        /// <summary>
        /// Refreshed by KeepAlive and by HadAnAVEvent. Together with the field above, it decides
        /// when a quiet period has lasted long enough to check.
        /// </summary>
        private DateTime _lastKeepAlive = DateTime.Now;
        private DateTime _lastAlerted = DateTime.MinValue;

		Thread fThread;

		public OutbreakChecker()
		{
			fThread = new Thread(new ThreadStart(OutbreakCheckerThread));
			// The connection setup for the new thread happens before Start, because the worker
			// opens database connections as soon as it checks.
			DB.CopyConnectionString(fThread);
			fThread.Name = "OutbreakCheckerThread";
			fThread.Start(); 
		}

		/// <summary>
		/// The worker looks at the flag only once a second, so within the 100 ms wait it may not
		/// have exited, and Abort then ends it.
		/// </summary>
		public void Quit()
		{
            ShouldQuit = true;

            // Give the thread time to quit of its own accord, then abort.
            Thread.Sleep(100);
            fThread.Abort();
		}

        public void KeepAlive()
        {
            _lastKeepAlive = DateTime.Now;
        }

		/// <summary>
		/// Each pass sleeps five one-second steps, so a quit request is noticed within about a
		/// second and checks happen at most every five seconds.
		/// </summary>
		void OutbreakCheckerThread()
		{
			while (true)
			{
                for (int i = 0; i < 5; i++)
                {
                    if (ShouldQuit)
                        return;
                    Thread.Sleep(1000);
                }

                // We're handling some AV events, but may not yet have gotten the whole batch
                if (_firstAVEventSinceChecked != DateTime.MinValue)
                {
                    // Are outbreak alerts enabled?
                    if ((_avMask & PatchSources.AVAlertMask.VirusOutbreak) != 0)
                    {
                        // If we're checking for an outbreak, and it's been 15 minutes since our first virus event in this series of events,
                        // check for an outbreak now, just in case we don't have any virus events in the next few minutes
                        if (DateTime.Now - _firstAVEventSinceChecked > new TimeSpan(0, 0, 15, 0, 0))
                        {
                            // For example, with events arriving every minute from 10:00, this
                            // branch fires on the first pass after 10:15, even though the stream
                            // has not gone quiet.
                            RollingLog.Log("OutbreakCheckerThread: It's been more than 15 minutes since our first AV event. Checking for outbreak...");
                            CheckForOutbreaks();
                        }
                        // If we're checking for an outbreak, and it's been awhile since our web service was contacted keepalive,
                        else if (DateTime.Now - _lastKeepAlive > new TimeSpan(0, 2, 0))
                        {
                            // For example, if events arrive at 10:00 and 10:01 and then stop, this
                            // branch fires shortly after 10:03.
                            RollingLog.Log("OutbreakCheckerThread: It's been more than 2 minutes since we got a web service request.");
                            CheckForOutbreaks();
                        }
                    }
                }
			}
		}


        /// <summary>
        /// Gets a table of AV outbreaks.
        /// </summary>
        /// <param name="minCoumputerCounts"></param>
        /// <param name="foundHours"></param>
        /// <returns></returns>
        public DataTable GetOutbreakInfo(int minCoumputerCounts, int foundHours)
        {
            // The query counts distinct computers per threat name for history rows of one fixed
            // type and set of action codes within the window. Only threats at or above the minimum
            // count are kept.
            DataTable table = null;

            String sql = "	SELECT a.Patch, " +
                                    "COUNT(DISTINCT (a.Computer_Idn)) as VirusCount " +
                            "FROM PatchHistory a " +
                            "WHERE a.Type = 80 AND a.ActionCode in (10, 12, 13, 14, 15, 16, 17, 19, 20, 21, 22) " +
                                    "AND a.ActionDate >= ? AND a.ActionDate < ? {0} " +
                            "GROUP BY a.patch " +
                            "HAVING COUNT(DISTINCT (a.computer_idn)) >= {1}";

            using (CyviViaDatabase db = DB.GetFresh())
            {
                // The window is taken from the database clock rather than the local one. For
                // example, with a foundHours of 10 and a database time of 14:00, rows from 04:00
                // up to just before 14:00 are counted.
                DateTime foundDate = db.GetDate().AddHours(-1 * foundHours);
                DateTime endDate = db.GetDate();
                ArrayList args = new ArrayList();
                args.Add(foundDate);
                args.Add(endDate);

                // If we're excluding risky programs from the alert, add that to the sql
                string alertFilter = string.Empty;
                // With the default setting of 0, names starting with "not-a-virus:" are excluded.
                // Only a value of 1 includes them. The pattern is added to args after the two
                // dates, which matches the order of the ? marks.
                if (PatchSettings.GetIntValue(OutbreakChecker.AV_INCLUDE_RISKYPROGRAMS, 0) != 1)
                {
                    alertFilter = "AND a.patch NOT LIKE ?";
                    args.Add("not-a-virus:%");
                }

                // The minimum count is formatted into the HAVING clause as text, and only the
                // filter and the dates are bound as parameters.
                sql = String.Format(sql, alertFilter, minCoumputerCounts);
                table = db.ExecuteDataTableP(sql, args.ToArray());
            }
            return table;
        }

        /// <summary>
        /// Checks the database for virus or macro trending anomolies and raises alerts for such.
        /// </summary>
        void CheckForOutbreaks ()
		{
            // Both stamps are cleared first, so the worker stays idle until HadAnAVEvent starts a
            // new burst, even if the query below fails.
            _firstAVEventSinceChecked = DateTime.MinValue;
            _lastKeepAlive = DateTime.MinValue;

            // The defaults are 1800 seconds between repeat alerts, 50 computers and a 10-hour
            // window.
            int alertInterval = PatchSettings.GetIntValue(AV_ALERT_INTERVAL, 30 * 60);          // seconds
            int minCoumputerCounts = PatchSettings.GetIntValue(AV_OUTBREAK_COMP_COUNT, AV_MIN_COMPUTER_COUNTS);  // computers
            int foundHours = PatchSettings.GetIntValue(AV_OUTBREAK_FOUND_HOURS, 10);            // hours

            RollingLog.Log(String.Format("alert interval: {0} seconds, min computer counts: {1}, found in: {2} hours", alertInterval, minCoumputerCounts, foundHours));

            // Find anomolies in the DB
            DataTable table = GetOutbreakInfo(minCoumputerCounts, foundHours);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Each row is one threat name with its distinct computer count, and each
                    // threat is either suppressed or alerted on its own.
                    int virusCount = Convert.ToInt32(row["VirusCount"]);
                    string Patch = row["Patch"].ToString();

                    // don't send more alerts than necessary
                    if (AlreadySentAnAlert(Patch, alertInterval))
                        RollingLog.Log(String.Format("CheckForOutbreaks: Already sent an alert for {0}", Patch));

                    else
                        SendAVOutbreakAlert(Patch, virusCount, foundHours);
                }
            }
		}

        /// <summary>
        /// Adds AV outbreak data to the PatchAuditTrail table. If data exists already for this type and message,
        /// it will update the event date instead.
        /// </summary>
        /// <param name="virus">the virus to search and update for</param>
        /// <param name="datetime">the event date</param>
        public static void AddAVOutbreakData(string virus, DateTime datetime)
        {
            // At most one audit row per threat name is maintained. The first call inserts it, and
            // later calls only move the EventDate of the first row found.
            DataTable table = GetAVOutbreakData(virus);

            // if it's a new virus, add it
            if (table == null || table.Rows.Count == 0)
            {
                RollingLog.Log(string.Format("AddAVOutbreakData: Adding a record in PatchAuditTrail: virus = {0}, datetime = {1}", virus, datetime.ToString()));
                new PatchAuditTrail(
                    PatchAuditTrail.EventTypeEnum.AVOutbreak,
                    true,
                    0,
                    0,
                    datetime,
                    virus)
                    .Save();
            }
                // else, just update the date
            else
            {
                int patchAuditTrail_Idn;
                try
                {
                    // If the key cannot be converted, the error is logged and the date is left
                    // unchanged, so suppression keeps using the old date.
                    patchAuditTrail_Idn = Convert.ToInt32(table.Rows[0]["PatchAuditTrail_Idn"]);
                }
                catch (Exception e)
                {
                    RollingLog.Log(e.ToString());
                    RollingLog.Log(string.Format("AddAVOutbreakData: Failed to convert PatchAuditTrail_Idn data to integer, not updating EventDate for Message = {0}", virus));
                    return;
                }
                UpdateAVOutbreakData(patchAuditTrail_Idn, datetime);
                RollingLog.Log(string.Format("AddAVOutbreakData: Updated the record of PatchAuditTrail_Idn = {0}, Message = {1}, EventDate = {2}", patchAuditTrail_Idn, virus, datetime.ToString()));
            }
        }

        /// <summary>
        /// Gets the performed action on the virus in PatchAuDitTrail
        /// </summary>
        /// <param name="virus">the virus to get data for</param>
        /// <returns>a datatable of outbreak event actions. Returns nothing if there are none.</returns>
        public static DataTable GetAVOutbreakData(string virus)
        {
            DataTable table;
            using (CyviViaDatabase db = DB.GetFresh())
            {
                // Matches on the AVOutbreak event type and the exact threat name stored as the
                // message.
                string sql = "SELECT PatchAuditTrail_Idn, Message, EventDate FROM PatchAuditTrail WHERE EventType = ? AND Message = ?";
                table = db.ExecuteDataTableP(sql, (int)PatchAuditTrail.EventTypeEnum.AVOutbreak, virus);
            }
            return table;
        }

        /// <summary>
        /// Updates the date for a record based on the passed in patchAuditTrail_Idn
        /// </summary>
        /// <param name="patchAuditTrail_Idn">the pk of the event</param>
        /// <param name="datetime">the new date for the event</param>
        private static void UpdateAVOutbreakData(int patchAuditTrail_Idn, DateTime datetime)
        {
            using (CyviViaDatabase db = DB.GetFresh())
            {
                // The date is turned into SQL text through PrepToString and embedded in the
                // statement instead of being bound as a parameter.
                string sql = String.Format(@"
								UPDATE PatchAuditTrail
								SET EventDate = {0} 
								WHERE PatchAuditTrail_Idn = {1}", db.PrepToString(datetime), patchAuditTrail_Idn);

                db.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Returns true if we've sent an alert for this virus recently.
        /// </summary>
		bool AlreadySentAnAlert (string virus, int alertInterval)
		{
            DataTable table = GetAVOutbreakData(virus);
            if (table == null || table.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                // Only the first row's date is used. For example, with an interval of 1800
                // seconds, a recorded time of 13:50 and a current time of 14:10, the 20 minutes
                // elapsed are less than 30, so the alert is suppressed. The comparison uses the
                // local clock, while the outbreak window in GetOutbreakInfo uses the database
                // clock.
                DateTime EventDate = DateTime.Parse(table.Rows[0]["EventDate"].ToString());
                TimeSpan allowableInterval = TimeSpan.FromSeconds(alertInterval);

                return (((DateTime.Now - EventDate) < allowableInterval));
            }
		}

        /// <summary>
        /// Emits an AV outbreak alert.
        /// </summary>
		void SendAVOutbreakAlert (string virus, int virusCount, int foundHours)
		{
			try
			{
                // The audit row is written before the alert is raised. If raising fails, the row
                // still exists and suppresses repeats for the alert interval. Failures are only
                // logged.
                AddAVOutbreakData(virus, DateTime.Now);
                String desc = String.Format(PatchResources.GetString("Alert.AVOutbreakOccurred"), virus, virusCount, foundHours);

                RollingLog.Log(String.Format("SendAVOutbreakAlert: Sending an outbreak alert: {0}", desc));
				Alert alert = new Alert("internal.dalsalor.LDAV.VirusOutBreakDetected");
				alert.AddPair("VirusType", virus);
				alert.AddPair("VirusCount", virusCount.ToString());
                alert.AddPair("FoundHours", foundHours.ToString());
				alert.RaiseAlert();
			}
			catch (Exception e)
			{
                RollingLog.Log(e.ToString());
			}
		}

		/// <summary>
		/// Only the first event of a burst sets the start time, so later events extend the
		/// quiet-period timer but not the 15-minute limit.
		/// </summary>
		public void HadAnAVEvent()
		{
			if (_firstAVEventSinceChecked == DateTime.MinValue)
				_firstAVEventSinceChecked = DateTime.Now;
            KeepAlive();
		}

        /// <summary>
        /// Setting a mask without the VirusOutbreak flag turns off all outbreak checks for every
        /// instance.
        /// </summary>
        public static void SetAVAlertMask(PatchSources.AVAlertMask avMask)
        {
            _avMask = avMask;
        }
    
    }
}
