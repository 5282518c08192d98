/*
 * Shows routes in a MenuListBox for selection, bound through bsDataContext to a
 * SelectRouteFormViewModel. The view model drives the action button's text, enabled state and
 * visibility. Pressing the button, or M/R while it is enabled, raises ToggleMarkAsComplete through
 * the Events store. Select and SelectionChanged forward straight to the menu item and the list.
 * The Up and Down arrows wrap focus between the ends of the list and the button. DataContext
 * supplies both the binding source and the list, and Display shows the form modally.
 */
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using System;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public partial class SelectRouteForm : BaseForm, ISelectRouteForm
    {
        /// <summary>
        /// Handlers are stored in Events under this key; the event accessors and both raisers share
        /// it.
        /// </summary>
        const string toggleMarkAsCompleteEventKey = "SelectRouteForm.ToggleMarkAsComplete";


        #region Constructors

        public SelectRouteForm()
        {
            InitializeComponent();

           
            miClose.Text = global::CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources.Close;
            miSelect.Text = global::CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources.Select;
            // The list starts on bsRoutes, and the DataContext setter later replaces this source.
            mlRoutes.DataSource = bsRoutes;
            mlRoutes.Focus();

            // The key path checks btnAction.Enabled, so M/R follow the same ActionEnabled binding
            // as the button.
            AddKeyHandler(KeyHandlerType.Down, () => 
            {
                if(btnAction.Enabled)
                {
                    Events.CallEvent(toggleMarkAsCompleteEventKey, this, EventArgs.Empty);
                }

                return true;
            }, 'M', 'm', 'R', 'r');


            // The property names come from lambdas, so renaming either property keeps this binding
            // in step.
            DataBindings.Add(new Binding(CoreSoftwareUtilities.GetPropertyName<SelectRouteForm>(x => x.ActionVisible), bsDataContext, CoreSoftwareUtilities.GetPropertyName<SelectRouteFormViewModel>(x => x.ActionVisible), true, DataSourceUpdateMode.OnPropertyChanged));

            mlRoutes.DefaultItemRenderer = new SelectRouteMenuRenderer();
            batteryTitleBar.Text = global::CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources.Select_Route;

        }
        #endregion


        /// <summary>
        /// Forwards to the button so the form-level binding above can show or hide it.
        /// </summary>
        public bool ActionVisible
        {
            get
            {
                return btnAction.Visible;
            }
            set
            {
                btnAction.Visible = value;
            }
        }
    



        /// <summary>
        /// A disabled Button raises no Click, so no Enabled check is needed here.
        /// </summary>
        private void OnActionClick(object sender, EventArgs e)
        {
            Events.CallEvent(toggleMarkAsCompleteEventKey, this, EventArgs.Empty);
        }

        /// <summary>
        /// With 4 routes, Down on index 3 moves focus to the button, and Down again selects index
        /// 0. Up works the other way, from index 0 to the button and then to the last item.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Up)
            {
                if (mlRoutes.Focused && mlRoutes.SelectedIndex == 0 && btnAction.Enabled)
                {
                    btnAction.Focus();
                    e.Handled = true;
                }
                else if (btnAction.Focused && bsRoutes.Count != 0)
                {
                    mlRoutes.Focus();
                    mlRoutes.SelectedIndex = bsRoutes.Count - 1;
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (mlRoutes.Focused && mlRoutes.SelectedIndex == bsRoutes.Count - 1 && btnAction.Enabled)
                {
                    btnAction.Focus();
                    e.Handled = true;

                }
                else if(btnAction.Focused)
                {
                    mlRoutes.Focus();
                    mlRoutes.SelectedIndex = 0;
                    e.Handled = true;
                }

            }
            // Only keys not consumed by the wrapping above reach BaseForm.
            if (e.Handled == false)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// This explicit implementation gives ISelectRouteForm callers a Close.
        /// </summary>
        void ISelectRouteForm.Close()
        {
            Close();
        }

        
        
        /// <summary>
        /// Setting DialogResult on a modal form ends ShowDialog.
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        #region Implementation of ISelectRouteForm
        /// <summary>
        /// The value must be a SelectRouteFormViewModel, because it is cast to read
        /// RouteDataSource.
        /// </summary>
        public object DataContext
        {
            set
            {
                bsDataContext.DataSource = value;
                // Mono's bsRoutes does not follow its parent's new object: the list is given here.
                mlRoutes.DataSource = ((CalvaVo.FieldSoftware.RouteReading.Model.SelectRouteFormViewModel)value).RouteDataSource;
            }
        }

        /// <summary>
        /// Display blocks until the dialog closes.
        /// </summary>
        public void Display()
        {
            ShowDialog();
        }

        public event EventHandler ToggleMarkAsComplete
        {
            add { Events.AddHandler(toggleMarkAsCompleteEventKey, value); }
            remove { Events.RemoveHandler(toggleMarkAsCompleteEventKey, value); }
        }

        public event EventHandler Select
        {
            add { miSelect.Click += value; }
            remove { miSelect.Click -= value; }
        }

        public event EventHandler SelectionChanged
        {
            add { mlRoutes.SelectedIndexChanged += value; }
            remove { mlRoutes.SelectedIndexChanged -= value; }
        }
        #endregion
    }
}
