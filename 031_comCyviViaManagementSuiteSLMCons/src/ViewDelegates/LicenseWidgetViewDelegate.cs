/*
 * Runs the license panel of the console. It fills the license group and license lists from an
 * ILicenseGroupProvider, keeps a navigator list (a root entry plus any group drilled into) in step
 * with the selection, slides between the groups panel and the licenses panel with storyboards, and
 * turns toolbar clicks into SLMController requests. InitializeLicenseWidget must run after the
 * list view delegates are assigned through their properties, because it uses them at once. Every
 * click goes through the Handle methods of the State handling region, which select items according
 * to _currentState and then move it to a new state. _currentSelection then decides what
 * GetLicenseList, GetLicenseList2 and GetProductComplianceList return, and SetLicenseListSource
 * turns those results into rows.
 */
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using CyviVia.ManagementSuite.Diagnostics;
using SLM.Console.Component;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using SlmProperties = com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using System.Windows;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
  /// <summary>
  /// Holds the selection, panel and navigator state of the license panel; list contents come from
  /// _provider, and every add, edit, delete or compliance request is passed on to SLMController.
  /// </summary>
  public class LicenseWidgetViewDelegate : SLMViewDelegate
  {
    /// <summary>
    /// Logger name used by HandleComplianceException.
    /// </summary>
    private const string SLMLicenseWidgetViewDelegateLogType = "LicenseWidgetViewDelegate";

    /// <summary>
    /// Set only by InitializeLicenseWidget, so RefreshList, GetLicenseList2 and the slice helpers
    /// fail with a null reference if called before it.
    /// </summary>
    private ILicenseGroupProvider _provider;
    /// <summary>
    /// Assigned through the LicenseGroupListViewDelegate property; InitializeLicenseWidget and
    /// RefreshList push group arrays into it.
    /// </summary>
    private LicenseGroupListViewDelegate _lglvd;
    /// <summary>
    /// Starts as the enum's default value and changes only in InitializeLicenseWidget,
    /// ChevronFromElementToGroup2 and the two slide methods.
    /// </summary>
    private LicensePanelEnum _currentPanel;
    /// <summary>
    /// Last group selected in the list or as a navigator; EditLicense, DeleteLicense, RefreshList
    /// and the compliance queries all read it.
    /// </summary>
    private LicenseGroup _currentLicenseGroup;
    /// <summary>
    /// Cleared on every slide back to the groups panel, so EditLicense and DeleteLicense then fall
    /// back to the current group.
    /// </summary>
    private LicenseSlice _currentLicenseSlice;
    private LicenseListViewDelegate _llvd;
    /// <summary>
    /// Its SelectedComputerGroupListItemId is the computer group passed to every compliance query.
    /// </summary>
    private ComputerGroupListViewDelegate _cglvd;
    /// <summary>
    /// Array most recently bound to LicensePanelListView by SetLicenseListSource.
    /// </summary>
    private LicenseSlice[] _LicenseList;
    /// <summary>
    /// Always the first entry of _licenseNavigators after initialization.
    /// </summary>
    private RootNavigator _currentRootNavigator;
    /// <summary>
    /// Bound as ItemsSource of LicenseNavigatorListBox; index 0 is the root, and a drilled-into
    /// group is appended after it.
    /// </summary>
    private List<INavigator> _licenseNavigators;
    /// <summary>
    /// Whichever navigator, group or license slice was selected last; SetEnablings and the
    /// GetLicenseList and GetProductComplianceList methods branch on its runtime type.
    /// </summary>
    private IChevronWidgetSelectable _currentSelection;
    private IChevronWidgetSelectable _selectedNavigator;
    private IChevronWidgetSelectable _selectedListGroupItem;
    private IChevronWidgetSelectable _selectedListItem;
    /// <summary>
    /// Foreground captured at construction so the red brush set by ShowComplianceCalculationNeeded
    /// can be undone later.
    /// </summary>
    private SolidColorBrush _complianceCalculationTimeStampBrush;
    /// <summary>
    /// States of the click handling in the State handling region; InitializeLicenseWidget starts at
    /// ss, and each Handle method ends by setting the state it leaves behind.
    /// </summary>
    private enum LicenseWidgetState
    {
      ss,
      s0,
      s01,
      s02,
      s021
    }
    private LicenseWidgetState _currentState;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="SLMForm"></param>
    public LicenseWidgetViewDelegate(SLM_form SLMForm)
      : base(SLMForm)
    {
      // Reads the brush the layout gave the timestamp text before any code changes it.
      _complianceCalculationTimeStampBrush = (SolidColorBrush)UIbase.ComplianceCalculationTimeStamp.Foreground;

    }

    /// <summary>
    /// Provider of the license data
    /// </summary>
    public ILicenseGroupProvider Provider
    {
      get
      {
        return _provider;
      }
    }

    /// <summary>
    /// Delegate determines which panel to display using license group and 
    /// license navigators. In LicenseGroup panel, it will show license groups;
    /// in License panel, it will show licenses within the specific license group.
    /// </summary>
    public LicensePanelEnum CurrentPanel
    {
      get
      {
        return _currentPanel;
      }
    }

    /// <summary>
    /// Gets the IChevronWidgetSelectable, which can be whether an Item in list
    /// or a navigator in a list
    /// </summary>
    public IChevronWidgetSelectable CurrentSelection
    {
      get
      {
        return _currentSelection;
      }
    }

    /// <summary>
    /// Sets up the widget to receive focus and display info for license
    /// </summary>
    /// <param name="inProvider"></param>
    public void InitializeLicenseWidget(ILicenseGroupProvider inProvider)
    {
      // Stored first because every later step, including RefreshList, reads the provider.
      _provider = inProvider;

      // Get license groups from provider and give to LicenseGroupListViewDelegate
      LicenseGroup[] licenseGroups = _provider.GetLicenseGroups();
      // Set license group list with license groups
      _lglvd.SetLicenseGroupList(licenseGroups);



      ////// Set Licenses lists to empty
      UIbase.LicenseListBox.ItemsSource = null;
      // ItemsSource is nulled first because WPF throws when Items is changed while a source is
      // bound; the same null, clear, rebind order is used for every list below.
      UIbase.LicenseListBox.Items.Clear();


      // final housekeeping:
      // If we're not on the license groups panel, slide back
      if (_currentPanel == LicensePanelEnum.Licenses)
      {
        // Plays the slide back while _currentSelection still holds the old selection, so
        // SetEnablings inside it works on that selection.
        SlidePanelFromLicensesToGroups();
      }

      // Resets the click state machine; from ss, only a click on the root navigator, a group
      // navigator or a drill-down changes the selection.
      _currentState = LicenseWidgetState.ss;

      // create new license navigator list
      _licenseNavigators = new List<INavigator>();
      // Create our special, root license navigator
      _currentRootNavigator = new RootNavigator(com.CyviVia.ManagementSuite.SLM.Console.View.Properties.Resources.AllLicenseGroups, licenseGroups.Length);
      _licenseNavigators.Add(_currentRootNavigator);

      // The list box that shows the navigators should use our friendly license navigator list as its source
      UIbase.LicenseNavigatorListBox.ItemsSource = _licenseNavigators;
      // Set our selected navigator to the root navigator
      UIbase.LicenseNavigatorListBox.SelectedItem = _currentRootNavigator;
      // Makes the root the current selection, so the first GetLicenseList call aggregates licenses
      // from all groups.
      _currentSelection = _currentRootNavigator;

      // Set buttons that toggle auto-entity display
      SetAutoEntityButtons(_lglvd.ShowAutoGroups);

      // Set after the slide so RefreshList below takes the groups branch and fetches the groups a
      // second time.
      _currentPanel = LicensePanelEnum.LicenseGroups;
      _currentLicenseGroup = null;
      RefreshList();

      // Also hides the progress bar if a compliance calculation was being shown.
      RefreshLastComplianceCalculationTimeStamp();
      SetEnablings();
    }

    /// <summary>
    /// Swaps the timestamp and the calculate button for the in-progress text and progress bar;
    /// RefreshLastComplianceCalculationTimeStamp swaps them back.
    /// </summary>
    public void ShowComplianceCalculationInProgress()
    {

      UIbase.ComplianceCalculationTimeStamp.Visibility = System.Windows.Visibility.Hidden;
      UIbase.btnCalculateCompliance.Visibility = Visibility.Hidden;
      UIbase.ComplianceCalculationInProgress.Visibility = Visibility.Visible;
      UIbase.progBarCalculateCompliance.Visibility = Visibility.Visible;

    }


    private void RefreshLastComplianceCalculationTimeStamp()
    {
      // Null means no calculation has ever been recorded.
      DateTime? complianceLastUpdateDateTime = SLMController.GetComplianceLastUpdateDateTime();
      string complianceLabel = null;

      // IsVisible is true only while the bar is actually rendered, so the swap back happens only
      // while the bar is on screen.
      if (UIbase.progBarCalculateCompliance.IsVisible)
      {
        UIbase.ComplianceCalculationInProgress.Visibility = Visibility.Hidden;
        UIbase.progBarCalculateCompliance.Visibility = Visibility.Hidden;
        UIbase.ComplianceCalculationTimeStamp.Visibility = Visibility.Visible;
        UIbase.btnCalculateCompliance.Visibility = Visibility.Visible;
      }

      if (complianceLastUpdateDateTime == null)
      {
        complianceLabel = SlmProperties.Resources.Never;
      }
      else
      {
        // DateTime.ToString uses the current culture's general date and time format.
        complianceLabel = complianceLastUpdateDateTime.Value.ToString();
      }
      UIbase.ComplianceCalculationLabel.Visibility = System.Windows.Visibility.Visible;
      // Restores the original brush in case ShowComplianceCalculationNeeded turned the text red.
      UIbase.ComplianceCalculationTimeStamp.Foreground = _complianceCalculationTimeStampBrush;
      UIbase.ComplianceCalculationTimeStamp.Text = complianceLabel;
    }

    public void ShowComplianceCalculationNeeded()
    {
      // The label is collapsed and the timestamp shows the red resource text until
      // RefreshLastComplianceCalculationTimeStamp runs again.
      UIbase.ComplianceCalculationLabel.Visibility = System.Windows.Visibility.Collapsed;
      UIbase.ComplianceCalculationTimeStamp.Foreground = new SolidColorBrush(Colors.Red);
      UIbase.ComplianceCalculationTimeStamp.Text = SlmProperties.Resources.CalculationNeeded;
    }




    /// <summary>
    /// Gets the current list model from the provider and use this model to recreate
    /// the members of the ObservableCollection for displaying the updated lists.
    /// </summary>
    public void RefreshList()
    {
      // Reloads only the list of the visible panel; on the licenses panel with no current group
      // nothing is reloaded.
      if (_currentPanel == LicensePanelEnum.LicenseGroups)
      {
        LicenseGroup[] licenseGroups = _provider.GetLicenseGroups();
        // Set license group list with license groups
        _lglvd.SetLicenseGroupList(licenseGroups);
      }
      else if (LicensePanelEnum.Licenses == _currentPanel && _currentLicenseGroup != null)
      {
        // The provider determines which licenses are available
        LicenseSlice[] licenseSlice = GetFreshLicenseSlices(_currentLicenseGroup);
        // Set license group list with license groups
        _llvd.SetLicenseList(licenseSlice);
      }
    }



    public void LicenseGroupSelectionChanged2(object sender, System.Windows.RoutedEventArgs args)
    {
      // The as cast gives null for a cleared selection, and the early return keeps
      // _currentLicenseGroup null in that case.
      _currentLicenseGroup = ((ListBox)sender).SelectedItem as LicenseGroup;
      if (_currentLicenseGroup == null)
      {
        return;
      }
      // The state machine decides whether this click changes the selection.
      this.HandleClickOnLicenseGroup(_currentLicenseGroup);
      SetEnablings();
    }



    public void LicenseSelectionChanged2(object sender, System.Windows.RoutedEventArgs args)
    {
      // Same null guard as for groups: a cleared license selection is ignored.
      _currentLicenseSlice = ((ListBox)sender).SelectedItem as LicenseSlice;
      if (_currentLicenseSlice == null)
      {
        return;
      }
      this.HandleClickOnLicense(_currentLicenseSlice);

      SetEnablings();
    }


    /// <summary>
    /// Determines which list to search based upon which panel is active and
    /// what other selection criteria there is on the panel
    /// </summary>
    /// <param name="findString"></param>
    public void SelectItemByText(string findString)
    {
      // Group search matches a fragment of the name, license search matches a prefix; both act
      // only when the match differs from the current item, and scroll it into view.
      switch (CurrentPanel)
      {

        case LicensePanelEnum.LicenseGroups:
          LicenseGroup lgFound = _lglvd.GetLicenseGroupByNameFragment(findString);
          // The check against _currentLicenseGroup avoids resetting the selection and scroll
          // position when typing more of the same name.
          if (lgFound != null && lgFound != _currentLicenseGroup)
          {
            _currentLicenseGroup = lgFound;
            UIbase.LicenseGroupListBox.SelectedItem = _currentLicenseGroup;
            UIbase.LicenseGroupListBox.ScrollIntoView(_currentLicenseGroup);
            SetEnablings();
          }
          break;

        case LicensePanelEnum.Licenses:
          LicenseSlice licenseFound = _llvd.GetLicenseSliceByNamePrefix(findString);
          if (licenseFound != null && licenseFound != _currentLicenseSlice)
          {
            _currentLicenseSlice = licenseFound;
            UIbase.LicenseListBox.SelectedItem = _currentLicenseSlice;
            UIbase.LicenseListBox.ScrollIntoView(_currentLicenseSlice);
            SetEnablings();
          }
          break;
      }

    }

    public void DrillDownOnSelectedItem(object inLicenseGroup)
    {
      // A non-null item that is not a LicenseGroup reaches HandleDrillOnLicenseGroup as null
      // through the as cast.
      if (inLicenseGroup != null)
      {
        this.HandleDrillOnLicenseGroup(inLicenseGroup as LicenseGroup);
      }
    }



    /// <summary>
    /// Slides the panels from the License back to the LicenseGroup
    /// </summary>
    public void ChevronFromElementToGroup2(RootNavigator inRootNavigator)
    {

      // Change the current panel
      _currentPanel = LicensePanelEnum.LicenseGroups;
      // Trims every navigator after the given root, leaving only the root in the list.
      RemoveNavigatorsBelow(inRootNavigator);

      // The same storyboard SlidePanelFromLicensesToGroups plays.
      Storyboard animationSlide = (Storyboard)UIbase.FindResource("LicenseFirstRight");
      animationSlide.Begin();
      // SetNavigatorSelection returns at once when there is no current group.
      SetNavigatorSelection(_currentLicenseGroup);
      _currentLicenseSlice = null;
      SetEnablings();
    }

    public void HandleLicenseShowAutos(bool inShow)
    {
      // Only the groups panel has an auto-entity filter; on the licenses panel the buttons still
      // flip but no list changes.
      switch (_currentPanel)
      {
        case LicensePanelEnum.LicenseGroups:
          _lglvd.ShowAutoGroups = inShow;
          break;
        case LicensePanelEnum.Licenses:
          break;
      }
      SetAutoEntityButtons(inShow);
    }

    /// <summary>
    /// When the 'Add License' menu item is selected, this method receives
    /// the &Delegate that will talk to the &Controller
    /// </summary>
    /// <param name="sender">object that passed in the event</param>
    /// <param name="args">event properties</param>
    public void AddLicense(object sender, System.Windows.RoutedEventArgs args)
    {
      // The controller handles the whole add flow; no selection is needed.
      SLMController.LicenseAddRequested();
    }

    /// <summary>
    /// When the 'Edit' menu item is selected, this method informs
    /// the &LicenseWidgetDelegate of an edit request from the user
    /// </summary>
    /// <param name="sender">object that passed in the event</param>
    /// <param name="args">event properties</param>
    /// 
    public void EditLicense(object sender, System.Windows.RoutedEventArgs args)
    {
      // A selected license takes priority over a selected group, so with both set this edits the
      // license.
      if (_currentLicenseSlice != null)
      {
        SLMController.LicenseEditRequested();
      }
      else if (_currentLicenseGroup != null)
      {
        SLMController.LicenseGroupDetailRequested(_currentLicenseGroup.ID);
      }
    }

    /// <summary>
    /// When the 'Delete License' menu item is selected, this method tells 
    /// the &LicenseWidgetDelegate of a delete request from the user
    /// </summary>
    /// <param name="sender">object that passed in the event</param>
    /// <param name="args">event properties</param>
    public void DeleteLicense(object sender, System.Windows.RoutedEventArgs args)
    {

      // Same priority as EditLicense: the license is deleted when one is selected, otherwise the
      // current group.
      if (_currentLicenseSlice != null)
      {
        bool? retVal = Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.validateDeleteLicense", _currentLicenseSlice.Name), "");
        // Confirmation returns a nullable bool; only true proceeds, while false or null cancel.
        if (retVal == true)
        {
          // Tell the &Controller about the LicenseID of the Item to be deleted
          SLMController.LicenseDeleteRequested();
        }
      }
      else if (_currentLicenseGroup != null)
      {
        DeleteLicenseGroup();
      }

    }

    private void DeleteLicenseGroup()
    {
      // Only User type groups can be deleted; for other types the call does nothing and shows no
      // message.
      if (_currentLicenseGroup.LicenseGroupType == LicenseGroupTypeEnum.User)
      {
        bool? retVal = Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.validateDeleteLicenseGroup", _currentLicenseGroup.Name), "");
        if (retVal == true)
        {
          SLMController.LicenseGroupRemoveRequested(_currentLicenseGroup.ID);
        }
      }
    }

    public void AddLicenseGroup(object sender, System.Windows.RoutedEventArgs args)
    {

      // The request is always sent with a parent id of 0.
      int parentId = 0;
      SLMController.LicenseGroupAddRequested(parentId);
    }

    public void RequestAddLicenseToGroup(object sender, System.Windows.RoutedEventArgs args)
    { }

    public void RemoveLicenseFromGroup(object sender, System.Windows.RoutedEventArgs args)
    {

    }

    /// <summary>
    /// Resets the toolbar to its defaults, then enables Edit and Delete for a User group or any
    /// license slice; root navigators leave them disabled. The permission check runs last, so it
    /// overrides everything before it.
    /// </summary>
    private void SetEnablings()
    {

      // With no selection the buttons keep whatever state they had before.
      if (_currentSelection == null)
        return;

      Type t = _currentSelection.GetType();
      if (t == null)
        return;

      // buttons/menu items
      UIbase.license_AddElementButton.IsEnabled = true;
      // Add, Add Group and Import are on for every selection; Edit and Delete start off and are
      // enabled only below.
      UIbase.license_AddGroupButton.IsEnabled = true;
      UIbase.license_EditButton.IsEnabled = false;
      UIbase.license_DeleteButton.IsEnabled = false;
      UIbase.license_ImportButton.IsEnabled = true;

      if (typeof(LicenseGroup).IsAssignableFrom(t))
      {
        LicenseGroup lg = _currentSelection as LicenseGroup;

        // Non-User groups can be viewed but not edited or deleted.
        if (lg.GroupType == GroupTypeEnum.User)
        {
          UIbase.license_EditButton.IsEnabled = true;
          UIbase.license_DeleteButton.IsEnabled = true;
        }
      }
      else if (typeof(LicenseSlice).IsAssignableFrom(t))
      {
        UIbase.license_EditButton.IsEnabled = true;
        UIbase.license_DeleteButton.IsEnabled = true;
      }

      // Disable all if user is not allowed to edit licenses
      if (!SLMController.canEdit())
      {
        // Without edit rights every button is disabled whatever is selected.
        UIbase.license_AddElementButton.IsEnabled = false;
        UIbase.license_AddGroupButton.IsEnabled = false;
        UIbase.license_EditButton.IsEnabled = false;
        UIbase.license_DeleteButton.IsEnabled = false;
        UIbase.license_ImportButton.IsEnabled = false;

        // The context menu is only hidden here; this method never makes it visible again.
        UIbase.LicenseListView.ContextMenu.Visibility = System.Windows.Visibility.Hidden;
      }
    }
    /// <summary>
    /// Must be set before InitializeLicenseWidget, which calls into it straight away.
    /// </summary>
    public LicenseGroupListViewDelegate LicenseGroupListViewDelegate
    {
      get
      {
        return _lglvd;
      }
      set
      {
        _lglvd = value;
      }
    }
    public LicenseListViewDelegate LicenseListViewDelegate
    {
      get
      {
        return _llvd;
      }
      set
      {
        _llvd = value;
      }
    }
    /// <summary>
    /// Needed by the compliance query methods for the selected computer group id.
    /// </summary>
    public ComputerGroupListViewDelegate ComputerGroupListViewDelegate
    {
      get
      {
        return _cglvd;
      }
      set
      {
        _cglvd = value;
      }
    }



    /// <summary>
    /// Hides both toggle buttons; SetAutoEntityButtons makes one of them visible again.
    /// </summary>
    private void HideAutoToggleButtons()
    {
      UIbase.LicenseAutoEntityShowButton.Visibility = System.Windows.Visibility.Hidden;
      UIbase.LicenseAutoEntityHideButton.Visibility = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// The two buttons are exclusive: while autos are shown only the hide button is visible, and
    /// while they are hidden only the show button is.
    /// </summary>
    private void SetAutoEntityButtons(bool inCurrentlyShowing)
    {
      System.Windows.Visibility visibleShow;
      System.Windows.Visibility visibleHide;
      if (inCurrentlyShowing)
      {
        visibleHide = System.Windows.Visibility.Hidden;
        visibleShow = System.Windows.Visibility.Visible;
      }
      else
      {
        visibleHide = System.Windows.Visibility.Visible;
        visibleShow = System.Windows.Visibility.Hidden;
      }

      // visibleHide goes to the Show button and visibleShow to the Hide button; with
      // inCurrentlyShowing true the Show button is Hidden and the Hide button Visible.
      UIbase.LicenseAutoEntityShowButton.Visibility = visibleHide;
      UIbase.LicenseAutoEntityHideButton.Visibility = visibleShow;
    }

    public void UpdateLicenseViews()
    {
      // A static flag on SLM_form can suppress the update request, for example while several
      // selection changes happen in a row.
      if (SLM_form.SuppressLicenseViewUpdate == true) { return; }
      SLMController.LicenseViewWantsUpdating();
    }

    /// <summary>
    /// Sets both the tracked selection and the navigator list box, then clears list selections that
    /// no longer apply: all of them for the root, only the license list for a group.
    /// </summary>
    private void SetNavigatorSelection(INavigator inNavigator)
    {
      if (inNavigator == null)
        return;

      _currentSelection = inNavigator;
      UIbase.LicenseNavigatorListBox.SelectedItem = inNavigator;

      Type navigatorType = inNavigator.GetType();
      if (typeof(RootNavigator).IsAssignableFrom(navigatorType))
      {
        UIbase.LicenseGroupListBox.SelectedItem = null;
        UIbase.LicenseListBox.SelectedItem = null;
      }
      else if (typeof(LicenseGroup).IsAssignableFrom(navigatorType))
      {
        UIbase.LicenseListBox.SelectedItem = null;
      }
    }


    /// <summary>
    /// Scrolls only when the list box does not already hold the group, so re-selecting keeps the
    /// scroll position.
    /// </summary>
    private void SetLicenseGroupSelection(LicenseGroup inLG)
    {
      _currentSelection = inLG;
      if (UIbase.LicenseGroupListBox.SelectedItem != inLG)
      {
        UIbase.LicenseGroupListBox.SelectedItem = inLG;
        UIbase.LicenseGroupListBox.ScrollIntoView(inLG);
      }
      UIbase.LicenseListBox.SelectedItem = null;
      UIbase.LicenseNavigatorListBox.SelectedItem = null;
    }

    /// <summary>
    /// Clears the navigator selection so that only the license list shows a highlighted item.
    /// </summary>
    private void SetLicenseSelection(LicenseSlice inLS)
    {
      _currentSelection = inLS;
      UIbase.LicenseListBox.SelectedItem = inLS;
      UIbase.LicenseNavigatorListBox.SelectedItem = null;
    }

    /// <summary>
    /// Hands the compliance records to the provider first, then chooses licenses exactly as
    /// GetLicenseList does.
    /// </summary>
    public LicenseSlice[] GetLicenseList2(ProductCompliance[] inProductComplianceRecords)
    {

      _provider.SetComplianceData(inProductComplianceRecords);

      List<LicenseSlice> slices = new List<LicenseSlice>();

      try
      {
        // A null _currentSelection throws here; the catch below absorbs it and the method returns
        // an empty array.
        Type currentSelectionType = _currentSelection.GetType();

        // Root navigator: licenses from all groups, or from the current group (see
        // GetSlicesFromLicenseGroups).
        if (typeof(IRootNavigator).IsAssignableFrom(currentSelectionType))
        {
          slices = GetSlicesFromLicenseGroups();
        }
        else if (typeof(LicenseGroup).IsAssignableFrom(currentSelectionType))
        {
          // GetLicenseSlices returns the current license slice if one is set, even though the
          // selection is a group, and otherwise the group's licenses.
          slices = GetLicenseSlices();
        }
        else if (typeof(LicenseSlice).IsAssignableFrom(currentSelectionType))
        {
          slices.Add(_currentSelection as LicenseSlice);
        }
      }
      catch (System.Exception)
      {
      }
      // Any failure inside the try block leaves the list as it was at that point, often empty.
      return slices.ToArray();
    }

    /// <summary>
    /// Same dispatch as GetLicenseList2 without pushing compliance data to the provider.
    /// </summary>
    public LicenseSlice[] GetLicenseList()
    {

      List<LicenseSlice> slices = new List<LicenseSlice>();

      try
      {
        Type currentSelectionType = _currentSelection.GetType();

        if (typeof(IRootNavigator).IsAssignableFrom(currentSelectionType))
        {
          slices = GetSlicesFromLicenseGroups();
        }
        else if (typeof(LicenseGroup).IsAssignableFrom(currentSelectionType))
        {
          slices = GetLicenseSlices();
        }
        else if (typeof(LicenseSlice).IsAssignableFrom(currentSelectionType))
        {
          slices.Add(_currentSelection as LicenseSlice);
        }
      }
      catch (System.Exception)
      {
      }
      return slices.ToArray();
    }
    public ProductCompliance[] GetProductComplianceList()
    {
      ProductCompliance[] productComplianceRecords = null;
      // Unlike the GetLicenseList methods this has no catch, so a null selection throws to the
      // caller.
      Type currentSelectionType = _currentSelection.GetType();

      if (typeof(IRootNavigator).IsAssignableFrom(currentSelectionType))
      {
        // For a selection of another type the result stays null.
        productComplianceRecords = GetComplianceRecordsForAllLicenses();
      }
      else if (typeof(LicenseGroup).IsAssignableFrom(currentSelectionType))
      {
        productComplianceRecords = GetComplianceRecordsFromLicenseGroup(_currentLicenseGroup);
      }
      else if (typeof(LicenseSlice).IsAssignableFrom(currentSelectionType))
      {
        productComplianceRecords = GetComplianceRecordsFromLicense(_currentLicenseSlice);
      }

      return productComplianceRecords;
    }

    public void ViewProductCoverings(ProductSlice inProductSlice)
    {
      Product_Covering_Details productDetailsDialog = new Product_Covering_Details();
      // The interop helper sets the host window handle as the dialog's owner, so the WPF dialog
      // stays above and modal to that window; ShowDialog blocks until it closes.
      WindowInteropHelper helper = new WindowInteropHelper(productDetailsDialog);
      helper.Owner = UIContainer.Handle;
      productDetailsDialog.ShowDialog();
    }

    /// <summary>
    /// Gets a list of license view objects that exist in all license groups (the way they are now filtered)
    /// </summary>
    /// <returns>A (possibly) empty list of license slice objects</returns>
    private List<LicenseSlice> GetSlicesFromLicenseGroups()
    {
      List<LicenseSlice> slices = new List<LicenseSlice>();

      // With the root selected this is true and licenses from every group are merged; it is false
      // only when the current group itself is the selection.
      if (CurrentSelection != _currentLicenseGroup)
      {
        // If "All Licenses" is selected then we show all licenses in all groups
        LicenseGroup[] lgGroups = _provider.GetLicenseGroups();
        // Dedupes by license ID across groups, keeping the first copy and its position: groups
        // [1,2] and [2,3] give [1,2,3].
        Dictionary<int, LicenseSlice> slicesById = new Dictionary<int, LicenseSlice>();
        if (lgGroups != null)
        {
          List<LicenseSlice> licenseSlices;
          // iterate over each license group
          foreach (LicenseGroup lg in lgGroups)
          {
            // Uses the second variant, which reads the provider the same way as the fresh one.
            licenseSlices = GetSliceListFromLicenseGroup2(lg);
            foreach (LicenseSlice licenseSlice in licenseSlices)
            {
              if (!slicesById.ContainsKey(licenseSlice.ID))
              {
                slices.Add(licenseSlice);
                slicesById.Add(licenseSlice.ID, licenseSlice);
              }
            }

          }
        }
      }
      else
      {
        // Otherwise, we show only the licenses in the selected group
        slices = GetSliceListFromLicenseGroup(_currentLicenseGroup);
      }
      return slices;
    }

    /// <summary>
    /// Copies the provider's slices for the group into a list, dropping repeats as judged by
    /// Equals.
    /// </summary>
    private List<LicenseSlice> GetSliceListFromLicenseGroup(LicenseGroup group)
    {
      List<LicenseSlice> sliceList = new List<LicenseSlice>();
      LicenseSlice[] sliceArray = GetFreshLicenseSlices(group);
      foreach (LicenseSlice lSlice in sliceArray)
      {
        if (!sliceList.Contains(lSlice))
        {
          sliceList.Add(lSlice);
        }
      }
      return sliceList;
    }

    /// <summary>
    /// Same as GetSliceListFromLicenseGroup but goes through GetStaleLicenseSlices.
    /// </summary>
    private List<LicenseSlice> GetSliceListFromLicenseGroup2(LicenseGroup group)
    {
      List<LicenseSlice> sliceList = new List<LicenseSlice>();
      LicenseSlice[] sliceArray = GetStaleLicenseSlices(group);
      foreach (LicenseSlice lSlice in sliceArray)
      {
        if (!sliceList.Contains(lSlice))
        {
          sliceList.Add(lSlice);
        }
      }
      return sliceList;
    }

    private List<LicenseSlice> GetLicenseSlices()
    {
      List<LicenseSlice> licenseSlices = new List<LicenseSlice>();

      // A selected license wins over the group, giving a one-item list.
      if (_currentLicenseSlice != null)
      {
        licenseSlices.Add(_currentLicenseSlice);
      }
      else if (_currentLicenseGroup != null)
      {
        // With neither a license nor a group set, the result is an empty list.
        licenseSlices = GetSliceListFromLicenseGroup2(_currentLicenseGroup);
      }

      return licenseSlices;
    }

    /// <summary>
    /// Gets or generates a {@link ProductCompliance} array keyed by the license group ID.
    /// </summary>
    /// <returns>possibly null array of ProductCompliance objects</returns>
    public ProductCompliance[] GetComplianceRecordsForAllLicenses()
    {
      // Asks for every license group of the selected computer group by passing -1 and an empty
      // name in place of a group.
      return SLMController.Component.GetProductComplianceByLicenseGroup(_cglvd.SelectedComputerGroupListItemId, -1, "");
    }

    /// <summary>
    /// Gets or generates a {@link ProductCompliance} array keyed by the user group ID.
    /// This list only contains ProductCompliance objects that the user group has access to
    /// </summary>
    public ProductCompliance[] GetComplianceRecordsFromLicenseGroup(LicenseGroup inLicenseGroup)
    {
      ProductCompliance[] group = null;
      // A null group falls back to the same all-groups query as
      // GetComplianceRecordsForAllLicenses.
      if (inLicenseGroup == null)
      {
        group = SLMController.Component.GetProductComplianceByLicenseGroup(_cglvd.SelectedComputerGroupListItemId, -1, "");
      }
      else
      {
        int cgId = _cglvd.SelectedComputerGroupListItemId;
        // The group's ID and name narrow the query to that group.
        group = SLMController.Component.GetProductComplianceByLicenseGroup(cgId, inLicenseGroup.ID, inLicenseGroup.Name);
      }
      return group;
    }

    public ProductCompliance[] GetComplianceRecordsFromLicense(LicenseSlice inLicenseSlice)
    {
      // A null license gives null rather than an empty array.
      if (inLicenseSlice == null)
        return null;
			
      ProductCompliance[] prodComplianceResult = SLMController.Component.GetProductComplianceByLicense(_cglvd.SelectedComputerGroupListItemId, inLicenseSlice.ID);
      List<ProductCompliance> complainceResult = new List<ProductCompliance>();
      
      // Keeps only products whose license list names this license ID; a product returned without
      // it is dropped.
      foreach (ProductCompliance prodCompliance in prodComplianceResult)
      {
        bool add = false;
        foreach (LicenseCompliance comp in prodCompliance.Licenses)
        {
          // Keeps looping after a match; any one match is enough to keep the product.
          if (comp.LicenseView.ID == inLicenseSlice.ID)
            add = true;
        }

        if (add)
          complainceResult.Add(prodCompliance);
      }
      
      return complainceResult.ToArray();

    }

    /// <summary>
    /// Sets the list source for Items in the list. This processes the product compliance data and sets up a slick
    /// binding object for the list view control.
    /// </summary>
    /// <param name="licenseSlices"></param>
    /// <param name="productComplianceRecords"></param>
    public void SetLicenseListSource(LicenseSlice[] licenseSlices, ProductCompliance[] productComplianceRecords)
    {
      // The array itself is kept and bound, not a copy.
      _LicenseList = licenseSlices;

      // Prepare one big clobber to eliminate build up of slice list
      UIbase.LicensePanelListView.ItemsSource = null;
      // Nulling and clearing before rebinding stops old rows from piling up, and avoids WPF's
      // error on changing Items while a source is bound.
      UIbase.LicensePanelListView.Items.Clear();
      UIbase.LicensePanelListView.ItemsSource = _LicenseList;

      // When the list is populated, we set the selection to nothing so that
      // when the panel slides into position, no rows are highlighted;
      UIbase.LicensePanelListView.SelectedIndex = -1;
      // Scrolls the list back to the top so the new content starts at its first row.
      ResetScroll(UIbase.LicensePanelListView);

      List<ProductComplianceDisplayRecord> compListDetails = new List<ProductComplianceDisplayRecord>();

      //Process the product compliance object to create a product & license rows
      int rowCounter = 0;
      foreach (ProductCompliance productCompliance in productComplianceRecords)
      {
        // NumNonCompliant is negated for display: a value of 3 is shown as -3 and -2 as 2.
        int numberOverLicensed = productCompliance.NumNonCompliant * -1;
        // Product row text is name plus version, for example "Name (v. 2.0 )", followed by
        // assigned, installed and the negated count.
        ProductComplianceDisplayRecord cdrProd = new ProductComplianceDisplayRecord(
            ((AElementSlice)productCompliance.ProductView).Name + " (v. " + productCompliance.ProductView.Version + " )",
            productCompliance.NumAssigned.ToString(),
            productCompliance.NumInstalled.ToString(),
            numberOverLicensed.ToString(), "", "", RowType.PRODUCT_ROW, rowCounter);

        //Add a product row        
        compListDetails.Add(cdrProd);

        //Add the licenses associated with this product
        foreach (LicenseCompliance licenseComp in productCompliance.Licenses)
        {
          // A license row shows only seats allocated and the text "license name - computer group
          // name"; the other columns stay empty.
          ProductComplianceDisplayRecord cdrLic = new ProductComplianceDisplayRecord(
              "",
              licenseComp.NumSeatsAllocated.ToString(),
              "",
              "",
              ((AElementSlice)licenseComp.LicenseView).Name + " - " + licenseComp.LicenseView.ComputerGroupName,
              "", RowType.LICENSE_ROW, rowCounter);

          compListDetails.Add(cdrLic);
        }
        // A product and its license rows share one rowCounter value; with two products of two
        // licenses each, rows get 0,0,0 then 1,1,1.
        rowCounter++;
      }

      // Prepare one big clobber to eliminate build up of product comp records
      UIbase.LicensePanelComplianceListView.ItemsSource = null;
      UIbase.LicensePanelComplianceListView.Items.Clear();
      // Bound as an array, so later changes to compListDetails would not show in the list.
      UIbase.LicensePanelComplianceListView.ItemsSource = compListDetails.ToArray();

      UIbase.LicensePanelComplianceListView.SelectedIndex = -1;
    }

    /// <summary>
    /// Appends and rebinds in one step so the list box shows the new navigator.
    /// </summary>
    private void AppendToNavigators(INavigator inNavigator)
    {
      _licenseNavigators.Add(inNavigator);
      RefreshNavigators();
    }

    /// <summary>
    /// Removes every navigator after the given one; if it is not in the list, nothing changes.
    /// </summary>
    private void RemoveNavigatorsBelow(INavigator inNavigator)
    {
      // Find this object in the list
      bool found = false;
      // Ends as the index of the match: for [root, A, B] and root it stays 0.
      int itemsInList = 0;
      foreach (INavigator navigator in _licenseNavigators)
      {
        if (navigator == inNavigator)
        {
          found = true;
          break;
        }
        itemsInList++;
      }

      // If find it, then cut the rest of the list
      if (found)
      {
        int index = itemsInList + 1;
        // From the example, index is 1 and RemoveRange(1, 2) leaves only [root]. The list box is
        // not rebound here.
        _licenseNavigators.RemoveRange(index, _licenseNavigators.Count - index);
      }
    }

    /// <summary>
    /// Rebinds the list box to _licenseNavigators so changes made through RemoveRange show up.
    /// </summary>
    private void RefreshNavigators()
    {
      UIbase.LicenseNavigatorListBox.ItemsSource = null;
      UIbase.LicenseNavigatorListBox.Items.Clear();
      UIbase.LicenseNavigatorListBox.ItemsSource = _licenseNavigators;
      ResetScroll(UIbase.LicenseNavigatorListBox);
    }



    /// <summary>
    /// Used when a license group is selected.
    /// </summary>
    /// <param name="inLicenseGroup"></param>
    private void SetSelectionToLicenseGroup(LicenseGroup inLicenseGroup)
    {
      // Selecting a group this way also clears any selected license, so Edit and Delete act on the
      // group.
      SetNavigatorSelection(inLicenseGroup);
      _currentLicenseSlice = null;
    }

    private void SetSelectionToLicenseRootNavigator(RootNavigator inRootNavigator)
    {
      if (LicensePanelEnum.Licenses == _currentPanel)
      {
        ChevronFromElementToGroup2(inRootNavigator);
        // ChevronFromElementToGroup2 trims the list without rebinding it, so the list box is
        // refreshed here.
        RefreshNavigators();

      }
      SetNavigatorSelection(inRootNavigator);
      // Requests new views even if the root was already selected.
      UpdateLicenseViews();
    }


    internal void CalculateCompliance(object sender, RoutedEventArgs args)
    {
      try
      {
        // The calculation starts only on an explicit true from the dialog.
        bool? retVal = Message_Confirmation.Show(com.CyviVia.ManagementSuite.SLM.Console.View.Properties.Resources.CalculateComplianceInformationMessage, com.CyviVia.ManagementSuite.SLM.Console.View.Properties.Resources.CalculateComplianceOptionMessage, Message_Confirmation.MessageType.Information);
        if (retVal == true)
        {
          // WinForms cursor because the console is hosted in a Windows Forms form; it stays a wait
          // cursor while the controller call runs.
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
          SLMController.CalculateCompliance();
        }
      }
      catch (Exception e)
      {
        // Any exception from the dialog or the controller is shown as an alert rather than passed
        // on.
        Message_Alert.Show(e.Message);
      }
      finally
      {
        // Runs whether the call succeeded, failed or was declined, so the cursor is always reset.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      }

    }

    public void HandleComplianceException(Exception e)
    {
      // Only the exception message is logged, not its stack trace.
      LogForNet.GetLogger(SLMLicenseWidgetViewDelegateLogType).Error("Compliance Exception: " + e.Message);

    }

    internal bool IsLicenseGroupNameValid(int Id, string newName)
    {
      return SLMController.IsLicenseGroupNameValid(Id, newName);
    }

    // Methods to instantiate list views.

    private LicenseSlice[] GetFreshLicenseSlices(LicenseGroup inLicenseGroup)
    {
      // Fresh and stale variants make the same provider call and return the provider's array as
      // is.
      LicenseSlice[] slices = _provider.GetLicenseSlices(inLicenseGroup);
      return slices;

    }
    private LicenseSlice[] GetStaleLicenseSlices(LicenseGroup inLicenseGroup)
    {
      LicenseSlice[] slices = _provider.GetLicenseSlices(inLicenseGroup);
      return slices;
    }

    #region State handling


    /// <summary>
    /// This is the primary method for determining what navigator is selected,
    /// how the panels are sliding, and when and what I do about verbs (add, edit,...)
    /// </summary>
    /// <param name="sender"></param>
    public void HandleClickOnNavigator(object sender)
    {
      // Root navigators are found by interface, group navigators by IGroup; any other item type is
      // ignored.
      object selected = (sender as ListBox).SelectedItem;
      if (selected == null)
      { return; }
      Type type = selected.GetType();

      if (typeof(IRootNavigator).IsAssignableFrom(type))
      {
        HandleClickOnAllNavigator();
      }
      else if (typeof(IGroup).IsAssignableFrom(type))
      {
        // An IGroup that is not a LicenseGroup is passed on as null.
        LicenseGroup group = selected as LicenseGroup;
        HandleClickOnLicenseGroupNavigator(group);
      }
    }

    public void HandleClickOnAllNavigator()
    {
      // From s02 or s021 the group navigator is removed and the panel slides back; from ss or s01
      // the root is just selected; from s0 nothing needs to change.
      switch (_currentState)
      {
        case LicenseWidgetState.ss:
          SelectLicenseNavigator(_currentRootNavigator);
          break;
        case LicenseWidgetState.s01:
          SelectLicenseNavigator(_currentRootNavigator);
          break;
        case LicenseWidgetState.s02:
          RemoveLicenseGroupFromNavigators();
          SelectLicenseNavigator(_currentRootNavigator);
          SlidePanelFromLicensesToGroups();
          break;
        case LicenseWidgetState.s021:
          RemoveLicenseGroupFromNavigators();
          SelectLicenseNavigator(_currentRootNavigator);
          SlidePanelFromLicensesToGroups();
          break;

      }
      // Every path ends in s0, even when no case matched.
      _currentState = LicenseWidgetState.s0;
    }

    public void HandleClickOnLicenseGroup(LicenseGroup inLicenseGroup)
    {
      // From s0 the group is selected; from s01 only if it differs from the current selection;
      // from s021 it is selected as a navigator; from ss and s02 the click changes nothing but the
      // state.
      switch (_currentState)
      {
        case LicenseWidgetState.s0:
          SelectLicenseGroup(inLicenseGroup);
          break;
        case LicenseWidgetState.s01:
          if (inLicenseGroup != _currentSelection)
          {
            SelectLicenseGroup(inLicenseGroup);
          }
          break;
        case LicenseWidgetState.s021:
          SelectLicenseNavigator(inLicenseGroup);
          break;
      }
      // Always ends in s01.
      _currentState = LicenseWidgetState.s01;
    }

    public void HandleClickOnLicenseGroupNavigator(LicenseGroup inLicenseGroup)
    {
      // From s0 and s021 the group navigator is selected; from s01 only when it differs; from ss
      // or s02 no selection happens.
      switch (_currentState)
      {
        case LicenseWidgetState.s0:
          SelectLicenseNavigator(inLicenseGroup);
          break;
        case LicenseWidgetState.s01:
          if (inLicenseGroup != _currentSelection)
          {
            SelectLicenseNavigator(inLicenseGroup);
          }
          break;
        case LicenseWidgetState.s021:
          SelectLicenseNavigator(inLicenseGroup);
          break;
      }
      // Always ends in s02.
      _currentState = LicenseWidgetState.s02;
    }

    public void HandleClickOnLicense(LicenseSlice inLicense)
    {
      // Licenses are selected from s01 and s02, from s021 only when different, and ignored from s0
      // and ss.
      switch (_currentState)
      {
        case LicenseWidgetState.s01:
          SelectLicense(inLicense);
          break;
        case LicenseWidgetState.s02:
          SelectLicense(inLicense);
          break;
        case LicenseWidgetState.s021:
          if (_currentSelection != inLicense)
          {
            SelectLicense(inLicense);
          }
          break;
        case LicenseWidgetState.s0:
          break;

      }
      // Ends in s021 even when the click was ignored from s0.
      _currentState = LicenseWidgetState.s021;
    }

    public void HandleDrillOnLicenseGroup(LicenseGroup inLicenseGroup)
    {
      // From s0 or s01 the group becomes a navigator and the panel slides to its licenses; from
      // s02 or s021 it is only selected in the group list; from ss nothing happens.
      switch (_currentState)
      {
        case LicenseWidgetState.s0:
          // The navigator is pushed before the slide, and stays in the list even when the slide is
          // skipped for a group without licenses.
          PushNewLicenseGroupNavigator(inLicenseGroup);
          SlidePanelFromGroupsToLicenses(inLicenseGroup);
          break;
        case LicenseWidgetState.s01:
          PushNewLicenseGroupNavigator(inLicenseGroup);
          SlidePanelFromGroupsToLicenses(inLicenseGroup);
          break;
        case LicenseWidgetState.s02:
          SelectLicenseGroup(inLicenseGroup);
          break;
        case LicenseWidgetState.s021:
          if (_currentSelection != inLicenseGroup)
          {
            SelectLicenseGroup(inLicenseGroup);
          }
          break;
      }
      // Always ends in s02.
      _currentState = LicenseWidgetState.s02;
    }

    /// <summary>
    /// The three Select methods call each other with null to clear the other lists; a null argument
    /// only clears its own list box, so the calls stop after one level.
    /// </summary>
    private void SelectLicenseNavigator(INavigator inNavigator)
    {
      UIbase.LicenseNavigatorListBox.SelectedItem = inNavigator;
      if (inNavigator != null)
      {
        // Clears the group and license list selections so that only the navigator shows as
        // selected.
        SelectLicenseGroup(null);
        SelectLicense(null);

        // Views are refreshed only when the selection actually changes, so re-clicking the same
        // navigator does not reload.
        if (_currentSelection != inNavigator)
        {
          _currentSelection = inNavigator;
          Type type = inNavigator.GetType();
          // For a group navigator the current group is updated too; the root leaves
          // _currentLicenseGroup as it was.
          if (typeof(IGroup).IsAssignableFrom(type))
          {
            _currentLicenseGroup = inNavigator as LicenseGroup;
          }
          UpdateLicenseViews();
        }
      }
    }

    /// <summary>
    /// Same pattern as SelectLicenseNavigator: clear the other two lists, then record and refresh
    /// only on a real change.
    /// </summary>
    private void SelectLicenseGroup(LicenseGroup inLicenseGroup)
    {
      UIbase.LicenseGroupListBox.SelectedItem = inLicenseGroup;
      if (inLicenseGroup != null)
      {
        SelectLicenseNavigator(null);
        SelectLicense(null);

        // Also updates _currentLicenseGroup, which RefreshList and the compliance queries read.
        if (_currentSelection != inLicenseGroup)
        {
          _currentSelection = inLicenseGroup;
          _currentLicenseGroup = inLicenseGroup;
          UpdateLicenseViews();
        }
      }
    }

    /// <summary>
    /// Records the slice as both the current selection and _currentLicenseSlice, so Edit and Delete
    /// act on it.
    /// </summary>
    private void SelectLicense(LicenseSlice inLicense)
    {
      UIbase.LicenseListBox.SelectedItem = inLicense;
      if (inLicense != null)
      {
        SelectLicenseNavigator(null);
        SelectLicenseGroup(null);

        if (_currentSelection != inLicense)
        {
          _currentSelection = inLicense;
          _currentLicenseSlice = inLicense;
          UpdateLicenseViews();
        }
      }
    }

    /// <summary>
    /// A single entry can only be the root, so there is nothing to remove; otherwise only the first
    /// group navigator is removed.
    /// </summary>
    private void RemoveLicenseGroupFromNavigators()
    {
      // Remove the license group from the navigators list
      if (1 == _licenseNavigators.Count)
      {
        return;
      }
      Type t;
      foreach (INavigator nav in _licenseNavigators)
      {
        t = nav.GetType();
        if (typeof(IGroup).IsAssignableFrom(t))
        {
          // The break is needed because removing from a List during foreach makes the next step of
          // the loop throw.
          _licenseNavigators.Remove(nav);
          break;
        }
      }
      // Rebinding clears the list box selection; callers select a navigator again afterwards.
      UIbase.LicenseNavigatorListBox.ItemsSource = null;
      UIbase.LicenseNavigatorListBox.Items.Clear();
      UIbase.LicenseNavigatorListBox.ItemsSource = _licenseNavigators;
    }


    private void AddLicenseGroupToNavigators(LicenseGroup inLicenseGroup)
    {
      // The selection is saved first because rebinding the list box clears it, and restored at the
      // end.
      object selTemp = UIbase.LicenseNavigatorListBox.SelectedItem;
      // Add the license group to the navigator list
      _licenseNavigators.Add(inLicenseGroup);
      UIbase.LicenseNavigatorListBox.ItemsSource = null;
      UIbase.LicenseNavigatorListBox.Items.Clear();
      UIbase.LicenseNavigatorListBox.ItemsSource = _licenseNavigators;
      UIbase.LicenseNavigatorListBox.SelectedItem = selTemp;
    }

    /// <summary>
    /// Appends the group and selects it in the list box.
    /// </summary>
    private void PushNewLicenseGroupNavigator(LicenseGroup inLicenseGroup)
    {
      _licenseNavigators.Add(inLicenseGroup);
      UIbase.LicenseNavigatorListBox.ItemsSource = null;
      UIbase.LicenseNavigatorListBox.Items.Clear();
      UIbase.LicenseNavigatorListBox.ItemsSource = _licenseNavigators;
      // LastIndexOf picks the newly added entry even if the same group already appears earlier in
      // the list.
      int lastItem = _licenseNavigators.LastIndexOf(inLicenseGroup);
      UIbase.LicenseNavigatorListBox.SelectedIndex = lastItem;
    }

    /// <summary>
    /// Sets the panel, plays the slide back, and drops the license selection so Edit and Delete
    /// fall back to the group.
    /// </summary>
    private void SlidePanelFromLicensesToGroups()
    {
      _currentPanel = LicensePanelEnum.LicenseGroups;

      Storyboard animationSlide = (Storyboard)UIbase.FindResource("LicenseFirstRight");
      animationSlide.Begin();
      _currentLicenseSlice = null;
      SetEnablings();
    }

    private void SlidePanelFromGroupsToLicenses(LicenseGroup inLicenseGroup)
    {
      // Loads the group's licenses first, because the slide depends on whether there are any.
      LicenseSlice[] slices = GetFreshLicenseSlices(inLicenseGroup);
      // If there are no licenses then don't slide
      if (0 >= slices.Count())
      {
        // With no licenses the panel stays on the groups view and _currentPanel is left unchanged.
        return;
      }

      // Upon arriving in license panel set license list
      _llvd.SetLicenseList(slices);

      // Change the storyboard before performing it
      Storyboard animationSlide = (Storyboard)UIbase.FindResource("LicenseFirstLeft");
      // The licenses panel is marked current only once the slide has started.
      animationSlide.Begin();
      _currentPanel = LicensePanelEnum.Licenses;
      _currentLicenseSlice = null;
      SetEnablings();
    }

    #endregion
  }
}
