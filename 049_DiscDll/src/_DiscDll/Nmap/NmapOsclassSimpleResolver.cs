/*
 * Folds a list of Nmap OS-class guesses into one result. Coalesce walks the list in order, skips
 * entries with negative accuracy, and stops at the first entry whose accuracy is below the highest
 * seen so far. Each accepted entry's type, vendor, family and generation go through
 * SetOrHorkValue, which keeps the first value, keeps a value that agrees with it, and turns a
 * disagreement into UNKNOWN.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;

namespace _DiscDll.Nmap
{
    /// <summary>
    /// This is a simple NmapOsclass resolver. What it does is it checks an NmapOsclass
    /// collection and returns a single coalesced NmapOsclass.
    /// </summary>
    public class NmapOsclassSimpleResolver : INmapOsclassResolver
    {
        /// <summary>
        /// Construct a new instance of this class.
        /// </summary>
        protected NmapOsclassSimpleResolver()
        {
        }


        /// <summary>
        /// Create a new instance of NmapOsclassSimpleResolver.
        /// </summary>
        /// <returns>a new resolver</returns>
        public static INmapOsclassResolver getInstance()
        {
            return new NmapOsclassSimpleResolver();
        }

    
        /// <summary>
        /// This method coalesces/rolls-up/eats n NmapOsclasses contained in a list as well as atttempting
        /// to figure out which nugget of information is a supertructure relative to the nuggets that
        /// have been eaten, so that we have more complete accurate information.
        /// </summary>
        /// <param name="aList">the NmapOsclasses to coalesce</param>
        /// <returns>the coalesced NmapOsclass, or null for an empty list</returns>
        public NmapOsclass Coalesce(List<NmapOsclass> aList)
        {            
            if (aList == null) return null;
            int x = aList.Count;
            if (x < 1) return null;

            // A single entry is returned as it is, even with a negative accuracy, so no filtering
            // or merging applies to it.
            if (x == 1) return (NmapOsclass)aList[0];

            //
            // time to start coalesceing ...
            //
            NmapOsclass theResult = NmapOsclass.getInstance();

            foreach (NmapOsclass n in aList)
            {
                //
                // don't do any processing on negative accuracies ...
                //
                if (n.accuracy >= 0)
                {
                    // SufficientConfidence also raises the result's accuracy as it goes: once 95
                    // is recorded, a later 95 still merges, but a later 90 ends the loop and the
                    // remaining entries are ignored.
                    if (! SufficientConfidence( ref theResult.accuracy, n.accuracy ) ) break;

                    SetOrHorkValue(ref theResult.type, n.type);
                    SetOrHorkValue(ref theResult.vendor, n.vendor);
                    SetOrHorkValue(ref theResult.osfamily, n.osfamily);
                    SetOrHorkValue(ref theResult.osgen, n.osgen);

                } // if
            } // foreach

            return theResult;
        } // Coalesce


        /// <summary>
        /// This method sets the value of an accumulating/coalescing container,
        /// or sets the value to a default of UNKNOWN if inconsistent input values occur.
        /// </summary>
        /// <param name="container">the accumulating value</param>
        /// <param name="value">the new value</param>
        protected static void SetOrHorkValue(ref string container, string value)
        {
            if ( ! string.IsNullOrEmpty(value) )
            {
                //
                // If brand new and never assigned, set value ...
                //
                if ( string.IsNullOrEmpty(container))
                {
                   container = value;
                   return;
                } // if

                if (container != value)
                {
                    // A conflict is final: values X then Y give UNKNOWN, and a later X still
                    // differs from UNKNOWN, so the field stays UNKNOWN.
                    container = "UNKNOWN";
                    return;
                } // if

            } // outer if
            else
            {
                // A null or empty input never overrides or conflicts with a stored value; it only
                // turns a null container into an empty string.
                if (container == null)
                    container = string.Empty;
            } // outer else
        } // SetOrHorkValue



         /// <summary>
         /// Raises the accumulated confidence to the new one, and returns false
         /// when the new confidence is lower than the accumulated one.
         /// </summary>
         /// <param name="prevConfidence"></param>
         /// <param name="newConfidence"></param>
         protected static bool SufficientConfidence(ref int prevConfidence, int newConfidence)
        {
            // A higher confidence is recorded and accepted, an equal one is accepted unchanged,
            // and only a strictly lower one returns false.
            if (prevConfidence < newConfidence) prevConfidence = newConfidence;            

            else
            if ( newConfidence < prevConfidence) return false;
            
            return true;
        } // SufficientConfidence


    } // class NmapOsclassSimpleResolver
} // namespace _DiscDll.Nmap
