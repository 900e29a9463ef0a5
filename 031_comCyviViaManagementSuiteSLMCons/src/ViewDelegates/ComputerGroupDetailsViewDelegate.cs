/*
 * Runs the modal dialogs for adding or editing a computer group and for picking its query or
 * device definition. AddComputerGroup and EditComputerGroup create the Add_Computer_Group window,
 * fill its type combo from the enum, make the main form its owner through its window handle, and
 * on OK rebuild a FullComputerGroup from the form fields. While that window is open,
 * RequestSelectGroupDefinition asks the controller to open the Find_Query picker through
 * SelectGroupDefinition. The picker writes the chosen name back into the open group window and
 * stores it as SelectedQuery, so _groupView must already exist, and SelectedQuery carries the
 * result into the form scrape.
 */
using System;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class ComputerGroupDetailsViewDelegate : SLMViewDelegate, IComputerGroupDetailsViewDelegate
    {
        /// <summary>
        /// Group being edited. It is set only by EditComputerGroup and is passed to the controller
        /// when a definition is requested.
        /// </summary>
        private FullComputerGroup _currentGroup;
        private Add_Computer_Group _groupView;

        public listItemObject GroupQuery
        {
            get;
            set;
        }

        public ComputerGroupDetailsViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {
        }

        private void FillQueryGroupTree(Find_Query win, TreeViewList tvl)
        {
            // Detach the source before clearing, because WPF rejects Items.Clear on a bound
            // control.
            win.tvwQuery.ItemsSource = null;
            win.tvwQuery.Items.Clear();
            win.tvwQuery.ItemsSource = (tvl.getTree());
        }


        private void PrePopulateGroupDefinitionFormControls(Find_Query win)
        {
            // Combo items hold the enum member name as Value, so parsing it gives back the type.
            // Computer fills the picker with the query tree, and Device fills it with the device
            // list.
            listItemObject lio = (listItemObject)_groupView.cboGroupType.SelectedItem;
            ComputerGroupTypeEnum n = (ComputerGroupTypeEnum)Enum.Parse(typeof(ComputerGroupTypeEnum), lio.Value);

            switch (n)
            {
                case ComputerGroupTypeEnum.Computer:
                    win.ComputerGroupType = ComputerGroupTypeEnum.Computer;
                    FillQueryGroupTree(win, SLMController.getDALSALORQueryList());
                    break;

                case ComputerGroupTypeEnum.Device:
                    win.ComputerGroupType = ComputerGroupTypeEnum.Device;
                    FillQueryGroupTree(win, SLMController.getDeviceList());
                    break;
            }
        }


        private void PrePopulateGroupFormControls(Add_Computer_Group win)
        {
            win.cboGroupType.Items.Clear();
            // Adds one item per enum member. The display text comes from a resource key built from
            // the member name, such as SLM.ComputerGroupType.Device, and Value keeps the plain
            // name for later parsing.
            foreach (object o in Enum.GetValues(typeof(ComputerGroupTypeEnum)))
            {
                listItemObject lio = new listItemObject(UIContainer.getString("SLM.ComputerGroupType." + o.ToString()), o.ToString());
                win.cboGroupType.Items.Add(lio);
            }

            if (win.cboGroupType.Items.Count > 0)
                win.cboGroupType.SelectedIndex = 0;
        }


        private void PreLoadGroupData(Add_Computer_Group win)
        {
            win.txtName.Text = _currentGroup.Name;

            // Selects the combo entry whose Value equals the group's type name. The query text and
            // SelectedQuery are also restored, so saving without reopening the picker keeps the
            // old definition.
            foreach (listItemObject lio in win.cboGroupType.Items)
                if (lio.Value == _currentGroup.ComputerGroupType.ToString())
                    win.cboGroupType.SelectedItem = lio;

            win.txtQuery.Text = _currentGroup.QuerySlice.Name;
            SelectedQuery = _currentGroup.QuerySlice;
        }


        private FullComputerGroup scrapeGroupForm(Add_Computer_Group win)
        {
            listItemObject lio = (listItemObject)win.cboGroupType.SelectedItem;
            ComputerGroupTypeEnum n = (ComputerGroupTypeEnum)Enum.Parse(typeof(ComputerGroupTypeEnum), lio.Value);

            // The computer list is always empty here. The name, ID, type and stored query come
            // from the form and this delegate.
            FullComputerGroup cg = new FullComputerGroup(win.txtName.Text, win.ID,
                                                   n, this.SelectedQuery, new ComputerSlice[0]);

            return cg;
        }


        public Boolean EditComputerGroup(ref FullComputerGroup computerGroup)
        {
            _groupView = new Add_Computer_Group();
            _groupView.ID = computerGroup.ID;
            _groupView.ComputerGroupTitle.Content = Properties.Resources.EditComputerGroup;
            _groupView.parentForm = UIContainer;
            _currentGroup = computerGroup;

            // Order matters: the combo must be filled before PreLoadGroupData can select the
            // group's type in it.
            PrePopulateGroupFormControls(_groupView);
            PreLoadGroupData(_groupView);

            System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(_groupView);
            // Making the Windows Forms main window the owner of this WPF dialog keeps the dialog
            // above it.
            windowInteropHelper.Owner = UIContainer.Handle;

            Boolean? res = _groupView.ShowDialog();

            // On OK the caller's reference is replaced by a new object scraped from the form. On
            // cancel it becomes null.
            if (res ?? false)
                computerGroup = scrapeGroupForm(_groupView);
            else
                computerGroup = null;

            return (Boolean)res;
        }


        public Boolean AddComputerGroup(out FullComputerGroup computerGroup)
        {
            _groupView = new Add_Computer_Group();
            _groupView.parentForm = UIContainer;
            _currentGroup = null;
            SelectedQuery = null;

            PrePopulateGroupFormControls(_groupView);

            System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(_groupView);
            windowInteropHelper.Owner = UIContainer.Handle;

            Boolean? res = _groupView.ShowDialog();

            if (res ?? false)
                computerGroup = scrapeGroupForm(_groupView);
            else
                computerGroup = null;

            return (Boolean)res;
        }


        public void RequestSelectGroupDefinition(object sender, System.Windows.RoutedEventArgs args)
        {
            SLMController.SelectGroupDefinitionRequested(_currentGroup);
        }


        public Boolean SelectGroupDefinition(ref FullComputerGroup productGroup)
        {
            Find_Query fq = new Find_Query();
            fq.ownerDelegate = this;

            PrePopulateGroupDefinitionFormControls(fq);

            System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(fq);
            windowInteropHelper.Owner = UIContainer.Handle;

            Boolean? res = fq.ShowDialog();

            // Only an OK result changes anything. The picker's ID and name become the new
            // SelectedQuery and GroupQuery, and the name is shown in the group window.
            if (res ?? false)
            {
                int id = fq.ID;
                String groupQueryName = fq.Name;
                _groupView.txtQuery.Text = groupQueryName;
                SelectedQuery = new ComputerQuerySlice(groupQueryName, id);
                GroupQuery = new listItemObject(groupQueryName, id.ToString());
            }

            return (Boolean)res;
        }
        
        
        private ComputerQuerySlice SelectedQuery
        {
            get;
            set;
        }


        internal Boolean IsComputerGroupNameValid(int id, String newName)
        {
            return SLMController.IsComputerGroupNameValid(id, newName);
        }
    }
}
