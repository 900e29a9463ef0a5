/*
 * Shows one step of a breadcrumb trail: a hyperlink followed by an arrow, or, for the last step,
 * plain text alone. On load the text is copied into both the link and the text block, and
 * LastBreadCrumb decides through SetVisibility which parts are visible. Clicking the link raises
 * Clicked with the control as sender.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace CyviVia.ManagementSuite.Controls
{

    public partial class Breadcrumb : UserControl
    {
        public event BreadcrumbClicked Clicked;

        public Breadcrumb()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(BreadcrumbLoaded);
        }

        /// <summary>
        /// The text is read only here, so changing BreadCrumbText after load does not update the
        /// display. SetVisibility runs again so the visible parts follow the LastBreadCrumb value
        /// at load time.
        /// </summary>
        void BreadcrumbLoaded(object sender, RoutedEventArgs e)
        {
            this.tbBreadcrumb.Text = this.BreadCrumbText;
            this.hlBreadcrumb.Content = this.BreadCrumbText;

            SetVisibility();
        }

        #region Properties

        public static readonly DependencyProperty BreadCrumbTextProperty = DependencyProperty.Register("BreadCrumbText", typeof(string), typeof(Breadcrumb), null);
        public string BreadCrumbText
        {
            get { return Convert.ToString(this.GetValue(Breadcrumb.BreadCrumbTextProperty)); }
            set { this.SetValue(Breadcrumb.BreadCrumbTextProperty, value); }
        }

        public static readonly DependencyProperty LastBreadCrumbProperty = DependencyProperty.Register("LastBreadCrumb", typeof(bool), typeof(Breadcrumb), null);
        public bool LastBreadCrumb
        {
            get { return Convert.ToBoolean(this.GetValue(Breadcrumb.LastBreadCrumbProperty)); }
            set 
            { 
                this.SetValue(Breadcrumb.LastBreadCrumbProperty, value);
                // Visibility is recalculated on every set made through this property.
                SetVisibility();
            }
        }

        /// <summary>
        /// The last crumb shows only the plain text. Every other crumb shows the link and the
        /// trailing arrow and hides the text block.
        /// </summary>
        public void SetVisibility()
        {
            if (LastBreadCrumb)
            {
                TextBlockVisible = Visibility.Visible;
                HyperlinkVisible = Visibility.Collapsed;
                ArrowVisible = Visibility.Collapsed;
            }
            else
            {
                TextBlockVisible = Visibility.Collapsed;
                HyperlinkVisible = Visibility.Visible;
                ArrowVisible = Visibility.Visible;
            }
        }

        public static readonly DependencyProperty HyperlinkVisibleProperty = DependencyProperty.Register("HyperlinkVisible", typeof(Visibility), typeof(Breadcrumb), null);
        public Visibility HyperlinkVisible
        {
            get { return (Visibility)this.GetValue(Breadcrumb.HyperlinkVisibleProperty); }
            set 
            { 
                this.SetValue(Breadcrumb.HyperlinkVisibleProperty, value);
                // Forwards the value to the hyperlink element; the dependency property alone does
                // not change what is drawn.
                this.HLBreadcrumbVisible = this.HyperlinkVisible;
            }
        }

        public static readonly DependencyProperty TextBlockVisibleProperty = DependencyProperty.Register("TextBlockVisible", typeof(Visibility), typeof(Breadcrumb), null);
        public Visibility TextBlockVisible
        {
            get { return (Visibility)this.GetValue(Breadcrumb.TextBlockVisibleProperty); }
            set 
            { 
                this.SetValue(Breadcrumb.TextBlockVisibleProperty, value);
                // Likewise pushes the value onto the text block element.
                this.tbBreadcrumb.Visibility = this.TextBlockVisible;
            }
        }

        /// <summary>
        /// Plain wrappers over element visibility, with no dependency property behind them.
        /// </summary>
        public Visibility ArrowVisible
        {
            get { return this.tbArrow.Visibility; }
            set { this.tbArrow.Visibility = value; }
        }

        public Visibility HLBreadcrumbVisible
        {
            get { return this.hlBreadcrumb.Visibility; }
            set { this.hlBreadcrumb.Visibility = value; }
        }

        /// <summary>
        /// A payload this control never reads; Clicked handlers can get it from the sender.
        /// </summary>
        public static readonly DependencyProperty BreadCrumbObjectProperty = DependencyProperty.Register("BreadCrumbObject", typeof(object), typeof(Breadcrumb), null);
        public object BreadCrumbObject
        {
            get { return this.GetValue(BreadCrumbObjectProperty); }
            set { this.SetValue(BreadCrumbObjectProperty, value); }
        }
        #endregion

        /// <summary>
        /// Raised only when there are subscribers; the event args carry no data.
        /// </summary>
        private void BreadcrumbClick(object sender, RoutedEventArgs e)
        {
            if (this.Clicked != null)
                this.Clicked(this, new EventArgs());
        }

    }

}
