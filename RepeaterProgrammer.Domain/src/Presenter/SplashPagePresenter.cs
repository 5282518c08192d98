/*
 * Runs the splash page where the user types a PIN before reaching the main page. The constructor
 * wires the view events and soft-key messages, binds the view to a fresh model and watches that
 * model's property changes. Attach must run before any property change, because the change handler
 * writes to the host it stores. Entering the PIN or pressing the left soft key registers the model
 * in the container and publishes a page change, while the right soft key cancels its message and
 * exits the application. DisposeManaged unhooks everything the constructor hooked.
 */
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Properties;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System;
using System.ComponentModel;
using System.Security.Principal;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    public class SplashPagePresenter : BasePresenter, IPagePresenter
    {
        IMediator mediator;
        FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;
        View.ISplashPage view;
        Model.SplashScreenModel model;

        IMenuHost host;
        IocContainer.IContainer container;

        public SplashPagePresenter(
            IMediator mediator,
            FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer,
            View.ISplashPage view,
            IocContainer.IContainer container)
        {
            this.mediator = mediator;
            this.textDialogDisplayer = textDialogDisplayer;
            this.view = view;
            this.container = container;

            this.view.License += OnLicense;
            this.view.TradeMarks += OnTradeMarks;
            this.view.PinAccept += OnPinKeyPressed;
            this.model = new Model.SplashScreenModel();
            this.view.DataContext = model;
            mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            this.model.PropertyChanged += OnPropertyChanged;
        }

        void OnPinKeyPressed(object sender, EventArgs e)
        {
            // The Enter path needs three to seven characters, the same rule as the left soft key.
            if (PinCompelete && this.model.PIN.Length <= 7)
            {
                container.Inject<IIdentity>(model);
                container.Inject(model);
                mediator.Publish(new ChangePage("Repeater Programmer Main", false));
            }
        }

        /// <summary>
        /// True for three or more characters; together with the check in OnPinKeyPressed, "1234"
        /// passes and "12345678" does not.
        /// </summary>
        protected bool PinCompelete { get { return !string.IsNullOrEmpty(this.model.PIN) && this.model.PIN.Length > 2; } }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any model property change recomputes both values together: a PIN such as "12345"
            // enables the left soft key, and "12" disables it. PIN must not be null here, and host
            // must already have been set by Attach.
            this.model.IsAuthenticated = this.host.LeftEnabled = (this.model.PIN.Length >= 3 && this.model.PIN.Length <= 7);
        }

        void OnLicense(object sender, EventArgs e)
        {
            // A new LicensePresenter comes from the static container instance rather than the
            // injected one, and it is disposed once Display returns.
            using (var license = IocContainer.Container.Instance.GetInstance<LicensePresenter>())
            {
                license.Display();
            }
        }

        void OnRightSoftKeyPressed(RightSoftKeyPressed msg)
        {
            msg.Cancel = true;
            mediator.Publish(new ExitApplication());
        }

        void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            // Registers the model under its own type, as the Enter path does, which also registers it
            // as IIdentity.
            container.Inject(model);
            mediator.Publish(new ChangePage("Repeater Programmer Main"));
        }

        void OnTradeMarks(object sender, EventArgs e)
        {
            textDialogDisplayer.ShowOn(view,
                    Resources.Trademark_Text,
                    Resources.Trademarks,
                    FieldSoftware.View.TextDialogButtons.OK
                    );
        }

        public void Attach(Shell.Presenter.IMenuHost host)
        {
            host.Attach(this.view);
            host.Title = "ORION Serial Repeater Programmer";
            // The left soft key stays disabled until OnPropertyChanged sees a PIN of valid length.
            host.LeftEnabled = false;
            this.host = host;
            view.SetFocus();
        }

        protected override void DisposeManaged()
        {
            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
                mediator = null;
            }
            if (view != null)
            {
                view.License -= OnLicense;
                view.TradeMarks -= OnTradeMarks;
                view.PinAccept -= OnPinKeyPressed;
                view.SafeDispose();
                view = null;
            }
            // The null checks let DisposeManaged run a second time without failing.
            if (this.model != null) { model.PropertyChanged -= OnPropertyChanged; this.model = null; }
        }
    }
}
