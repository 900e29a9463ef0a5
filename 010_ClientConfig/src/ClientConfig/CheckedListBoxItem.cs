/*
 * Pairs a display name with a key for list items: ToString shows NAME, and Equals compares KEY.
 */
using System;

namespace ClientConfig
{
    public class CheckedListBoxItem
    {
        public string NAME;
        public string KEY;

        public CheckedListBoxItem() 
        {
            NAME = "";
            KEY	 = "";
        }
        public CheckedListBoxItem(string name, string key)
        {
            NAME = name;
            KEY	 = key;
        }

        public override string ToString() 
        {
            return NAME;
        }

        /// <summary>
        /// Keys are compared after ToUpper, so items keyed abc and ABC are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (((CheckedListBoxItem)obj).KEY.ToUpper() == KEY.ToUpper())
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
