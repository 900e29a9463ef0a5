/*
 * Holds an inclusive range of dotted IPv4 addresses and compares ranges through the padded form
 * from IpAddressString.Pad, using string comparison. Start and End keep the text as given. DBStart
 * and DBEnd validate and pad on read and unpad on write. Overlaps, Contains, Merge and Validate
 * all go through the DB properties, so an invalid address throws IPAddressInvalid from any of
 * them.
 */
using System;
using System.Xml.Serialization;

using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class IPAddressRange
    {
        protected string _start = "";
        protected string _end = "";

        public string Start
        {
            get { return this._start; }
            set { this._start = value; }
        }
        public string End
        {
            get { return this._end; }
            set { this._end = value; }
        }

        internal string DBStart
        {
            get { return this.DatabaseIPAddress(this._start); }
            set { this._start = CyviVia.ManagementSuite.Database.IpAddressString.Unpad(value); }
        }
        internal string DBEnd
        {
            get { return this.DatabaseIPAddress(this._end); }
            set { this._end = CyviVia.ManagementSuite.Database.IpAddressString.Unpad(value); }
        }

        protected string DatabaseIPAddress(string ipAddress)
        {
            if (null == ipAddress || 0 == ipAddress.Length)
            {
                throw new IPAddressInvalid();
            }

            // Exactly four dot-separated parts are required, and each must parse as an integer
            // from 0 to 255.
            string[] ipAddressParts = ipAddress.Split('.');
            if (null == ipAddressParts || 4 != ipAddressParts.Length)
            {
                throw new IPAddressInvalid();
            }

            foreach (string ipAddressPart in ipAddressParts)
            {
                // A non-numeric part throws from Convert.ToInt32, not as IPAddressInvalid.
                int addressPart = Convert.ToInt32(ipAddressPart);
                if (0 > addressPart || 255 < addressPart)
                {
                    throw new IPAddressInvalid();
                }
            }

            return CyviVia.ManagementSuite.Database.IpAddressString.Pad(ipAddress);
        }

        public IPAddressRange()
        {
        }
        public IPAddressRange(string start, string end)
        {
            this.Start = start;
            this.End = end;
        }

        public bool Overlaps(IPAddressRange range)
        {
            if (String.Compare(this.DBEnd, range.DBStart) < 0 || String.Compare(this.DBStart, range.DBEnd) > 0)
            {
                return false;
            }

            return true;
        }

        public bool Contains(string address)
        {
            if (string.Compare(this.DBEnd, address) < 0 || String.Compare(this.DBStart, address) > 0)
            {
                return false;
            }

            return true;
        }

        public IPAddressRange Merge(IPAddressRange range)
        {
            // Returns a new range and leaves both inputs unchanged. It keeps the original text of
            // whichever start is lower and whichever end is higher.
            IPAddressRange mergedRange = new IPAddressRange(this.Start, this.End);
            if (String.Compare(range.DBStart, this.DBStart) < 0)
            {
                mergedRange.Start = range.Start;
            }
            if (String.Compare(range.DBEnd, this.DBEnd) > 0)
            {
                mergedRange.End = range.End;
            }

            return mergedRange;
        }

        public void Validate()
        {
            // A range whose start equals its end is valid; only a start beyond the end throws.
            if (String.Compare(this.DBStart, this.DBEnd) > 0)
            {
                throw new IPAddressRangeInvalid();
            }
        }
    }
}
