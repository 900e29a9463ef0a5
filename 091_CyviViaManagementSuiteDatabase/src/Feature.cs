/*
 * One licensed feature of a Product, by name, as listed in the authorization record.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
    public class Feature
    {
        public string Name = String.Empty;
    }
}
