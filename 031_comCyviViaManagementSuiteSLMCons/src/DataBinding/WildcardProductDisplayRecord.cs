/*
 * Builds the rows for a product list in which wildcard versions stand for groups of versions.
 * MakeWildcardsFromProducts first reduces the given products to a small set of wildcard records
 * per name, letting a broader wildcard replace narrower ones. It then lists each wildcard followed
 * by the matching entries from all products known to the controller's product group provider.
 * MatchWildcard holds the matching rule, and Equals, which compares name and version only, keeps
 * duplicate rows out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using System.Windows;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using CyviVia.ManagementSuite.Diagnostics;
using SLM.Console.Component;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    public class WildcardProductDisplayRecord
    {
        public WildcardProductDisplayRecord(string name, string version, ManufacturerSlice manufacturer, bool isWildcard)
        {
            Name = name;
            Version = version;
            Manufacturer = manufacturer;
            IsWildcard = isWildcard;
        }

        public String Name { get; set; }
        public String Version { get; set; }
        public Boolean IsWildcard { get; set; }
        public ManufacturerSlice Manufacturer { get; set; }

        /// <summary>
        /// In the result, each wildcard row (IsWildcard true) is followed by its covered rows
        /// (IsWildcard false, with indented names). The input array is copied into a list first, so
        /// the caller's array is not changed.
        /// </summary>
        public static WildcardProductDisplayRecord[] MakeWildcardsFromProducts(ProductSlice[] originalProducts, SlmController controller)
        {
            List<ProductSlice> originalProductsList = new List<ProductSlice>(originalProducts);
            IProductGroupProvider allProductGroupProvider = controller.Component.GetAllProductGroups();
            global::Slices.IProductSlice[] allSlices = allProductGroupProvider.GetAllProducts();
            List<WildcardProductDisplayRecord> wildcards = new List<WildcardProductDisplayRecord>();
            ProductSlice tempProd;
            String version;

            //first, we make a list of wildcards that cover all the products
            while (originalProductsList.Count > 0)
            {
                tempProd = originalProductsList[0];
                originalProductsList.Remove(tempProd);
                // Each product's version goes through controller.CreateDynamicVersion, and the
                // returned string is used as the wildcard version.
                version = controller.CreateDynamicVersion(tempProd.Version);
                // Example with versions already in wildcard form: after "10.2.*" is kept, "10.*"
                // is not covered by it, so "10.*" removes "10.2.*" and is added; a later "10.5.*"
                // is then covered by "10.*" and skipped.
                if (!WildcardCovered(version, tempProd.Name, wildcards))
                {
                    WildcardProductDisplayRecord wildcardDisplay = new WildcardProductDisplayRecord(tempProd.Name, version, tempProd.Manufacturer, true);
                    RemoveCoveredWildcards(wildcardDisplay, ref wildcards);
                    wildcards.Add(wildcardDisplay);
                }
            }   //build a list of all the wildcards that covers all the products

            List<WildcardProductDisplayRecord> ret = new List<WildcardProductDisplayRecord>();

            while (wildcards.Count > 0)
            {
                WildcardProductDisplayRecord mainProduct = wildcards[0];
                wildcards.Remove(mainProduct);
                controller.CreateDynamicVersion(mainProduct.Version);
                ret.Add(mainProduct);
                WildcardProductDisplayRecord[] coveredProducts = GetCoveredProducts(mainProduct, allSlices);
                ret.AddRange(coveredProducts);

                //since wildcard is covered, it should not appear again
                foreach (WildcardProductDisplayRecord obj in coveredProducts)
                {
                    foreach (var origProd in originalProductsList)
                    {
                        if (origProd.Name == obj.Name && origProd.Version == obj.Version)
                        {
                            originalProductsList.Remove(origProd);
                        }
                    }
                }
            }
            return ret.ToArray();
        }

        static Boolean WildcardCovered(String version, String name, List<WildcardProductDisplayRecord> wildcards)
        {
            // Names are compared with String.CompareTo, a culture-sensitive comparison, and a
            // match also needs the version to fall under the wildcard.
            Boolean ret = false;
            foreach (WildcardProductDisplayRecord wildcard in wildcards)
            {
                if (wildcard.Name.CompareTo(name) == 0 && MatchWildcard(version, wildcard.Version))
                {
                    ret = true;
                }
            }
            return ret;
        }

        static void RemoveCoveredWildcards(WildcardProductDisplayRecord wildcard, ref List<WildcardProductDisplayRecord> wildcards)
        {
            for (int i = 0; i < wildcards.Count; i++)
            {
                WildcardProductDisplayRecord curWC = wildcards[i]; 
                if (curWC.Name.CompareTo(wildcard.Name) == 0 && MatchWildcard(curWC.Version, wildcard.Version))
                {
                    wildcards.Remove(curWC);
                    // Stepping i back after a removal keeps the element that moved into slot i
                    // from being skipped.
                    i--;
                }
            }
        }

        //Wildcard can only be placed at the end of string
        static Boolean MatchWildcard(string version, string wildcard)
        {
            // Example: "*" matches any version; "10.*" has its star at index 3, so "10.2.5"
            // matches on its first three characters "10.", while "1" is too short and fails. A
            // pattern without a star, or one starting with a star that is not "*" alone, never
            // matches, not even an identical string.
            bool result = wildcard.CompareTo("*") == 0;

            if (!result)
            {
                int iWC = wildcard.IndexOf("*");
                if (iWC > 0 && version.Length >= iWC)
                    result = version.Substring(0, iWC).CompareTo(wildcard.Substring(0, iWC)) == 0;
            }

            return result;
        }

        static WildcardProductDisplayRecord[] GetCoveredProducts(WildcardProductDisplayRecord mainProduct, global::Slices.IProductSlice[] allSlices)
        {
            List<WildcardProductDisplayRecord> ret = new List<WildcardProductDisplayRecord>();
            ProductSlice curProd; //type cast		
            WildcardProductDisplayRecord toInsert;

            foreach (global::Slices.IProductSlice slice in allSlices)
            {
                curProd = (ProductSlice)(object)slice;
                // A slice is listed only if its ProductType is not Product, its name is the same
                // and its version falls under the wildcard; each slice is cast to ProductSlice
                // through object.
                if (curProd.ProductType != ProductTypeEnum.Product && mainProduct.Name.CompareTo(curProd.Name) == 0
                    && MatchWildcard(curProd.Version, mainProduct.Version))
                {
                    // Six spaces indent the name so covered rows sit under their wildcard row;
                    // Contains uses the Equals override, so a second slice with the same name and
                    // version adds no row.
                    toInsert = new WildcardProductDisplayRecord("      " + curProd.Name, curProd.Version, curProd.Manufacturer, false);
                    if (!ret.Contains(toInsert))
                        ret.Add(toInsert);
                }
            }

            return ret.ToArray(); ;
        }

        public override bool Equals(object obj)
        {
            bool returnValue = false;
            WildcardProductDisplayRecord p = obj as WildcardProductDisplayRecord;
            // Manufacturer and IsWildcard take no part in equality.
            if (p != null && p.Name == Name && p.Version == Version)
                returnValue = true;
            return returnValue;

        }
    }
}
