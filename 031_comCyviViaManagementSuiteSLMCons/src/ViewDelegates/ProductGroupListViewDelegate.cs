/*
 * Keeps two product group list boxes on the main form bound to the same array of groups, showing
 * every group or only custom ones depending on ShowAutoGroups. The full list arrives through
 * SetProductGroupList or from a provider, and a custom-only copy is cached in
 * _filteredProductGroups until the full list is replaced. After each rebind the selection is
 * set again, preferring the group the product widget is filtering by. Keyboard search cycles
 * through name matches starting after the current selection. Add, edit and delete requests are
 * checked for a selection or confirmed, then passed to the controller.
 */
using System;
using System.Collections.Generic; 
using System.Windows;
using System.Windows.Controls;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

using SLM.Console.Component;
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	public class ProductGroupListViewDelegate : SLMViewDelegate, IProductGroupListViewDelegate
	{

		/// <summary>
		/// Full list of groups as last supplied, automatic and custom alike; GetProductGroupByID
		/// and GetProductGroupBySelectedIndex search this list, not the shown one.
		/// </summary>
		private ProductGroup[] _pGroups;
		
		/// <summary>
		/// Custom-only subset of _pGroups in the same order; null means it must be rebuilt, and it
		/// is rebuilt only then.
		/// </summary>
		private ProductGroup[] _filteredProductGroups;

		/// <summary>
		/// Group reselected at the end of a parameterless refresh; it keeps its earlier value when
		/// the product widget has no current group.
		/// </summary>
		private ProductGroup _previouslySelectedProductGroup;

		private SlmController _controller;


		public ProductGroupListViewDelegate( SLM_form SLMForm ) : base(SLMForm)
		{

		}


		#region Connection Callbacks

		public void RefreshProductGroupListView()
		{
			if (_filteredProductGroups == null)
			{
				this._filteredProductGroups = FilterProductGroups(_pGroups);
			}

			// Both list boxes show this same array, so a selected index in either one maps to the
			// same group.
			ProductGroup[] _RefreshPGroups = ShowAutoGroups ? _pGroups : _filteredProductGroups;

			//save the current selected index
			int oldVal = UIbase.ProductGroupListBox.SelectedIndex;

			// first listbox bind the product groups
			UIbase.ProductGroupListBox.ItemsSource = null;
            // ItemsSource is set to null first because WPF forbids changing Items directly while
            // an ItemsSource is set, and because assigning the same array again would not make the
            // list box reload.
            UIbase.ProductGroupListBox.Items.Clear();
			UIbase.ProductGroupListBox.ItemsSource = _RefreshPGroups;
			ResetScroll(UIbase.ProductGroupListBox);

			// Restores by position, so if the list changed the same index may now hold another
			// group; the SetSelectionToProductGroup call at the end replaces this selection in any
			// case.
			UIbase.ProductGroupListBox.SelectedIndex = oldVal;

			// second list box , bind the product groups!
			oldVal = UIbase.ProductGroupListBox1.SelectedIndex;

			UIbase.ProductGroupListBox1.ItemsSource = null;
            UIbase.ProductGroupListBox1.Items.Clear();
			UIbase.ProductGroupListBox1.ItemsSource = _RefreshPGroups;
			ResetScroll(UIbase.ProductGroupListBox1);

			UIbase.ProductGroupListBox1.SelectedIndex = oldVal;

			//after refreshing the combos - make sure the product group 
			//that the product widget used as
			//the filter for what is displayed is selected in the drop down
			ProductGroup pgs = SLMController.ProductWidgetViewDelegate.CurrentProductGroup;
			
			if(pgs != null)
			{
				// Matched by name and type rather than by the object itself; the result is null
				// when that group is not in the shown array, for example an automatic group while
				// automatic groups are hidden.
				ProductGroup group = this.FindGroupByGroupInfo(pgs.Name, pgs.GroupType, _RefreshPGroups);
				this._previouslySelectedProductGroup = group;
			}
			
			this.SetSelectionToProductGroup(this._previouslySelectedProductGroup);
		}

        public void RefreshProductGroupListView(SuperProductGroup inProductSuperGroup, string inProductGroupName, IProductGroupProvider inProvider)
        {
            // The provider's result replaces the full list, so the cached filtered list is
            // cleared and rebuilt from it.
            this._pGroups = inProvider.GetProductGroups(inProductSuperGroup);
            this._filteredProductGroups = null;

            if (_filteredProductGroups == null)
            {
                this._filteredProductGroups = FilterProductGroups(_pGroups);
            }

            ProductGroup[] _RefreshPGroups = ShowAutoGroups ? _pGroups : _filteredProductGroups;

            ProductGroup productGroup = null;
            //Some product might not have version in such cases displayed product gropu name is "name + relative version" where productgroupName is passed as only first part
            //So sometime "groupname" may not exists as the productgroupname is append with relative version. 
            if (inProductGroupName != string.Empty)
            {
                foreach (ProductGroup pg in _RefreshPGroups)
                {
                    // Picks the first group, in array order, whose name equals inProductGroupName
                    // or sorts after it, so a name without its version suffix still finds the
                    // versioned group: for "Office" with "Acrobat", "Office 2016", "Visio",
                    // "Acrobat" sorts before it and is skipped, and "Office 2016" is chosen.
                    if (String.Compare(pg.Name, inProductGroupName) != -1)
                    {
                        if (inProductGroupName == pg.Name)
                        {
                            productGroup = pg;
                            break;
                        }
                        else if (String.Compare(pg.Name, inProductGroupName) == 1)
                        {
                            productGroup = pg;
                            break;
                        }
                    }
                }
            }

            if (productGroup == null && _RefreshPGroups.Length > 0)
            {
                // Falls back to the first shown group; with no shown groups nothing is selected.
                productGroup = _RefreshPGroups[0];
                
            }
            // first listbox bind the product groups
            UIbase.ProductGroupListBox.ItemsSource = null;
            UIbase.ProductGroupListBox.Items.Clear();
            UIbase.ProductGroupListBox.ItemsSource = _RefreshPGroups;




            // second list box , bind the product groups!
            UIbase.ProductGroupListBox1.ItemsSource = null;
            UIbase.ProductGroupListBox1.Items.Clear();
            UIbase.ProductGroupListBox1.ItemsSource = _RefreshPGroups;


            // Selection and scrolling come after both bindings, since the group must already be
            // among the items before it can be selected or scrolled to.
            this.SetSelectionToProductGroup(productGroup);
            if (productGroup != null)
            {
                UIbase.ProductGroupListBox.ScrollIntoView(productGroup);
                UIbase.ProductGroupListBox1.ScrollIntoView(productGroup);
            }

        }

		private ProductGroup FindGroupByGroupInfo(string groupName, GroupTypeEnum groupTypeEnum, ProductGroup[] groups)
		{
			ProductGroup found = null;

			foreach (ProductGroup group in groups)
			{
				// Returns the first group matching both name and type, or null.
				if (group.Name == groupName && group.GroupType == groupTypeEnum)
				{
					found = group;
					break;
				}
			}

			return found;
		}


        
		public void AddProductGroup(object sender, RoutedEventArgs args)
		{

			this.SLMController.ProductGroupAddRequested();
		}

		public void EditProductGroup(object sender, RoutedEventArgs args)
		{
			// With no selection a message is shown instead of raising an edit request.
			if (this.SelectedProductGroup != null)
			{
				this.SLMController.ProductGroupEditRequested();
				
			}
            else
            {
                MessageBox.Show(UIContainer.getString("SLM.noProductGroupSelected"), UIContainer.getString("SLM.editProductGroupHeader"), MessageBoxButton.OK);
            }
		}

		public void DeleteProductGroup()
		{
			if (this.SelectedProductGroup != null)
			{
			    bool? ok = Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.ValidateDeleteProductGroup",this.SelectedProductGroup.Name), "");
                // ShowYesOrNo returns a nullable bool; only an explicit yes deletes, and with no
                // selection nothing happens at all.
                if (ok == true )
                    this.SLMController.ProductGroupDeleteRequested();
			    
			}

		}

		#endregion


		public string SelectedProductListItemName
		{
			get
			{
				string currentProduct="";

				return currentProduct;
			}
			set
			{
			}

		}

        public SuperProductGroup superGroup
        {
            get;
            set;
        }

		public ProductGroup SelectedProductGroup
		{

			get 
			{

				ProductGroup pGroup = null;

				// Reads only the first list box; the second is kept in step by
				// SetSelectionToProductGroup.
				if(UIbase.ProductGroupListBox.SelectedIndex >= 0)
				{
					pGroup  = (ProductGroup) UIbase.ProductGroupListBox.SelectedItem;
				}

				return pGroup;



			}
			set 
			{
				// Looks only at the first list box and leaves its selection unchanged when value
				// is not among its items.
				foreach (ProductGroup pg in UIbase.ProductGroupListBox.Items)
				{
					if (pg == value)
					{
						UIbase.ProductGroupListBox.SelectedItem = pg;
						break;
					}
				}
			}
		}

		#region Keyboard Support

		private bool ProductGroupMatchesString(ProductGroup group, string inName)
		{
			bool result = false;

			// Case-insensitive substring test using invariant casing, so "off" matches "Microsoft
			// Office".
			if (group.Name.ToLowerInvariant().Contains(inName.ToLowerInvariant()))
			{
				result = true;
			}

			return result;
		}

		private int GetProductGroupSearchStartIndex(string inName)
		{
			int index = 0;
			if (UIbase.ProductGroupListBox.SelectedIndex >= 0)
			{
				index = UIbase.ProductGroupListBox.SelectedIndex;

				ProductGroup[] _KPGroups = ShowAutoGroups ? _pGroups : _filteredProductGroups;

				// When the selected group already matches, the search starts one past it, so
				// typing the same fragment again moves on to the next match.
				if (ProductGroupMatchesString(_KPGroups[index], inName) && index < _KPGroups.Length)
				{
					++index;
				}
			}
			
			return index;
		}

		public ProductGroup GetProductGroupByNameFragment(string inPrefix)
		{
			if (inPrefix.Length == 0)
			{
				return null;
			}

			ProductGroup result = null;

			// Searches from the start index to the end, then again from the top. With "Adobe
			// Reader", "Office", "Adobe Flash" and the first one selected, "adobe" starts at index
			// 1 and returns "Adobe Flash"; with that one selected, the first loop finds nothing
			// after it and the second returns "Adobe Reader".
			ProductGroup[] _KPGroups = ShowAutoGroups ? _pGroups : _filteredProductGroups;

			//First look for a match after the currently selected value
			for (int i = GetProductGroupSearchStartIndex(inPrefix); (i < _KPGroups.Length) && result == null; ++i)
			{
				if (ProductGroupMatchesString(_KPGroups[i], inPrefix))
				{
					result = _KPGroups[i];
					return result;
				}
			}

			//Then look for match of any in the list
			for (int i = 0; (i < _KPGroups.Length) && result == null; ++i)
			{
				if (ProductGroupMatchesString(_KPGroups[i], inPrefix))
				{
					result = _KPGroups[i];
					return result;
				}
			}

			return null;
		}

		#endregion //Keyboard Support

		public void SetProductGroupList(ProductGroup[] pGroups)
		{
			this._pGroups = pGroups;
			// Clearing the cache makes the refresh rebuild the custom-only list from the new
			// array.
			this._filteredProductGroups = null;

			RefreshProductGroupListView();
		}

		private void PopulateWidgetPanel(ProductGroup[] inProductGroups)
		{
		}


		public void SetSelectionToProductGroup( ProductGroup inProductGroup )
		{
			// Clearing the index first means a null group, or one not in the list, leaves both
			// list boxes with nothing selected instead of keeping the old selection.
			UIbase.ProductGroupListBox.SelectedIndex = -1;
			UIbase.ProductGroupListBox1.SelectedIndex = -1;

			UIbase.ProductGroupListBox.SelectedItem  = inProductGroup;
			UIbase.ProductGroupListBox1.SelectedItem = inProductGroup;
		}

		public ProductGroup GetProductGroupBySelectedIndex(int inIndex)
		{
			ProductGroup pg = null;
			// The bound is the full list's length, so an index past the count of showable groups
			// passes this check and the loop then returns null.
			if (inIndex < 0 || inIndex >= _pGroups.Length)
			{
				return pg;
			}
			int i = 0;
			foreach (ProductGroup product in _pGroups)
			{
				// Counts only the groups currently shown, in the same order FilterProductGroups
				// keeps, so the index matches the list box: for automatic, custom, custom with
				// automatic groups hidden, index 1 returns the second custom group.
				if (Showable(product))
				{
					if (i++ == inIndex)
					{
						pg = product;
						break;
					}
				}
			}
			return pg;
		}

		public ProductGroup GetProductGroupByID(int inID )
		{
			ProductGroup pg = null;
			// Searches the full list, so a hidden automatic group is still found by its ID;
			// returns null when no ID matches.
			foreach( ProductGroup product in _pGroups)
			{
				if( inID == product.ID )
				{
					pg = product;
					break;
				}
			}
			return pg;
		}

		private bool _showAutoGroups = true;

		public bool ShowAutoGroups
		{
			get { return _showAutoGroups; }
			set
			{
				// Refreshes only on a real change of value.
				if (_showAutoGroups != value)
				{
					_showAutoGroups = value;

					this.RefreshProductGroupListView();
				}
			}
		}

		private bool Showable(ProductGroup inProductGroup)
		{
			bool result = false;

			if (_showAutoGroups)
			{
				result = true;
			}
			else
			{
				result = GroupTypeEnum.Custom == inProductGroup.GroupType;
			}

			return result;
		}

		private ProductGroup[] FilterProductGroups(ProductGroup[] unfilteredProductGroups)
		{
			//First, get a list of filtered stuff
			List<ProductGroup> filteredProductGroups = new List<ProductGroup>();

			// A null input yields an empty array rather than null.
			if (unfilteredProductGroups != null)
			{
				foreach (ProductGroup productGroup in unfilteredProductGroups)
				{
					if (GroupTypeEnum.Custom == productGroup.GroupType)
					{
						filteredProductGroups.Add(productGroup);
					}
				}
			}

			return filteredProductGroups.ToArray();
		}

		public bool IsAutomaticGroupSelected
		{
			get
			{
				// Reads only the first list box; returns false when nothing is selected.
				if (UIbase.ProductGroupListBox.SelectedIndex >= 0)
				{
					ProductGroup pGroup = (ProductGroup)UIbase.ProductGroupListBox.SelectedItem;
					return (pGroup.GroupType == GroupTypeEnum.Automatic);
				}

				return false;
			}
		}

		/// <summary>
		/// This function is directly handles the change in 
		/// ProductGroupListView
		/// instead of relying on underlying Selection Changed methiod.
		/// This is called from Export Option
		/// </summary>
		public void DirectlyHandleSelectionChanged_Exp()
		{
			// in normal scenario when an event is triggered, 
			// we handle the event from base class and get the selectedindex first 
			// and then to the following operation.
			// But this function call is directlycalled by a button click and therefore 
			// we need to first get the selected group and then proceed.
			// If we al pass the selectedgroup in function argument, 
			// then EventArg arguments also need to be generated.
			// therefore we'll get the selected group below in line.
			int id = UIbase.ProductGroupListBox.SelectedIndex;

			// The as cast yields null when nothing is selected, and that null is passed on.
			ProductGroup group = UIbase.ProductGroupListBox.SelectedItem as ProductGroup;
			UIContainer.RefreshProductGroupListBox(group);
		}
	}
}
