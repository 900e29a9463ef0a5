/*
 * Describes an inclusive integer range and clamps values into it; the increment is only stored and
 * exposed, and Validate does not use it.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class IntRange
    {
        protected int      _maximum;
        protected int      _minimum;
        protected int      _increment;

        public int Maximum
        {
            get
            {
                return _maximum;
            }
        }

        public int Minimum
        {
            get
            {
                return _minimum;
            }
        }

        public int Increment
        {
            get
            {
                return _increment;
            }
        }

        public IntRange( int maximum, int minimum, int increment )
        {
            // Maximum comes first in the parameter list; a maximum below the minimum throws, and
            // equal bounds are allowed.
            if ( maximum < minimum )
                throw new ArgumentException();

            _maximum   = maximum;
            _minimum   = minimum;
            _increment = increment;
        }

        public static int Validate( int integer, IntRange range )
        {
            // With range (10, 1, 1), a value of 0 gives 1, 15 gives 10, and 7 stays 7.
            if ( integer < range.Minimum )
                return range.Minimum;
            else if ( integer > range.Maximum )
                return range.Maximum;
            else
                return integer;
        }
    }
}
