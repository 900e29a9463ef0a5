/*
 * Holds one feedback record as a UTC time and a Base64 device token, built from the raw bytes read
 * off the gateway. The parameterless constructor gives the default DateTime and an empty token.
 */
using System;

namespace Selmelin.APNSService
{
    public class FeedbackElement
    {
        #region constructors
        public FeedbackElement()
        {
            this.timestamp = new DateTime();
            this.devicetoken = string.Empty;
        }

        public FeedbackElement(byte[] datedata, byte[] tokendata)
        {
            // Expects datedata already in machine byte order, as FeedbackWorker reverses it first.
            // The value counts seconds since the Unix epoch, so 60 yields one minute past the
            // epoch in UTC.
            int ibDate = BitConverter.ToInt32(datedata, 0);
            this.timestamp = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(ibDate);
            this.devicetoken = Convert.ToBase64String(tokendata);
        }
        #endregion

        #region private fields
        private DateTime timestamp;

        private string devicetoken;
        #endregion

        #region public properties

        public DateTime Timestamp
        {
            get { return this.timestamp; }
        }

        public string DeviceToken
        {
            get { return this.devicetoken; }
        }
        #endregion
    }
}
