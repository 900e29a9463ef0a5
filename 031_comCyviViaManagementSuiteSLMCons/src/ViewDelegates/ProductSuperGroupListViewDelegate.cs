/*
 * Keeps an array of super product groups and two list boxes in step, and answers selection and
 * lookup questions against that array. SetProductSuperGroupList stores the array and binds it as
 * the ItemsSource of both list boxes, so list position N is array element N. The selected-type
 * getter depends on that match, because it reads the list box's selected index and looks it up in
 * the array. Lookups by type or name fragment scan the array in order and return the first match.
 * _spGroups must be set before any lookup, because the scans do not check for null.
 */
using System;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using System.Windows;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    /// <summary>
    /// Mediates view-level UI actions specific to Products.
    /// </summary>
    public class ProductSuperGroupListViewDelegate :  SLMViewDelegate, DelegateInterfaces.IProductSuperGroupListViewDelegate
    {

        #region member variables

        //collections
        private SuperProductGroup[] _spGroups;

        #endregion member variables
        #region constructor

        /// <summary>
        /// Delegate Constructor
        /// </summary>
        public ProductSuperGroupListViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {

        }

        #endregion constructor

        #region IProductSuperGroupListViewDelegate Members

        public int SelectedProductSuperGroupListItemId
        {
            get
            {
                // 0 is returned when nothing is selected (SelectedIndex is -1).
                int result = 0;
                SuperProductGroup item;
                if (UIbase.ProductSuperGroupListBox.SelectedIndex >= 0)
                {
                    item = (SuperProductGroup)UIbase.ProductSuperGroupListBox.SelectedItem;
                    result = item.ID;
                }
                return result;
            }

            set
            {
                // Matches on ID rather than on the object, so an equal-ID group from a fresh array
                // still selects; when no ID matches, the current selection is left unchanged.
                foreach (SuperProductGroup item in UIbase.ProductSuperGroupListBox.Items)
                {
                    if (item.ID == value)
                    {
                        UIbase.ProductSuperGroupListBox.SelectedItem = item;
                        break;
                    }

                }
            }

        }


        public SuperProductGroupEnum SelectedProductSuperGroupType
        {
            get
            {
                SuperProductGroupEnum result = 0;

                SuperProductGroup superGroup = GetProductSuperGroupBySelectedIndex(UIbase.ProductSuperGroupListBox.SelectedIndex);
                // When nothing is selected or the index is past the array, the result falls back
                // to NewDiscovery rather than 0.
                result = superGroup != null ? superGroup.SuperGroupType : SuperProductGroupEnum.NewDiscovery;

                return result;
            }
        }


        public void SetSelectionToProductSuperGroup(SuperProductGroup inProductSuperGroup)
        {
            // Both list boxes share one ItemsSource, so the same object can be selected in each to
            // keep them showing the same group.
            UIbase.ProductSuperGroupListBox.SelectedItem = inProductSuperGroup;
            UIbase.ProductSuperGroupListBox1.SelectedItem = inProductSuperGroup;
        }


        public SuperProductGroup GetProductSuperGroupBySelectedIndex(int inIndex)
        {
            SuperProductGroup item = null;

            if (inIndex < 0)
            {
                return item;
            }

            // An index at or beyond the array length yields null instead of throwing, for example
            // index 4 on a four-element array.
            if (inIndex < _spGroups.Length)
            {
                item = _spGroups[inIndex];
            }

            return item;
        }


        public SuperProductGroup GetProductSuperGroupByType(SuperProductGroupEnum inType)
        {
            SuperProductGroup result = null;
            foreach (SuperProductGroup spg in _spGroups)
            {
                if (inType == spg.SuperGroupType)
                {
                    result = spg;
                    break;
                }
            }

            return result;

        }


        /// <summary>
        /// Matches case-insensitively against the enum name, not a display name, and the first hit
        /// in array order wins: "disc" finds NewDiscovery, while "mon" returns whichever of
        /// Monitored or Unmonitored comes first. An empty fragment returns null.
        /// </summary>
        public SuperProductGroup GetSuperProductGroupByNameFragment(string inPrefix)
        {
            if (inPrefix.Length == 0)
            {
                return null;
            }

            SuperProductGroup item = null;

            String u = inPrefix.ToLowerInvariant();
            foreach (SuperProductGroup spg in _spGroups)
            {
            String v = spg.SuperGroupType.ToString();
                String w = v.ToLowerInvariant();
                if (w.IndexOf(u) > -1)
                {
                    item = spg;
                    break;
                }

            }
            return item;
 
        }


        public SuperProductGroup[] SuperProductGroups
        {
            get
            {
                return _spGroups;
            }
            // Only replaces the array and does not rebind the list boxes, unlike
            // SetProductSuperGroupList, so selected indexes can stop matching array positions.
            set
            {
                _spGroups = value;
            }
        }

        #endregion IProductSuperGroupListViewDelegate Members

        #region member accessors / mutators

        public void SetProductSuperGroupList(SuperProductGroup[] spGroups)
        {
            _spGroups = spGroups;
            UIbase.ProductSuperGroupListBox.ItemsSource = spGroups;
            UIbase.ProductSuperGroupListBox1.ItemsSource = spGroups;

        }
        #endregion accessors / mutators
    }
}
