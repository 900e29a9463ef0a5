/*
 * Builds names for packages, delivery methods and copied tasks that fit under a UTF-8 byte limit
 * and are not yet taken in the database. The two truncation helpers cut characters from the end
 * until the byte count drops below the limit. The Get methods pass localized name templates
 * through those helpers and ask a Data.NameHelper for the matching name type whether each
 * candidate is free, raising a counter until one is. Every name they return is strictly shorter
 * than maxLength in bytes.
 */
using System;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

using NameTypes = CyviVia.ManagementSuite.SoftwareDistribution.Data.NameHelper.NameTypes;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
public class NameHelper
    {
        /// <summary>
        /// Utility to extract Name truncation logic out of CyviVia.ManagementSuite.SoftwareDistribution.Business.Package and 
        /// CyviVia.ManagementSuite.SoftwareDistribution.Business.DeliveryMethod.  (Just truncates the Name value, result is not unique)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static string TruncateToMaxLengthIfNeeded (string name, int maxLength)
        {
            // Length is counted in UTF-8 bytes, not characters, because multibyte characters can
            // push a short name over the limit; name must not be null.
            int length = System.Text.Encoding.UTF8.GetByteCount(name);
            // The test is strict, so a name of exactly maxLength bytes is still cut, and results
            // end at most maxLength - 1 bytes long.
            if (length < maxLength)
            {
                return name;
            }
            string truncatedname = String.Empty;
            int iterate = 1;
            do
            {
                // Each pass starts from at most maxLength characters, drops one more, then trims
                // spaces. For a 10-character ASCII name and maxLength 8, the first pass keeps 7
                // characters, which is 7 bytes, and stops. Multibyte text can need more passes.
                int charLength = name.Length < maxLength ? name.Length : maxLength;
                truncatedname = name.Substring (0, charLength - iterate++).Trim();
                length = System.Text.Encoding.UTF8.GetByteCount (truncatedname);
            }
            while (length >= maxLength);
            return truncatedname;
        }

        /// <summary>
        /// Utility to extract Name truncation logic out of CyviVia.ManagementSuite.SoftwareDistribution.Business.Package that performs Cloning task.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        protected static string TruncateClonedNameToMaxLengthIfNeeded (string format, int index, string name, int maxLength)
        {
            // The template gets index as {0} and name as {1}. Only the name part is shortened
            // below, so the template text and the number stay in the result. With a template
            // adding 5 bytes, maxLength 20 and a 30-character ASCII name, the name is cut to 14
            // characters, giving 19 bytes.
            string cloneName = String.Format (format, index, name);
            int bytelength = System.Text.Encoding.UTF8.GetByteCount (cloneName);
            if (bytelength < maxLength)
            {
                return cloneName;
            }
            string truncateclone = String.Empty;
            int iterate = 1;
            do
            {
                truncateclone = name.Substring (0, name.Length - iterate++).Trim();
                cloneName = String.Format (format, index, truncateclone);
                bytelength = System.Text.Encoding.UTF8.GetByteCount (cloneName);
            }
            while (bytelength >= maxLength);
            // Returns the whole formatted name, not just the shortened piece.
            return cloneName;
        }

        internal static bool IsNameUnique (string connectionString, string name, NameTypes type, int id)
        {
            Data.NameHelper nameHelper = new Data.NameHelper( connectionString, type );
            return nameHelper.IsNameUnique( name, id );
        }

        internal static bool IsNameUnique (string connectionString, string name, NameTypes type, int id, int consoleUserId)
        {
            Data.NameHelper nameHelper = new Data.NameHelper( connectionString, type );
            return nameHelper.IsNameUnique (name, id, consoleUserId);
        }

        /// <summary>
        /// Gets unique name for a generic delivery method.
        /// </summary>
        internal static string GetUniqueDeliveryMethodName( string connectionString, string apmType, string apmFrequency, int maxLength )
        {
            Data.NameHelper nameHelper = new Data.NameHelper( connectionString, NameTypes.DeliveryMethod );
            int index = 1;
            // The localized template receives apmType as {0}, apmFrequency as {1} and the counter
            // as {2}.
            string name = string.Format( L10n.GetString( "Name.GenericDeliveryMethods" ), apmType, apmFrequency, index );

            string truncatdedName = TruncateToMaxLengthIfNeeded( name, maxLength );
            if( nameHelper.IsNameUnique( truncatdedName ) )
            {
                return truncatdedName;
            }

            index = 1;
            // The loop has no upper bound and ends only when the data layer reports a truncated
            // candidate as free, trying indexes 1, 2, 3 and on.
            while( true )
            {
                name = string.Format( L10n.GetString( "Name.GenericDeliveryMethods" ), apmType, apmFrequency, index );
                truncatdedName = TruncateToMaxLengthIfNeeded( name, maxLength );
                if( nameHelper.IsNameUnique( truncatdedName ) )
                    return truncatdedName;
                index++;
            }
        }

        /// <summary>
        /// Gets a unique name for either Packages (like Cloning) or scheduled tasks (like Copy task command)
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="originalname">original name to append</param>
        /// <param name="type">type of name to get (ex: Copy Tasks, or Packages)</param>
        /// <param name="maxLength"></param>
        /// <returns>guaranteed unique name</returns>
        internal static string GetUniqueName( string connectionString, string originalname, NameTypes type, int maxLength )
        {
            Data.NameHelper nameHelper = new Data.NameHelper( connectionString, type );

            // The first candidate is the plain cloned-name template truncated as a whole, so a
            // long originalname can cut away part of the template text itself.
            string name = TruncateToMaxLengthIfNeeded (String.Format (L10n.GetString ("Package.Cloned.Name"), originalname), maxLength);
            if (nameHelper.IsNameUnique (name))
                return name;

            string parameterizedName = L10n.GetString ("Package.Cloned.Name.Parameterized");
            int number = 1;
            while (true)
            {
                // Later candidates use the numbered template, where only originalname is shortened
                // so the number survives.
                name = TruncateClonedNameToMaxLengthIfNeeded( parameterizedName, number, originalname, maxLength );
                //Create a postfix if name wasn't modified 
                if (parameterizedName == name)
                {
                    // If formatting left the template unchanged, the number never reached the
                    // name, and without this suffix every pass would test the same string.
                    name = name + " " + number.ToString ();
                }
                if (nameHelper.IsNameUnique( name ))
                    return name;
                number++;
            }
        }
    }
}
