#define THISISIT

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Navigation;
using ComponentArt.Silverlight.UI.Navigation;
using System.Windows.Navigation;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
using ComponentArt.Silverlight.UI;
using ComponentArt.Silverlight.UI.Layout;
using RestrictionsService = MasterEditor.RestrictionsService;

namespace MasterPolicyEditor
{
   public partial class Restrictions : System.Windows.Controls.Page
   {
      #region private members
      TreeViewNodeContext                  context;
      Brush                                tbDefaultBorderBrush;
      PageStateControl                     pageState;
      Button                               btnSave;
      Button                               btnCancel;

      #endregion // private members

      #region Constructor
      public Restrictions()
      {
         InitializeComponent();
         tbDefaultBorderBrush = tbName.BorderBrush;
      }
      #endregion // Constructor

      #region public methods
      /// <summary>
      /// Transfers data from the context object to screen controls
      /// </summary>
      void PopulatePage()
      {
         bool bOrigPageDirty = pageState.IsDirty;
         RestrictionsService.RestrictionsPayload context_Data = context.Payload as RestrictionsService.RestrictionsPayload;

         if (null != context_Data)
         {
            tbName.Text = context_Data.PayloadDisplayName;
            tbDesc.Text = context_Data.PayloadDescription;

#if THISISIT
            cbAllowInstallApps.IsChecked = (bool)context_Data.AllowAppInstallation;
            cbAllowCamera1.IsChecked = (bool)context_Data.AllowCamera;
            cbAllowFaceTime.IsChecked = (bool)context_Data.AllowVideoConferencing;
            cbAllowFaceTime.IsEnabled = cbAllowCamera1.IsChecked.Value;
            cbAllowScreenCapture.IsChecked = (bool)context_Data.AllowScreenShot;
            cbAllowRoamAutoSync.IsChecked = (bool)context_Data.AllowGlobalBackgroundFetchWhenRoaming;
            cbAllowVoiceDialing.IsChecked = (bool)context_Data.AllowVoiceDialing;
            cbAllowInAppPurchase.IsChecked = (bool)context_Data.AllowInAppPurchases;
            cbAllowMultiPlayerGame.IsChecked = (bool)context_Data.AllowMultiplayerGaming;
            cbForceEncryptBackups.IsChecked = (bool)context_Data.ForceEncryptedBackup;
            cbAllowYouTube.IsChecked = (bool)context_Data.AllowYouTube;
            cbAllowItunesMusicStore.IsChecked = (bool)context_Data.AllowiTunes;
            cbAllowSafari.IsChecked = (bool)context_Data.AllowSafari;
            cbEnableAutoFill.IsChecked = (bool)context_Data.SafariAllowAutoFill;
            cbForceFraudWarning.IsChecked = (bool)context_Data.SafariForceFraudWarning;
            cbEnableJavaScript.IsChecked = (bool)context_Data.SafariAllowJavaScript;
            cbBlockPopUps.IsChecked = !(bool)context_Data.SafariAllowPopups;
            ccSafari.IsEnabled = cbAllowSafari.IsChecked.Value;

            comboBoxAcceptCookies.ItemsSource = Converters.EnumValueCache.GetValues(context_Data.SafariAcceptCookies.EnumVal.GetType());
            comboBoxAcceptCookies.DataContext = context_Data.SafariAcceptCookies;

            cbAllowExplicit.IsChecked = (bool)context_Data.AllowExplicitContent;

            combooBoxRatingsRegion.ItemsSource = Converters.EnumValueCache.GetValues(context_Data.RatingRegion.EnumVal.GetType());
            combooBoxRatingsRegion.DataContext = context_Data.RatingRegion;
            // comboBoxMoviesRatings. Is initialized during combooBoxRatingsRegion_SelectionChanged
            comboBoxRatingsApps.ItemsSource = Converters.EnumValueCache.GetValues(context_Data.RatingApps.EnumVal.GetType());
            comboBoxRatingsApps.DataContext = context_Data.RatingApps;
#endif // THISISIT
            SetPageDirty(bOrigPageDirty);
         }
      }
      /// <summary>
      /// Transfers data from screen controls to the context object
      /// </summary>
      public void DoDataExchange()
      {
         RestrictionsService.RestrictionsPayload restrictionsPayload_Data = (RestrictionsService.RestrictionsPayload)context.Payload;

         // I like the name to be the same as the displayed name
         restrictionsPayload_Data.PayloadDisplayName = tbName.Text;

         restrictionsPayload_Data.PayloadDescription = tbDesc.Text;

#if THISISIT
         restrictionsPayload_Data.AllowAppInstallation.Utilized = restrictionsPayload_Data.AllowAppInstallation != cbAllowInstallApps.IsChecked || restrictionsPayload_Data.AllowAppInstallation.Utilized;
         restrictionsPayload_Data.AllowAppInstallation = cbAllowInstallApps.IsChecked;
         restrictionsPayload_Data.AllowCamera.Utilized = restrictionsPayload_Data.AllowCamera != cbAllowCamera1.IsChecked || restrictionsPayload_Data.AllowCamera.Utilized;
         restrictionsPayload_Data.AllowCamera = cbAllowCamera1.IsChecked;
         restrictionsPayload_Data.AllowVideoConferencing.Utilized = restrictionsPayload_Data.AllowVideoConferencing != cbAllowFaceTime.IsChecked || restrictionsPayload_Data.AllowVideoConferencing.Utilized;
         restrictionsPayload_Data.AllowVideoConferencing = cbAllowFaceTime.IsChecked;
         restrictionsPayload_Data.AllowScreenShot.Utilized = restrictionsPayload_Data.AllowScreenShot != cbAllowScreenCapture.IsChecked || restrictionsPayload_Data.AllowScreenShot.Utilized;
         restrictionsPayload_Data.AllowScreenShot = cbAllowScreenCapture.IsChecked;
         restrictionsPayload_Data.AllowGlobalBackgroundFetchWhenRoaming.Utilized = restrictionsPayload_Data.AllowGlobalBackgroundFetchWhenRoaming != cbAllowRoamAutoSync.IsChecked || restrictionsPayload_Data.AllowGlobalBackgroundFetchWhenRoaming.Utilized;
         restrictionsPayload_Data.AllowGlobalBackgroundFetchWhenRoaming = cbAllowRoamAutoSync.IsChecked;
         restrictionsPayload_Data.AllowVoiceDialing.Utilized = restrictionsPayload_Data.AllowVoiceDialing != cbAllowVoiceDialing.IsChecked || restrictionsPayload_Data.AllowVoiceDialing.Utilized;
         restrictionsPayload_Data.AllowVoiceDialing = cbAllowVoiceDialing.IsChecked;
         restrictionsPayload_Data.AllowInAppPurchases.Utilized = restrictionsPayload_Data.AllowInAppPurchases != cbAllowInAppPurchase.IsChecked || restrictionsPayload_Data.AllowInAppPurchases.Utilized;
         restrictionsPayload_Data.AllowInAppPurchases = cbAllowInAppPurchase.IsChecked;
         restrictionsPayload_Data.AllowMultiplayerGaming.Utilized = restrictionsPayload_Data.AllowMultiplayerGaming != cbAllowMultiPlayerGame.IsChecked || restrictionsPayload_Data.AllowMultiplayerGaming.Utilized;
         restrictionsPayload_Data.AllowMultiplayerGaming = cbAllowMultiPlayerGame.IsChecked;
         restrictionsPayload_Data.ForceEncryptedBackup.Utilized = restrictionsPayload_Data.ForceEncryptedBackup != cbForceEncryptBackups.IsChecked || restrictionsPayload_Data.ForceEncryptedBackup.Utilized;
         restrictionsPayload_Data.ForceEncryptedBackup = cbForceEncryptBackups.IsChecked;
         restrictionsPayload_Data.AllowYouTube.Utilized = restrictionsPayload_Data.AllowYouTube != cbAllowYouTube.IsChecked || restrictionsPayload_Data.AllowYouTube.Utilized;
         restrictionsPayload_Data.AllowYouTube = cbAllowYouTube.IsChecked;
         restrictionsPayload_Data.AllowiTunes.Utilized = restrictionsPayload_Data.AllowiTunes != cbAllowItunesMusicStore.IsChecked || restrictionsPayload_Data.AllowiTunes.Utilized;
         restrictionsPayload_Data.AllowiTunes = cbAllowItunesMusicStore.IsChecked;
         restrictionsPayload_Data.AllowSafari.Utilized = restrictionsPayload_Data.AllowSafari != cbAllowSafari.IsChecked || restrictionsPayload_Data.AllowSafari.Utilized;
         restrictionsPayload_Data.AllowSafari = cbAllowSafari.IsChecked;
         restrictionsPayload_Data.SafariAllowAutoFill.Utilized = restrictionsPayload_Data.SafariAllowAutoFill != cbEnableAutoFill.IsChecked || restrictionsPayload_Data.SafariAllowAutoFill.Utilized;
         restrictionsPayload_Data.SafariAllowAutoFill = cbEnableAutoFill.IsChecked;
         restrictionsPayload_Data.SafariForceFraudWarning.Utilized = restrictionsPayload_Data.SafariForceFraudWarning != cbForceFraudWarning.IsChecked || restrictionsPayload_Data.SafariForceFraudWarning.Utilized;
         restrictionsPayload_Data.SafariForceFraudWarning = cbForceFraudWarning.IsChecked;
         restrictionsPayload_Data.SafariAllowJavaScript.Utilized = restrictionsPayload_Data.SafariAllowJavaScript != cbEnableJavaScript.IsChecked || restrictionsPayload_Data.SafariAllowJavaScript.Utilized;
         restrictionsPayload_Data.SafariAllowJavaScript = cbEnableJavaScript.IsChecked;
         restrictionsPayload_Data.SafariAllowPopups.Utilized = restrictionsPayload_Data.SafariAllowPopups != !cbBlockPopUps.IsChecked || restrictionsPayload_Data.SafariAllowPopups.Utilized;
         restrictionsPayload_Data.SafariAllowPopups = cbBlockPopUps.IsChecked == null ? (bool?)null : !cbBlockPopUps.IsChecked;
         restrictionsPayload_Data.AllowExplicitContent.Utilized = restrictionsPayload_Data.AllowExplicitContent != cbAllowExplicit.IsChecked || restrictionsPayload_Data.AllowExplicitContent.Utilized;
         restrictionsPayload_Data.AllowExplicitContent = cbAllowExplicit.IsChecked;
#endif // THISISIT
         // Update the tree view node if changed
         if (DidNameChange())
         {
            UpdateName();
         }
      }
      #region NavigationEvents

      /// <summary>
      /// Set stuff up
      /// </summary>
      /// <param name="e"></param>
      protected override void OnNavigatedTo(NavigationEventArgs e)
      {
         if (SessionManager.SessionObj.ContainsKey("context"))
         {
            context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
            if (null != context)
            {
               btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
               btnSave.Click += btnSave_Click;

               btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
               btnCancel.Click += btnCancel_Click;

               pageState = context.StateController;

               PopulatePage();
            }
         }
      }
      #endregion // NavigationEvents

      /// <summary>
      /// Update To Server
      /// </summary>
      public void UpdateToServer()
      {
         //update Tree Node
         ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();

         //update to server (optimistic)
         UpdateName();
      }

      #region Page Event Handling
      /// <summary>
      /// Event handler for the OK button
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void btnSave_Click(object sender, RoutedEventArgs e)
      {
         context.RemoveAllErrors();
         if (ValidatePage())
         {
            context.HasBeenSaved = true;
            SetPageDirty(false);
            SaveChanges();
         }

      }

      /// <summary>
      /// Validate The Page before OK
      /// </summary>
      /// <returns>true => Valid</returns>
      bool ValidatePage()
      {
         bool bOk = true;

         if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
         {
            return bOk;
         }

         bOk = false;
         return bOk;

      }

      private void SetPageDirty(bool isDirty)
      {
         if (null != pageState)
         {
            pageState.SetDirty(isDirty);
            btnSave.IsEnabled = isDirty;
            btnCancel.IsEnabled = isDirty;
         }
      }

      /// <summary>
      /// Event Handler For the Cancel button
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void btnCancel_Click(object sender, RoutedEventArgs e)
      {
         //clear error state
         context.RemoveAllErrors();

         if (context.HasBeenSaved)
         {
            //this is an existing Structure
            ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
         }
         else
         {
            ComponentArt.Silverlight.UI.Navigation.TreeView tv = context.AssociatedNode.ParentTreeView;
            TreeViewNode parent = tv.SelectedNode.ParentNode;

            //remove from view 
            if (null != parent)
               parent.Items.Remove(tv.SelectedNode);
            else
               tv.Items.Remove(tv.SelectedNode);
            SetPageDirty(false);

            // Now Select the Parent Node
            tv.SelectedNode = parent;
         }
         SetPageDirty(false);
      }

      /// <summary>
      /// save all dirty data
      /// </summary>
      private void SaveChanges()
      {
         //Do Data Exchange 
         DoDataExchange();

         //no longer dirty
         pageState.SetDirty(false);

         //update to server ( optimistic ) 
         UpdateToServer();
      }

      /// <summary>
      /// return true if there is a change of name
      /// </summary>
      /// <returns></returns>
      bool DidNameChange()
      {
         RestrictionsService.BasicPayload bp = (RestrictionsService.BasicPayload)context.Payload;
         bool bSameName = !bp.PayloadDisplayName.Equals(tbName.Text);
         return bSameName;
      }

      /// <summary>
      /// handle updates if the name changes
      /// </summary>
      void UpdateName()
      {
         RestrictionsService.BasicPayload bp = (RestrictionsService.BasicPayload)context.Payload;
         Object o = context.AssociatedNode.ParentTreeView.FindName(bp.PayloadUUID);

         ((TreeViewNode)o).Text = bp.PayloadDisplayName;
      }
      /// <summary>
      /// disconnect stuff
      /// </summary>
      /// <param name="e"></param>
      protected override void OnNavigatedFrom(NavigationEventArgs e)
      {
         //disconnect buttons
         if (btnSave != null) btnSave.Click -= btnSave_Click;
         if (btnCancel != null) btnCancel.Click -= btnCancel_Click;
      }

      /// <summary>
      /// on leaving name we check to see if the context object has been dirtied
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void tbName_LostFocus(object sender, RoutedEventArgs e)
      {

         if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
         {
            //did it change - optimize if value is the same then we do not change anything
            if (DidNameChange())
            {
               SetPageDirty(true);
               RestrictionsService.BasicPayload bp = (RestrictionsService.BasicPayload)context.Payload;
               bp.PayloadDisplayName = tbName.Text;
            }
         }
      }

      /// <summary>
      /// on leaving a text box we check to see if the context object has been dirtied
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
      {
        SetPageDirty(true);
      }
      #region Handle Dirty Page
      /// <summary>
      /// Handle any button clicks
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void cbCheckBox_Click(object sender, RoutedEventArgs e)
      {
         SetPageDirty(true);
      }

      /// <summary>
      /// Handle combo boxes
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         SetPageDirty(true);
      }

      #endregion // Handle Dirty Page
#if THISISIT
      private void cbAllowCamera1_Click(object sender, RoutedEventArgs e)
      {
         cbAllowFaceTime.IsEnabled = (sender as CheckBox).IsChecked.Value;
         SetPageDirty(true);
      }

      private void cbAllowSafari_Click(object sender, RoutedEventArgs e)
      {
         ccSafari.IsEnabled = (sender as CheckBox).IsChecked.Value;
         SetPageDirty(true);
      }


      private void combooBoxRatingsRegion_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         RestrictionsService.RestrictionsPayload context_Data = (RestrictionsService.RestrictionsPayload)context.Payload;
         SetPageDirty(true);
         #region MyRegion
         System.Windows.Data.Binding RatingsMovieBinding = new System.Windows.Data.Binding();
         RatingsMovieBinding.ConverterParameter = combooBoxRatingsRegion.SelectedItem;
         Converters.RegionBasedEnumValuesConverter converterRatingFilteredGrouping = new Converters.RegionBasedEnumValuesConverter();
         RatingsMovieBinding.Converter = converterRatingFilteredGrouping;
         RatingsMovieBinding.Source = context_Data.RatingMovies;
         RatingsMovieBinding.Mode = BindingMode.TwoWay;
         RatingsMovieBinding.Path = new PropertyPath("EnumVal");
         comboBoxMoviesRatings.SetBinding(ComboBox.SelectedItemProperty, RatingsMovieBinding);

         // Need to refresh the list AND MUST DO BEFORE CHECKING ITEMS.
         comboBoxMoviesRatings.ItemsSource = Converters.RegionBasedEnumValuesConverter.GetValues(context_Data.RatingMovies.EnumVal.GetType(), ((ComboBox)sender).SelectedItem.ToString());
         
         // Need to set the context for the list of acceptable items
         comboBoxMoviesRatings.DataContext = context_Data.RatingMovies;

         string sSelectedObj = converterRatingFilteredGrouping.
            Convert(context_Data.RatingMovies.EnumVal, context_Data.RatingMovies.EnumVal.GetType(), combooBoxRatingsRegion.SelectedItem, null).ToString();

         if (comboBoxMoviesRatings.Items.Contains(sSelectedObj))
         {
            comboBoxMoviesRatings.SelectedItem = (comboBoxMoviesRatings.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().Equals(sSelectedObj));
         }
         else
         {
            comboBoxMoviesRatings.SelectedItem = (comboBoxMoviesRatings.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().StartsWith("Allow"));
         }
         #endregion // MyRegion
         #region RatingsTV
         comboBoxRatingsTV.ItemsSource = Converters.RegionBasedEnumValuesConverter.
            GetValues(context_Data.RatingTVShows.EnumVal.GetType(), ((ComboBox)sender).SelectedItem.ToString());
         comboBoxRatingsTV.DataContext = context_Data.RatingTVShows;

         System.Windows.Data.Binding RatingsTVBinding = new System.Windows.Data.Binding();
         RatingsTVBinding.ConverterParameter = combooBoxRatingsRegion.SelectedItem;
         RatingsTVBinding.Converter = converterRatingFilteredGrouping;
         RatingsTVBinding.Source = context_Data.RatingTVShows;
         RatingsTVBinding.Mode = BindingMode.TwoWay;
         RatingsTVBinding.Path = new PropertyPath("EnumVal");
         comboBoxRatingsTV.SetBinding(ComboBox.SelectedItemProperty, RatingsTVBinding);


         sSelectedObj = converterRatingFilteredGrouping.
            Convert(context_Data.RatingTVShows.EnumVal, context_Data.RatingTVShows.EnumVal.GetType(), combooBoxRatingsRegion.SelectedItem, null).ToString();

         if (comboBoxRatingsTV.Items.Contains(sSelectedObj))
         {
            comboBoxRatingsTV.SelectedItem = (comboBoxRatingsTV.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().Equals(sSelectedObj));
         }
         else
         {
            comboBoxRatingsTV.SelectedItem = (comboBoxRatingsTV.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().StartsWith("Allow"));
         }
         #endregion // RatingsTV

         #region Apps
         comboBoxRatingsApps.ItemsSource = Converters.RegionBasedEnumValuesConverter.GetValues(context_Data.RatingApps.EnumVal.GetType(), ((ComboBox)sender).SelectedItem.ToString());
         comboBoxRatingsApps.DataContext = context_Data.RatingApps;
         System.Windows.Data.Binding RatingsAppsBinding = new System.Windows.Data.Binding();
         RatingsAppsBinding.ConverterParameter = combooBoxRatingsRegion.SelectedItem;
         RatingsAppsBinding.Converter = converterRatingFilteredGrouping;
         RatingsAppsBinding.Source = context_Data.RatingApps;
         RatingsAppsBinding.Mode = BindingMode.TwoWay;
         RatingsAppsBinding.Path = new PropertyPath("EnumVal");
         comboBoxRatingsApps.SetBinding(ComboBox.SelectedItemProperty, RatingsAppsBinding);

         sSelectedObj = converterRatingFilteredGrouping.
            Convert(context_Data.RatingApps.EnumVal, context_Data.RatingApps.EnumVal.GetType(), combooBoxRatingsRegion.SelectedItem, null).ToString();

         if (comboBoxRatingsApps.Items.Contains(sSelectedObj))
         {
            comboBoxRatingsApps.SelectedItem = (comboBoxRatingsApps.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().Equals(sSelectedObj));
         }
         else
         {
            comboBoxRatingsApps.SelectedItem = (comboBoxRatingsApps.Items as IEnumerable<object>).
               FirstOrDefault(str => str.ToString().StartsWith("Allow"));
         }
         #endregion // Apps
      }
#endif // THISISIT

      #endregion // Page Event Handling

      #endregion // public methods
   }
}
