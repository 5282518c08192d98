/*
 * Runs the start screen where the user enters a PIN before reaching the main utility page. The
 * constructor wires soft-key messages and view events; Attach must run before any PIN change is
 * handled, because it sets the host that UpdateLeftEnabled writes to and only then subscribes to
 * model changes. Accepting a PIN registers the model as the container's IIdentity, sets
 * engineering mode and publishes a change to "EndpointUtilityMain". On a later Attach, that
 * registered identity makes the page skip straight to the main page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Messages;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
  public class SplashPagePresenter : BasePresenter, IPagePresenter
  {
    private ISplashPage view;
    private IMediator mediator;
    private SplashPageViewModel model;
    private Func<LicensePresenter> licensePresFactory;
    private CultureHelper cultureHelper;
    private EndpointUtilitySettings settings;
    private ITextDialogDisplayer textDialogDisplayer;
    private ISelectionDialogDisplayer selectionDialogDisplayer;
    private IocContainer.IContainer container;
    private IMenuHost host;

    public SplashPagePresenter(ISplashPage view, IMediator mediator, SplashPageViewModel model, Func<LicensePresenter> licensePresFactory, CultureHelper cultureHelper,
      EndpointUtilitySettings settings, ITextDialogDisplayer textDialogDisplayer, ISelectionDialogDisplayer selectionDialogDisplayer, IocContainer.IContainer container)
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

      // Soft keys arrive as mediator messages while the other buttons are view events, so
      // DisposeManaged must detach both kinds.
      mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
      mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
      view.ViewLicense += OnViewLicense;
      view.ViewTrademarks += OnViewTrademarks;
      view.PinAccept += OnPinKeyPressed;
      view.SelectLanguage += OnSelectLanguage;
    }

    private void OnLeftSoftKeyPressed(LeftSoftKeyPressed args)
    {
      //Register the model as the identity
      container.Inject<IIdentity>(model);

      // The comparison ignores case, so "EMODE" or "eMode" also turn engineering mode on; any
      // other PIN turns it off.
      settings.EngineeringMode = string.Equals(model.Pin, "emode", StringComparison.OrdinalIgnoreCase);

      mediator.Publish(new ChangePage("EndpointUtilityMain", false));
      // Cancelling marks the soft-key message as handled here.
      args.Cancel = true;
    }

    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Pin")
      {
        UpdateLeftEnabled();
      }
    }

    private void OnPinKeyPressed(object sender, EventArgs e)
    {
      // Unlike the left soft key, this path checks the PIN length itself before logging in.
      if (PinCompelete)
      {
        //Register the model as the identity
        container.Inject<IIdentity>(model);

        settings.EngineeringMode = string.Equals(model.Pin, "emode", StringComparison.OrdinalIgnoreCase);

        mediator.Publish(new ChangePage("EndpointUtilityMain", false));
      }
    }

    private void OnRightSoftKeyPressed(RightSoftKeyPressed args)
    {
      // When not standalone, the message is left uncancelled, so this handler does nothing with
      // it.
      if(settings.StartedStandalone)
      {
        args.Cancel = true;
        mediator.Publish(new ExitApplication());
      }
    }

    private void OnSelectLanguage(object sender, EventArgs e)
    {
      //Get the available languages
      List<CultureInfoViewModel> languages = CultureInfoExtensions.GetAvailableCultures().Select(item => new CultureInfoViewModel(item)).ToList();

      //Highlight the current Culture.
      CultureInfoViewModel selected = languages.FirstOrDefault(item => string.Equals(item.Value.Name, Resources.Culture.Name));

      //Select what we want
      CultureInfoViewModel cultureSelection = selectionDialogDisplayer.Select(view, Resources.Select_Language, languages, selected);

      // A null selection means the dialog closed without a choice, so the culture and the settings
      // stay unchanged.
      if (cultureSelection != null)
      {
        //Culture changed
        GlobalResources.Culture = cultureSelection.Value;
        mediator.Publish(new CultureChanged(cultureSelection.Value));
        settings.SelectedLanguage = cultureSelection.Value.ToString();
        // The new language is saved right away, so it is kept the next time settings are loaded.
        settings.Save(view);
      }
    }

    private void OnViewLicense(object sender, EventArgs e)
    {
      // Each request creates a new license presenter from the factory, and the using block
      // disposes it once Display returns.
      using (var presenter = licensePresFactory())
      {
        presenter.Display();
      }
    }

    private void OnViewTrademarks(object sender, EventArgs e)
    {
      textDialogDisplayer.ShowOn(view, Resources.Trademark_Text, Resources.Trademarks);
    }

    private void UpdateLeftEnabled()
    {
      host.LeftEnabled = PinCompelete;
    }

    protected bool PinCompelete
    {
      get
      {
        // Needs at least three characters: "ab" gives false and "abc" gives true.
        return !string.IsNullOrEmpty(model.Pin) && (model.Pin.Length > 2);
      }
    }

    protected override void DisposeManaged()
    {
      // The null checks and the nulling of fields at the end keep a second dispose from detaching
      // or removing anything again.
      if (mediator != null)
      {
        mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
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

      mediator = null;
      model = null;
      view = null;
      cultureHelper = null;
    }

    public void Attach(IMenuHost host)
    {
      this.host = host;

      // An identity already registered, for example by an earlier PIN entry, skips the splash page
      // without attaching the view.
      if (container.Model.ContainsEntry(typeof(IIdentity)) && container.GetInstance<IIdentity>() != null)
      {
        mediator.Publish(new ChangePage("EndpointUtilityMain", false));
      }
      else
      {
        //Culture items
        cultureHelper.Add("ISplashPage", view);
        // Text that depends on the culture is registered as actions with cultureHelper under a
        // key, not written once.
        cultureHelper.Add("Title", () => { host.Title = Resources.ORION_Endpoint_Utility; });

        cultureHelper.Add("RightText", () => { host.RightText = settings.StartedStandalone ? Resources.Exit : Resources.Back; });
        host.RightEnabled = true;
        cultureHelper.Add("LeftText", () => { host.LeftText = Resources.Ok; });
        // Left starts disabled and is enabled only through UpdateLeftEnabled once the PIN is
        // complete.
        host.LeftEnabled = false;
        model.Copyright = AssemblyExtensions.GetCopyright();

        cultureHelper.Add("Version", () => { model.Version = string.Format(Resources.Version_Number, Assembly.GetExecutingAssembly().GetProductVersion()); });
        // The language button is shown only when more than one culture is available.
        model.SelectLanguageVisible = CultureInfoExtensions.GetAvailableCultures().Count() > 1;

        //Update synchronizer
        model.Synchronizer = view;

        //Data context
        view.DataContext = model;

        UpdateLeftEnabled();
        // The subscription comes after host is assigned, so a Pin change can never reach
        // UpdateLeftEnabled while host is null.
        model.PropertyChanged += OnModelPropertyChanged;
        host.Attach(view);
      }
    }
  }
}
