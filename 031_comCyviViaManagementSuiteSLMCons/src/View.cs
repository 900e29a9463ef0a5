/*
 * Connects the console's single SLM_form to the SlmController. It holds the controller, hands it
 * the form's view delegates, gives each delegate the controller, and forwards warnings and wait
 * cursors from the controller to the form. The viewForm property creates the form lazily on first
 * access and initialises it with this view. Initialize must run before the delegates are used.
 * Within it, the delegates must be registered in the controller before the widget delegates'
 * sub-delegates are set, because those are reached through the controller.
 */
using System;
using System.Windows.Forms;
using CyviVia.ConsoleIntegration;

using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;

namespace com.CyviVia.ManagementSuite.SLM.Console.View {
	//This class is a container class for all delegates in the UI.
	// It provides a single point to instantiate SlmController and also to bind SlmC with all of the delegates.
	// No instance variables or methods other than initialization should go here.
	public class View : IView, ISlmViewDelegate {

		private IController _parentController;
		private SlmController _SLMController;
		private SLM_form _viewForm;
		private global::CyviVia.ConsoleIntegration.consoleEventManager _eventManager;
		/** 
		 * Default constructor
		 */
		public View()
		{
			// Passes this view to the new controller and initialises the controller at once. The
			// other constructor does neither.
			_SLMController = new SlmController(this);
			
			_SLMController.Initialize();
		}

		public View(SlmController controller)
		{
			_SLMController = controller;
		}

		#region Properties
		public global::CyviVia.ConsoleIntegration.IController Controller
		{
			get { return _parentController; }
			set { _parentController = value; }
		}
		public SlmController SLMController
		{
			get { return _SLMController; }
			set { _SLMController = value; }
		}

		public consoleEventManager eventManager
		{
			set { this._eventManager = value; }
			get { return _eventManager; }
		}
		#endregion

		public SLM_form viewForm
		{
			get
			{
				// The form is created and initialised only once; later reads return the same
				// instance.
				if (_viewForm == null)
				{
					_viewForm = new SLM_form();
					if (_viewForm != null)
					{
						_viewForm.init(this);
					}
				}
				return _viewForm;
			}
		}
		/// <summary>
		/// Connects the view delegates of the form with the controller.
		/// </summary>
		public void Initialize()
		{
			// The order matters here. This call stores the widget delegates in the controller, and
			// the lines below reach them through the controller; swapped, they would work on
			// earlier or missing delegates.
			SetViewDelegatesInController();
			SetSlmControllerInDelegates();

			// Reading viewForm creates the form if needed, which is why the lines that follow can
			// use the _viewForm field directly.
			_SLMController.ProductWidgetViewDelegate.productSuperGroupListViewDelegate = this.viewForm.productSuperGroupListViewDelegate;
			_SLMController.ProductWidgetViewDelegate.productGroupListViewDelegate = this.viewForm.productGroupListViewDelegate;
			_SLMController.ProductWidgetViewDelegate.productListViewDelegate = this.viewForm.productListViewDelegate;

			_SLMController.LicenseDetailsViewDelegate = this._viewForm.licenseDetailsViewDelegate;
			_SLMController.LicenseListViewDelegate = this._viewForm.licenseListViewDelegate;
			_SLMController.LicenseWidgetViewDelegate.LicenseGroupListViewDelegate = this._viewForm.LicenseGroupListViewDelegate;
			_SLMController.LicenseWidgetViewDelegate.LicenseListViewDelegate = this._viewForm.licenseListViewDelegate;
			_SLMController.LicenseWidgetViewDelegate.ComputerGroupListViewDelegate = this._viewForm.computerGroupListViewDelegate;

			_SLMController.ComputerWidgetViewDelegate.ComputerGroupListViewDelegate = this._viewForm.computerGroupListViewDelegate;
		}


		public void SetConsoleUser(string userName)
		{
			// Doubling each underscore makes the WPF content show it literally instead of reading
			// it as an access-key marker. For example, "j_doe" is stored as "j__doe" and displayed
			// as "j_doe".
			userName = userName.Replace("_", "__");
			this._SLMController.ProductWidgetViewDelegate.UIbase.txtUserName.Content = userName;
		}


		/// <summary>
		/// This and the warning methods below all forward to the form, which is created on first
		/// use if it does not exist yet.
		/// </summary>
		public void WarnDuplicateManufacturer()
		{
			viewForm.WarnDuplicateManufacturer();
		}

		public void WarnNotEnoughScope()
		{
			viewForm.WarnNotEnoughScope();
		}
		public void WarnProductNotDeleted()
		{
			viewForm.WarnProductNotDeleted();
		}
		public void WarnProductGroupNotDeleted()
		{
			viewForm.WarnProductGroupNotDeleted();
		}
		public void HandleUnexpectedException(Exception e)
		{
			viewForm.HandleUnexpectedException(e);
		}
		public void WarnActionUnsuccesfull(Exception e, string operationKey)
		{
			viewForm.WarnActionUnsuccesfull(e, operationKey);
		}
		public void SetCanEditDeviceGroups(bool canEdit)
		{
			this.viewForm.CanEditDeviceGroup = canEdit;
		}
		public void StartWait()
		{
			// Sets the WinForms cursor for the current thread; EndWait puts back the default
			// cursor.
			Cursor.Current = Cursors.WaitCursor;
		}

		public void EndWait()
		{
			Cursor.Current = Cursors.Default;
		}

		#region "PrivateHelpers"

		private void SetSlmControllerInDelegates()
		{
			// The first access goes through viewForm, so the form exists before the following
			// lines read _viewForm.
			viewForm.productListViewDelegate.SLMController = _SLMController;
			viewForm.productDetailsViewDelegate.SLMController = _SLMController;
			viewForm.productWidgetViewDelegate.SLMController = _SLMController;

			_viewForm.productUsageViewDelegate.SLMController = _SLMController;
			_viewForm.productGroupListViewDelegate.SLMController = _SLMController;
			_viewForm.productGroupDetailsViewDelegate.SLMController = _SLMController;

			_viewForm.licenseDetailsViewDelegate.SLMController = _SLMController;
			_viewForm.licenseListViewDelegate.SLMController = _SLMController;
			_viewForm.LicenseWidgetViewDelegate.SLMController = _SLMController;
			_viewForm.LicenseGroupViewDelegate.SLMController = _SLMController;

			_viewForm.computerGroupListViewDelegate.SLMController = _SLMController;
			_viewForm.computerGroupDetailsViewDelegate.SLMController = _SLMController;
			_viewForm.computerWidgetViewDelegate.SLMController = _SLMController;

			_viewForm.ViewAsReportViewDelegate.SLMController = _SLMController;
		}
		private void SetViewDelegatesInController()
		{
			// Same pattern: viewForm is read first so the form exists, then the field is used.
			_SLMController.ProductListViewDelegate = viewForm.productListViewDelegate;
			_SLMController.ProductGroupListViewDelegate = viewForm.productGroupListViewDelegate;
			_SLMController.ProductSuperGroupListViewDelegate = viewForm.productSuperGroupListViewDelegate;
			_SLMController.ProductDetailsViewDelegate = _viewForm.productDetailsViewDelegate;
			_SLMController.ProductWidgetViewDelegate = _viewForm.productWidgetViewDelegate;
			_SLMController.ProductListViewDelegate = viewForm.productListViewDelegate;
			_SLMController.ProductDetailsViewDelegate = _viewForm.productDetailsViewDelegate;
			_SLMController.ProductUsageViewDelegate = _viewForm.productUsageViewDelegate;
			_SLMController.ProductGroupListViewDelegate = _viewForm.productGroupListViewDelegate;
			_SLMController.ProductGroupDetailsViewDelegate = _viewForm.productGroupDetailsViewDelegate;

			_SLMController.LicenseGroupViewDelegate = viewForm.LicenseGroupViewDelegate;
			_SLMController.LicenseWidgetViewDelegate = viewForm.LicenseWidgetViewDelegate;
			_SLMController.LicenseDetailsViewDelegate = _viewForm.licenseDetailsViewDelegate;
			_SLMController.LicenseListViewDelegate = _viewForm.licenseListViewDelegate;

			_SLMController.ComputerGroupListViewDelegate = _viewForm.computerGroupListViewDelegate;
			_SLMController.ComputerGroupDetailsViewDelegate = _viewForm.computerGroupDetailsViewDelegate;
			_SLMController.ComputerWidgetViewDelegate = _viewForm.computerWidgetViewDelegate;

			_SLMController.ViewAsReportViewDelegate = _viewForm.ViewAsReportViewDelegate;
		}
		#endregion

		#region IView Members


		/// <summary>
		/// Returns the form, creating and initialising it on the first call.
		/// </summary>
		public object getView()
		{
			return viewForm;
		}

		#endregion

		
	}
}
