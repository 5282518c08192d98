/*
 * Runs the splash page that asks for a PIN before the user can go on to the "E-Series Ultrasonic"
 * page. The constructor wires soft-key messages from the mediator and the view's events, but the
 * page only becomes live in Attach. Attach stores the menu host, fills the model, binds it to the
 * view and only then subscribes to model changes. Every model change to Pin turns the host's left
 * (OK) key on or off. Going forward, whether by the left key or by accepting the PIN, injects the
 * model into the container as the IIdentity and then publishes the page change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter
{
    public class SplashPagePresenter : BasePresenter, Shell.Presenter.IPagePresenter
    {
        private View.ISplashPage view;
        private IMediator mediator;
        private Model.SplashPageViewModel model;
        private Func<Shell.Presenter.LicensePresenter> licensePresFactory;
        private CultureHelper cultureHelper;
        private CalvaVo.FieldSoftware.Model.Settings settings;
        private CalvaVo.FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;
        private CalvaVo.FieldSoftware.View.ISelectionDialogDisplayer selectionDialogDisplayer;
        private IocContainer.IContainer container;
        /// <summary>
        /// Assigned only in Attach; UpdateLeftEnabled dereferences it, so pin-change handling needs
        /// Attach to have run first.
        /// </summary>
        private Shell.Presenter.IMenuHost host;

        public SplashPagePresenter(View.ISplashPage view, IMediator mediator, Model.SplashPageViewModel model, Func<Shell.Presenter.LicensePresenter> licensePresFactory, CultureHelper cultureHelper, CalvaVo.FieldSoftware.Model.Settings settings, CalvaVo.FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer, CalvaVo.FieldSoftware.View.ISelectionDialogDisplayer selectionDialogDisplayer, IocContainer.IContainer container)
        {
            this.view = view;
            this.mediator = mediator;
            this.model = model;
            this.licensePresFactory = licensePresFactory;
            this.cultureHelper = cultureHelper;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.container = container;

            // These subscriptions and the view handlers below are removed again in DisposeManaged.
            mediator.Subscribe <Shell.Messages.LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            mediator.Subscribe<Shell.Messages.RightSoftKeyPressed>(OnRightSoftKeyPressed);

            view.ViewLicense += OnViewLicense;
            view.ViewTrademarks += OnViewTrademarks;
            view.PinAccept += OnPinKeyPressed;
            view.SelectLanguage += OnSelectLanguage;
        }

        private void OnLeftSoftKeyPressed(Shell.Messages.LeftSoftKeyPressed args)
        {
            // The model is injected before the page change, so the next page can resolve it as the
            // IIdentity; Attach's shortcut also relies on this.
            container.Inject<System.Security.Principal.IIdentity>(model);
            mediator.Publish(new Shell.Messages.ChangePage("E-Series Ultrasonic", false));
            args.Cancel = true;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Pin property affects the OK key; other model changes are ignored.
            if (e.PropertyName == "Pin")
            {
                UpdateLeftEnabled();
            }
        }

        private void OnPinKeyPressed(object sender, EventArgs e)
        {
            // Accepting a PIN shorter than three characters does nothing.
            if (PinCompelete)
            {
                container.Inject<System.Security.Principal.IIdentity>(model);
                mediator.Publish(new Shell.Messages.ChangePage("E-Series Ultrasonic", false));
            }
        }

        private void OnRightSoftKeyPressed(Shell.Messages.RightSoftKeyPressed args)
        {
            args.Cancel = true;
            mediator.Publish(new Shell.Messages.ExitApplication());
        }

        private void OnSelectLanguage(object sender, EventArgs e)
        {
            var languages = System.Globalization.CultureInfoExtensions.GetAvailableCultures().Select(item => new CalvaVo.FieldSoftware.Model.CultureInfoViewModel(item)).ToList();

            // Preselects the culture whose name matches the current resource culture; this is null
            // when none of the available cultures matches.
            var selected = languages.FirstOrDefault(item => string.Equals(item.Value.Name, Properties.Resources.Culture.Name));
            var cultureInfo = selectionDialogDisplayer.Select<CalvaVo.FieldSoftware.Model.CultureInfoViewModel>(view, Properties.Resources.Select_Language, languages, selected);
            // A null result means no language was chosen, so culture and settings stay as they
            // were.
            if (cultureInfo != null)
            {
                GlobalResources.Culture = cultureInfo.Value;
                mediator.Publish(new CalvaVo.FieldSoftware.Messages.CultureChanged(cultureInfo.Value));
                settings["SelectedLanguage"] = cultureInfo.Value.ToString();

                // If saving fails, the new culture stays in effect for this run; the error dialog
                // shows the message and stack trace.
                try
                {
                    settings.Save();
                }
                catch (System.Exception ex)
                {
                    textDialogDisplayer.ShowOn(view, string.Format(Properties.Resources.An_unexpected_error_was_encountered_saving_the_settings, System.Environment.NewLine, ex.Message, ex.StackTrace), Properties.Resources.Unexpected_Error_Encountered);
                }
            }
        }

        private void OnViewLicense(object sender, EventArgs e)
        {
            // The license presenter is disposed as soon as Display returns.
            using (var pres = licensePresFactory.Invoke())
            {
                pres.Display();
            }
        }

        private void OnViewTrademarks(object sender, EventArgs e)
        {
            textDialogDisplayer.ShowOn(view, Properties.Resources.Trademark_Text, Properties.Resources.Trademarks);
        }

        private void UpdateLeftEnabled()
        {
            host.LeftEnabled = PinCompelete;
        }

        protected bool PinCompelete
        {
            get
            {
                // The null check comes before the Length read; for example, "12" gives false and
                // "123" gives true.
                return !string.IsNullOrEmpty(model.Pin) && model.Pin.Length > 2;
            }
        }

        protected override void DisposeManaged()
        {
            // Fields are set to null at the end, so a second call skips these unsubscribe blocks.
            if (mediator != null)
            {
                mediator.Unsubscribe<Shell.Messages.LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator.Unsubscribe<Shell.Messages.RightSoftKeyPressed>(OnRightSoftKeyPressed);
            }

            if (view != null)
            {
                view.ViewLicense -= OnViewLicense;
                view.ViewTrademarks -= OnViewTrademarks;
                view.PinAccept -= OnPinKeyPressed;
                view.SelectLanguage -= OnSelectLanguage;
                view.Remove();
            }

            if (model != null)
            {
                model.PropertyChanged -= OnModelPropertyChanged;
            }

            cultureHelper.SafeDispose();

            this.mediator = null;
            this.model = null;
            this.view = null;
            this.cultureHelper = null;
        }

        public void Attach(Shell.Presenter.IMenuHost host)
        {
            this.host = host;

            // When an identity is already registered, the page goes straight on and never attaches
            // its view, fills its model or subscribes to model changes.
            if (container.Model.ContainsEntry(typeof(System.Security.Principal.IIdentity)) && container.GetInstance<System.Security.Principal.IIdentity>() != null)
            {
                mediator.Publish(new Shell.Messages.ChangePage("E-Series Ultrasonic", false));
                return;
            }

            cultureHelper.Add("ISplashPage", view);
            cultureHelper.Add("Title", () => host.Title = Properties.Resources.E_Series_Utility);
            cultureHelper.Add("RightText", () => host.RightText = Properties.Resources.Exit);
            host.RightEnabled = true;
            cultureHelper.Add("LeftText", () => host.LeftText = Properties.Resources.OK);
            // The OK key starts disabled; UpdateLeftEnabled below sets it from any Pin that is
            // already in the model.
            host.LeftEnabled = false;
            model.Copyright = System.Reflection.AssemblyExtensions.GetCopyright();
            cultureHelper.Add("Version", () => model.Version = string.Format(Properties.Resources.Version_Number, System.Reflection.AssemblyExtensions.GetProductVersion(System.Reflection.Assembly.GetExecutingAssembly())));
            model.SelectLanguageVisible = false;
            model.Synchronizer = view;

            this.view.DataContext = this.model;
            this.UpdateLeftEnabled();

            // Subscribed last, after host is set and the view is bound, so pin changes cannot
            // reach UpdateLeftEnabled while host is still null.
            model.PropertyChanged += OnModelPropertyChanged;
            host.Attach(view);
        }
    }
}
