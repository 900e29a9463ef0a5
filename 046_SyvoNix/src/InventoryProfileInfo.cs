/*
 * Plain holder for one installed profile row; Signed is computed from the UUID prefix rather than
 * read from a column.
 */
using System;

namespace SyvoNix
{
    public class InventoryProfileInfo
    {
        public String ProfileIdentifier { get; set; }
        public String ProfileUUID { get; set; }
        public bool Signed { get; set; }

        public InventoryProfileInfo()
        { }
    }
}
