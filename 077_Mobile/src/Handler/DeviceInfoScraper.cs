/*
 * Picks a device pattern for a discovered device by testing its raw fields against the regular
 * expressions of each loaded definition. The definitions are read from an XML file when the object
 * is built, and IdentifyDevice scans them in file order. The first definition with no failing
 * pattern is returned, so more specific entries must come before general ones.
 */
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Mobile.Public;
using System;
using System.Text.RegularExpressions;

namespace Mobile.Handler
{
    public class DeviceInfoScraper
    {
        public const string DefaultDefinitionsFileName = "Mobile.DeviceDefinitions.xml";

       /// <summary>
       /// Filled once by the constructor and only read afterwards.
       /// </summary>
       private List<DeviceDefinition> _deviceDefinitions;

       public DeviceInfoScraper(string pathToDeviceDefinitions)
       {
            XmlSerializer serializer = new XmlSerializer(typeof(List<DeviceDefinition>));
            using (StreamReader fsIn = File.OpenText(pathToDeviceDefinitions))
            {
                _deviceDefinitions = serializer.Deserialize(fsIn) as List<DeviceDefinition>;
            }
       } // DeviceInfoScraper()
  
       /// <summary>
       /// Example: a definition whose only pattern is OSRegex "windows" matches rawOS "Windows CE",
       /// since case is ignored and a match anywhere in the text counts. Its empty patterns return
       /// NotValid, which still passes, so this definition is returned. If rawOS were null or
       /// empty, that field would be NotMatched and the scan would move on.
       /// </summary>
       public DeviceDefinition IdentifyDevice(string rawOS, string rawType, string rawDeviceID, string rawModel, string rawUserAgent, string rawFriendlyName)
        {
            foreach (DeviceDefinition candidate in _deviceDefinitions)
            {
                if (IsMatch(rawOS, candidate.OSRegex) != ResultOfMatch.NotMatched &&
                    IsMatch(rawType, candidate.TypeRegex) != ResultOfMatch.NotMatched && 
                    IsMatch(rawDeviceID, candidate.DeviceIDRegex) != ResultOfMatch.NotMatched && 
                    IsMatch(rawModel, candidate.ModelRegex) != ResultOfMatch.NotMatched && 
                    IsMatch(rawUserAgent, candidate.UserAgentRegex) != ResultOfMatch.NotMatched && 
                    IsMatch(rawFriendlyName, candidate.FriendlyNameRegex) != ResultOfMatch.NotMatched)
                    return candidate;
            }

            // A catch-all entry must leave every pattern empty, because a non-empty pattern fails
            // on an empty input before the regex is even tried.
            throw new ArgumentException("DeviceDefinitions database must be missing a default catch-all entry");
        }

        private enum ResultOfMatch 
        {
            Matched,
            NotMatched,
            NotValid,
        }

        /// <summary>
        /// Returns NotValid when there is no pattern, and IdentifyDevice treats that like a match.
        /// A pattern that is not a valid regular expression makes Regex.IsMatch throw
        /// ArgumentException.
        /// </summary>
        private ResultOfMatch IsMatch(string input, string regex)
        {
            if (String.IsNullOrEmpty(regex))
                return ResultOfMatch.NotValid;

            if (String.IsNullOrEmpty(input))
                return ResultOfMatch.NotMatched;

            if (!Regex.IsMatch(input, regex, RegexOptions.IgnoreCase))
                return ResultOfMatch.NotMatched;

            return ResultOfMatch.Matched;
        } // IsMatch()
    } // class DeviceInfoScraper
}
