/*
 * Lets the user pick a delivery method type and then a delivery method for the scheduled task held
 * by the panel manager, and writes the choice straight back into that task. The first ShowPanel
 * after OnLoad fills the type list, creates a per-page cache and selects the task's current
 * method. Later calls repopulate the method list and reselect the saved method. Picking a type
 * refills the method combo from the cache, and picking a method commits it through the
 * DeliveryMethod setter. OnOk validates the choice and stores the portal group tag.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	public class DeliveryMethods : PanelObject
	{
		private Label helpLabel;
		private Label typeLabel;
		private Label currentlySelectedLabel;
		/// <summary>
		/// Maps each type's display name to its DELIVERY_METHODS value, because the sorted type
		/// dropdown holds only names.
		/// </summary>
		private HybridDictionary _typeHD;
		/// <summary>
		/// Set to false by OnLoad so that the next ShowPanel runs the full first-time setup again.
		/// </summary>
		private bool _bInitialized;
		/// <summary>
		/// Type chosen in typeDropDown. It decides which cached list Methods returns, whether the
		/// associated method is added to the list, the Linux check in OnOk and whether grouping is
		/// enabled.
		/// </summary>
		private DELIVERY_METHODS curDeliveryMethod;
		/// <summary>
		/// Starts at -1, so the first read of Methods resets the cache unless GetSelectedUserId
		/// also returns -1.
		/// </summary>
		private int _currentConsoleUserId = -1;
		private ComboBox typeDropDown;
		private ImageList listViewImageList;
		private ErrorProvider deliveryMethodErrorProvider;
		private ComboBox comboBoxDeliveryMethod;
		private Label _descriptionLabel;
		private Label _descriptionTextLabel;
		private TextBox groupTextBox;
		private Label groupLabel;
        private System.ComponentModel.IContainer components;
		private DeliveryMethodCache dmCache;
		private DefaultDeliveryMethod _defaultDM;
		protected DeliveryMethod _method;

		public DeliveryMethods()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryMethods));
            this.helpLabel = new System.Windows.Forms.Label();
            this.currentlySelectedLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.typeDropDown = new System.Windows.Forms.ComboBox();
            this.listViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.deliveryMethodErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.comboBoxDeliveryMethod = new System.Windows.Forms.ComboBox();
            this._descriptionLabel = new System.Windows.Forms.Label();
            this._descriptionTextLabel = new System.Windows.Forms.Label();
            this.groupLabel = new System.Windows.Forms.Label();
            this.groupTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.deliveryMethodErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // helpLabel
            // 
            this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // currentlySelectedLabel
            // 
            this.currentlySelectedLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.currentlySelectedLabel, "currentlySelectedLabel");
            this.currentlySelectedLabel.Name = "currentlySelectedLabel";
            // 
            // typeLabel
            // 
            this.typeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Name = "typeLabel";
            // 
            // typeDropDown
            // 
            this.typeDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.typeDropDown, "typeDropDown");
            this.typeDropDown.Name = "typeDropDown";
            this.typeDropDown.Sorted = true;
            this.typeDropDown.SelectedIndexChanged += new System.EventHandler(this.typeDropDown_SelectedIndexChanged);
            // 
            // listViewImageList
            // 
            this.listViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("listViewImageList.ImageStream")));
            this.listViewImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.listViewImageList.Images.SetKeyName(0, "");
            this.listViewImageList.Images.SetKeyName(1, "");
            this.listViewImageList.Images.SetKeyName(2, "");
            this.listViewImageList.Images.SetKeyName(3, "");
            // 
            // deliveryMethodErrorProvider
            // 
            this.deliveryMethodErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.deliveryMethodErrorProvider, "deliveryMethodErrorProvider");
            // 
            // comboBoxDeliveryMethod
            // 
            this.comboBoxDeliveryMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDeliveryMethod, "comboBoxDeliveryMethod");
            this.comboBoxDeliveryMethod.Name = "comboBoxDeliveryMethod";
            this.comboBoxDeliveryMethod.Sorted = true;
            this.comboBoxDeliveryMethod.SelectedIndexChanged += new System.EventHandler(this.comboBoxDeliveryMethod_SelectedIndexChanged);
            // 
            // _descriptionLabel
            // 
            resources.ApplyResources(this._descriptionLabel, "_descriptionLabel");
            this._descriptionLabel.Name = "_descriptionLabel";
            // 
            // _descriptionTextLabel
            // 
            resources.ApplyResources(this._descriptionTextLabel, "_descriptionTextLabel");
            this._descriptionTextLabel.Name = "_descriptionTextLabel";
            // 
            // groupLabel
            // 
            resources.ApplyResources(this.groupLabel, "groupLabel");
            this.groupLabel.Name = "groupLabel";
            // 
            // groupTextBox
            // 
            resources.ApplyResources(this.groupTextBox, "groupTextBox");
            this.groupTextBox.Name = "groupTextBox";
            this.groupTextBox.TextChanged += new System.EventHandler(this.groupTextBox_TextChanged);
            // 
            // DeliveryMethods
            // 
            this.Controls.Add(this.groupTextBox);
            this.Controls.Add(this.groupLabel);
            this.Controls.Add(this._descriptionLabel);
            this.Controls.Add(this._descriptionTextLabel);
            this.Controls.Add(this.comboBoxDeliveryMethod);
            this.Controls.Add(this.typeDropDown);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.currentlySelectedLabel);
            this.Controls.Add(this.helpLabel);
            this.Name = "DeliveryMethods";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.deliveryMethodErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		protected void LocalizeComponent()
		{
			typeLabel.Text = L10n.GetString("Label.DeliveryMethodType");
			currentlySelectedLabel.Text = L10n.GetString("Label.CurrentlySelectedDelivery");
			helpLabel.Text = L10n.GetString("DeliveryMethodPane.HelpText");

			_descriptionLabel.Text = L10n.GetString("Label.Description");
			groupLabel.Text = L10n.GetString("Label.CurrentGroup");
		}

		public ScheduledTaskPanelManager ScheduledTaskPanelManager
		{
			get
			{
				return PanelManager as ScheduledTaskPanelManager;
			}
		}

		public DeliveryMethod DeliveryMethod
		{
			// Loaded lazily from the task's stored id. An id of 0 means no method, so the field
			// stays null and the load is tried again on the next read.
			get
			{
				if (_method == null)
				{
					if (ScheduledTaskPanelManager.Task.DeliveryMethod != 0)
					{
						_method = new DeliveryMethod(ScheduledTaskPanelManager.ConnectionString, ScheduledTaskPanelManager.Task.DeliveryMethod);
					}
				}
				return _method;
			}
			// Keeps three things in step: the field, the software distribution task's method
			// object, and the task's numeric id, which becomes 0 when value is null.
			set
			{
				_method = value;	

				if (ScheduledTaskPanelManager.Task.IsSoftwareDistribution)
				{
					ScheduledTaskPanelManager.SoftwareDistributionTask.DeliveryMethod = value;
				}

				if (value == null)
				{
					ScheduledTaskPanelManager.Task.DeliveryMethod = 0;
					return;
				}

				ScheduledTaskPanelManager.Task.DeliveryMethod = value.Id;
			}
		}

		/// <summary>
		/// A missing method returns false and shows the error on currentlySelectedLabel. A Linux
		/// package combined with a non-push type throws instead of returning false. An empty
		/// message clears any earlier error.
		/// </summary>
		public override bool OnOk()
		{
			string message = "";

			if (DeliveryMethod == null)
			{
				message = L10n.GetString("ValidationError.TaskRequiresDeliveryMethod");
			}

            if (ScheduledTaskPanelManager.Task.IsSoftwareDistribution)
            {
                SoftwareDistributionTask task = ScheduledTaskPanelManager.Task as SoftwareDistributionTask;
                
                // The check uses the type chosen in the dropdown, not the selected method's own
                // Type.
                if (ScheduledTaskPanelManager.SoftwareDistributionTask.Package != null 
                    && this.DeliveryMethod != null 
                    && task.Package.Type == TYPES.PACKAGE_TYPE_LINUX
                    && this.curDeliveryMethod != DELIVERY_METHODS.PUSH)
                {
                    throw new InvalidLinuxDeliveryMethod();
                }
                // Copies the box text even when it is empty, so clearing the box and pressing OK
                // stores an empty tag. Grouping that is turned off then forces the tag to empty.
                this.ScheduledTaskPanelManager.Task._eTask.groupTag = this.groupTextBox.Text;

                if (!this.IsPortalGroupingEnabled())
                {
                    this.ScheduledTaskPanelManager.Task._eTask.groupTag = string.Empty;
                }
            }

			deliveryMethodErrorProvider.SetError(currentlySelectedLabel, message);
			return message.Length == 0;
		}

		/// <summary>
		/// Server provisioning tasks get the policy type list instead. Names act as dictionary
		/// keys, so two types with the same name would make HybridDictionary.Add throw.
		/// </summary>
		protected void InitDeliveryTypeDropDown()
		{
            DeliveryMethodTypes[] typeList = DeliveryMethodTypes.GetTypes(Global.ConnectionString);
            if (ScheduledTaskPanelManager.Task.IsServerProvisioning)
            {
                typeList = DeliveryMethodTypes.GetPolicyTypes(Global.ConnectionString);
            }

			_typeHD = new HybridDictionary();
			foreach(DeliveryMethodTypes dmt in typeList)
			{
				typeDropDown.Items.Add(dmt.Name);
				_typeHD.Add(dmt.Name, dmt.Type);
			}
		}

		private void InitGroupTag()
		{
			this.groupTextBox.Text = this.ScheduledTaskPanelManager.Task._eTask.groupTag;
		}

		public override bool OnLoad()
		{
			try
			{
				// show the page as default but make sure the page must be initialized each time in show function
				_bInitialized = false;
				return true;
			}
			catch (System.Exception ex)
			{
				ErrorForm.ShowError(ex, ex.Message);
				return false;
			}
		}

		public override HelpIDs HelpID 
		{
			get 
			{
				return HelpIDs.TaskSchedulerDeliveryMethodsAsapPage;
			}
		}

		public override string TreeNodeName
		{
			get
			{
                return L10n.GetString("TaskDialog.DeliveryMethodPage.Title");
			}
		}


		/// <summary>
		/// The first pass creates the cache and sets its user before InitSelectedDeliveryMethod,
		/// because selecting a type fires typeDropDown_SelectedIndexChanged, which reads Methods
		/// through dmCache. Later passes save DeliveryMethod first, because repopulating sets
		/// SelectedIndex and the change handler overwrites the method. The saved method is then
		/// reselected.
		/// </summary>
		public override void ShowPanel() 
		{
			if (!_bInitialized)
			{
				LocalizeComponent();
				InitDeliveryTypeDropDown();

				dmCache = DeliveryMethodCache.GetInstance();	
                dmCache.ConsoleUserId = ScheduledTaskPanelManager.GetSelectedUserId();
				InitSelectedDeliveryMethod();
				InitGroupTag();
				base.ShowPanel();
				_bInitialized = true;
			}
			else
			{
				DeliveryMethod dMethod = this.DeliveryMethod;
				base.ShowPanel();
				PopulateDeliveryMethodComboBox();
				SelectDeliveryMethod(dMethod);
                this.HandleGroupTagTextBox();
			}
		}

        /// <summary>
        /// Only SUPPORTEDPUSH and POLICY can enable grouping. For those two types the selected
        /// method's APMType value is read, and a value of 1 or no selected method turns grouping
        /// off.
        /// </summary>
        private bool IsPortalGroupingEnabled()
        {
            if (this.curDeliveryMethod == DELIVERY_METHODS.SUPPORTEDPUSH ||
				this.curDeliveryMethod == DELIVERY_METHODS.POLICY)
            {
                if (DeliveryMethod == null || 1 == ((CyviVia.ManagementSuite.Data.EAgentBehavior)DeliveryMethod._eDeliveryMethod).GetIntValue("APMType"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disabling the box blanks it, and the TextChanged handler ignores empty text, so the
        /// stored tag survives. Enabling the box again restores the tag from the task.
        /// </summary>
        private void HandleGroupTagTextBox()
        {
            bool enabled = this.IsPortalGroupingEnabled();
            this.groupLabel.Enabled = enabled;
            this.groupTextBox.Enabled = enabled;
            this.groupTextBox.Text = enabled ? this.ScheduledTaskPanelManager.Task._eTask.groupTag : string.Empty;
        }

		/// <summary>
		/// Does nothing when there is no method, no type is selected, or the method's type name
		/// differs from the selected type. Matching is by Name because the combo holds the objects
		/// returned by the cache.
		/// </summary>
		private void SelectDeliveryMethod(DeliveryMethod deliveryMethod)
		{
            if (deliveryMethod == null)
			{
				return;
			}

            if (this.typeDropDown.SelectedItem == null)
            {
                return;
            }

            if ((string)this.typeDropDown.SelectedItem != DeliveryMethodTypes.MethodTypeName(deliveryMethod.Type))
            {
                //the type in the deliverymethodtypes may not line up with the type in the deliverymethod dropdown, so bail if they don't match.
                return;
            }

			foreach (DeliveryMethod method in comboBoxDeliveryMethod.Items)
			{
				if (method.Name == deliveryMethod.Name)
				{
					comboBoxDeliveryMethod.SelectedItem = method; 
					break;
				}
			}
		}
		
		/// <summary>
		/// BeginUpdate and EndUpdate hold off repainting while the list is rebuilt. The "None"
		/// string is added only when the list is empty.
		/// </summary>
		private void PopulateDeliveryMethodComboBox()
		{
			comboBoxDeliveryMethod.BeginUpdate();
			comboBoxDeliveryMethod.Items.Clear();
			
			if (Methods != null)
			{
				foreach (DeliveryMethod method in Methods)
				{
					comboBoxDeliveryMethod.Items.Add(method);
				}
			}

			MakeSureTheAssociatedDeliveryMethodIsInThere();

			if (comboBoxDeliveryMethod.Items.Count == 0)
			{
				comboBoxDeliveryMethod.Items.Add(L10n.GetString("None"));
			}

			if (comboBoxDeliveryMethod.Items.Count > 0)
			{
				// With no method chosen on a software distribution task, the default method is
				// selected; otherwise item 0 is. For example, if the default's name matches item
				// 2, index 2 is selected. Setting the index fires the change handler, which
				// commits that item as the task's method.
				comboBoxDeliveryMethod.SelectedIndex = (_method == null && IsSoftwareDistributionTask) ? this.DefaultDeliveryMethodIndex : 0;	
			}

			comboBoxDeliveryMethod.EndUpdate();
		}

		/// <summary>
		/// Adds the task's own method to the list when it is of the shown type but the user's list
		/// lacks it, so an existing choice stays visible. When Methods is empty, the search is
		/// skipped and the method is added directly.
		/// </summary>
		private void MakeSureTheAssociatedDeliveryMethodIsInThere()
		{
			// if the task has a delivery method, and we're looking at the right type,
			// make sure that the delivery method is in the Methods enumeration.
			if (DeliveryMethod == null)
				return;

			if (DeliveryMethod.Type != this.curDeliveryMethod)
				return;

			bool bFoundIt = false;

			if (Methods != null && Methods.Count != 0)
			{
				foreach (DeliveryMethod method in comboBoxDeliveryMethod.Items)
				{
					if (method.Name == DeliveryMethod.Name)
					{
						bFoundIt = true;
						break;
					}
				}
			}
		
			if (!bFoundIt)
			{
				comboBoxDeliveryMethod.Items.Add(DeliveryMethod);
			}
		}
		
		#region event function
		
		private void typeDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Throws if the selected name is missing from _typeHD, since the cast would unbox
			// null.
			this.curDeliveryMethod = (DELIVERY_METHODS) this._typeHD[typeDropDown.SelectedItem.ToString()];
			PopulateDeliveryMethodComboBox();
		}

		private void _deliveryMethodListView_DoubleClick(object sender, System.EventArgs e)
		{
			SelectDeliveryMethod();
		}
		#endregion

		/// <summary>
		/// A non-method item such as "None" turns into null through the "as" cast, so selecting it
		/// clears the task's method and sets its id to 0.
		/// </summary>
		private void SelectDeliveryMethod()
		{
			if (comboBoxDeliveryMethod.SelectedItem != null)
			{
				DeliveryMethod = comboBoxDeliveryMethod.SelectedItem as DeliveryMethod;
			}
		}
		
		/// <summary>
		/// Selecting the type triggers a repopulate that selects index 0 and commits it. The second
		/// loop therefore reselects the original method by name. With no method, the ASAP type is
		/// chosen by name.
		/// </summary>
		protected void InitSelectedDeliveryMethod()
		{
			DeliveryMethod dm = DeliveryMethod;

			if (dm != null)
			{
				// select the correct delivery method type
				foreach (string item in this.typeDropDown.Items)
				{
					if (item == DeliveryMethodTypes.MethodTypeName(dm.Type))
					{
						DeliveryMethod = dm;
						typeDropDown.SelectedItem = item;
						break;
					}
				}

				// select the correct delivery method
				foreach (DeliveryMethod method in comboBoxDeliveryMethod.Items)
				{
					if (method.Name == dm.Name)
					{
						comboBoxDeliveryMethod.SelectedItem = method; 
						break;
					}
				}
			}
			else if (typeDropDown.Items.Count > 0)
			{
				// select the "ASAP" method
				typeDropDown.SelectedItem = DeliveryMethodTypes.MethodTypeName(DELIVERY_METHODS.ASAP);
			}
		}
		
		/// <summary>
		/// A change of selected console user resets every cached list so the lists match that user.
		/// The wait cursor stays on while GetByType may query the database, and the list returned
		/// depends on curDeliveryMethod.
		/// </summary>
		public System.Collections.ArrayList Methods
		{
			get
			{
				int userId = ScheduledTaskPanelManager.GetSelectedUserId();
				if (this.CurrentConsoleUserId != userId)
				{
					this.CurrentConsoleUserId = userId;
					this.dmCache.ConsoleUserId = userId;
					this.dmCache.ResetAll();
				}

				Cursor oldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				System.Collections.ArrayList list = this.dmCache.GetByType(this.curDeliveryMethod);

				Cursor.Current = oldCursor;

				return list;
			}
		}

		public int CurrentConsoleUserId
		{
			get
			{
				return _currentConsoleUserId;
			}
			set
			{
				_currentConsoleUserId = value;
			}
		}

		/// <summary>
		/// Returns the "SoftwareDistributionTask.DefaultDeliveryMethodName" delivery method object.
		/// </summary>
		public DefaultDeliveryMethod DefaultDM
		{
			// Created on first use and then kept for the life of the page.
			get
			{
				if (_defaultDM == null)
				{
					_defaultDM = DefaultDeliveryMethod.GetInstance(ScheduledTaskPanelManager.ConnectionString);
				}

				return _defaultDM;
			}
		}

		private int DefaultDeliveryMethodIndex
		{
			// Returns 0 when the user has no methods. Otherwise it returns the first combo item
			// whose ToString equals the default name, for example 1 when the items are "A",
			// "Default" and "C" and the default is "Default".
			get
			{
				int idx = 0;
				if (Methods == null || Methods.Count < 1)
				{
					return idx;
				}

				//start by assuming it's the first item in the list
				idx = 0;

				//search for the default in our collection
				for (int i = 0; i < this.comboBoxDeliveryMethod.Items.Count; i++)
				{
					if (this.comboBoxDeliveryMethod.Items[i].ToString() == DefaultDM.DefaultDeliveryMethodName)
					{
						idx = i;
						break;	
					}
				}

				return idx;
			}
		}


		private bool IsSoftwareDistributionTask
		{
			get
			{
				// A type test on the task, not the task's IsSoftwareDistribution flag.
				return (this.ScheduledTaskPanelManager.Task as SoftwareDistributionTask) != null;
			}
		}

		/// <summary>
		/// The method is committed first, because the description text and IsPortalGroupingEnabled
		/// both read the newly selected method.
		/// </summary>
		private void comboBoxDeliveryMethod_SelectedIndexChanged(object sender, EventArgs e)
		{					
			SelectDeliveryMethod();
			this.ToggleDescriptionText();
            this.HandleGroupTagTextBox();
		}

		protected void ToggleDescriptionText()
		{
			// Cleared first, so "None" or a method without a description shows a blank label.
			_descriptionTextLabel.Text = "";

			if (this.comboBoxDeliveryMethod.SelectedItem != null && (this.comboBoxDeliveryMethod.SelectedItem is DeliveryMethod))
			{
				DeliveryMethod deliveryMethodItem = (DeliveryMethod) this.comboBoxDeliveryMethod.SelectedItem;

				//start with a fresh label, we only want to show the description if it exists.

				if (deliveryMethodItem.Description != null)
				{
					//update our description
					_descriptionTextLabel.Text = deliveryMethodItem.Description;
				}
			}
		}

		private void groupTextBox_TextChanged(object sender, EventArgs e)
		{
			// Empty text is ignored, so the blanking done by HandleGroupTagTextBox does not wipe
			// the stored tag.
			if (!string.IsNullOrEmpty(groupTextBox.Text))
			{
				this.ScheduledTaskPanelManager.Task._eTask.groupTag = groupTextBox.Text;
			}
		}
	}
	/// <summary>
	/// Holds four method lists, each loaded on its first read and filtered by ConsoleUserId.
	/// GetInstance returns a new cache on every call, so pages never share lists.
	/// </summary>
	class DeliveryMethodCache
	{
		private System.Collections.ArrayList _multicast;
		private System.Collections.ArrayList _policy;
		private System.Collections.ArrayList _policySupportedPush;
		private System.Collections.ArrayList _push;
		private int _consoleUserId = 1;

		private DeliveryMethodCache()
		{
			ResetAll();
		}

		public static DeliveryMethodCache GetInstance()
		{
			return new DeliveryMethodCache();
		}

		#region Properties
		public int ConsoleUserId
		{
			get
			{
				return _consoleUserId;
			}
			set
			{
				_consoleUserId = value;
			}
		}


		public System.Collections.ArrayList Multicast
		{
			get
			{
				return LoadIfNull(DELIVERY_METHODS.MULTICAST, ref _multicast);
			}
			set
			{
				_multicast = value;
			}
		}


		public System.Collections.ArrayList Policy
		{
			get
			{
				return LoadIfNull(DELIVERY_METHODS.POLICY, ref _policy);
			}
			set
			{
				_policy = value;
			}
		}


		public System.Collections.ArrayList PolicySupportedPush
		{
			get
			{
				return LoadIfNull(DELIVERY_METHODS.SUPPORTEDPUSH, ref _policySupportedPush);
			}
			set
			{
				_policySupportedPush = value;
			}
		}


		public System.Collections.ArrayList Push
		{
			get
			{
				return LoadIfNull(DELIVERY_METHODS.PUSH, ref _push);
			}
			set
			{
				_push = value;
			}
		}

		#endregion
		
		/// <summary>
		/// The ref parameter lets each property fill its own backing field. The user id is applied
		/// only when a list is loaded, so lists loaded earlier keep the old user's filter until
		/// ResetAll runs. A null result is fetched again on the next read.
		/// </summary>
		public System.Collections.ArrayList LoadIfNull(DELIVERY_METHODS dmType, ref System.Collections.ArrayList list)
		{
			if (list != null)
			{
				return list;
			}

			DeliveryMethodTypes dmt = new DeliveryMethodTypes(Global.ConnectionString, dmType);
			dmt.Filter = VIEW_FILTERS.USER_OR_USER_GROUP;
			dmt.ConsoleUserIdn = this.ConsoleUserId;
			list = dmt.GetMethods();
			return list;
		}

		/// <summary>
		/// Every type other than MULTICAST, POLICY and PUSH, including SUPPORTEDPUSH, is served
		/// from the PolicySupportedPush list.
		/// </summary>
		public System.Collections.ArrayList GetByType(DELIVERY_METHODS dmType)
		{
			switch (dmType)
			{
				case DELIVERY_METHODS.MULTICAST:
					return this.Multicast;
				case DELIVERY_METHODS.POLICY:
					return this.Policy;
				case DELIVERY_METHODS.PUSH:
					return this.Push;
				default:
					return this.PolicySupportedPush;
			}
		}

		/// <summary>
		/// Sets every list to null through its setter, so each property reloads on its next read.
		/// </summary>
		public void ResetAll()
		{
			this.Multicast = null;
			this.Policy = null;
			this.PolicySupportedPush = null;
			this.Push = null;
		}

	}
}
