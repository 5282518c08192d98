/*
 * Builds the top-level route reading settings menu in the constructor: a BEACON pairing item, four
 * submenus, a language selector and the host's soft-key menu. Where the BEACON item is added
 * depends on whether it is already configured, and reconfiguring asks for confirmation first. The
 * language getter and setter share a captured current culture entry. Choosing a new language
 * switches GlobalResources.Culture, announces it through the mediator, saves it and requests the
 * settings page again.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using System.Linq;
using System.Globalization;
using CalvaVo.FieldSoftware.Messages;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class RouteReadingSettingsPagePresenter : MenuSelectionPagePresenter
    {
        public RouteReadingSettingsPagePresenter(IMenuSelectionPage view, FieldSoftware.IMediator mediator, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, FieldSoftware.Model.Settings settings, Model.RouteReadingSettings routeReadingSettings, IContainer container)
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            // AMA Enabled
            var beaconItem = new DetailedMenuWithValueModel(() =>
            {
                // When BEACON is not configured the page changes at once. When it is configured,
                // the user must answer Yes to the reconfigure dialog; the || short-circuit means
                // the dialog appears only in that case.
                if (routeReadingSettings.IsBeaconEnabled() == false ||
                    (routeReadingSettings.IsBeaconEnabled() && textDialogDisplayer.ShowOn(view, Resources.Are_you_sure_reconfigure_BEACON, Resources.Reconfigure_Synchronization, TextDialogButtons.YesNo) == TextDialogResult.Yes))
                {
                    mediator.Publish(new ChangePage("Configure Data Synchronization"));
                }
            }, 
            Resources.Enable_BEACON_AMA_Functionality,
            Resources.Pair_Device_With_BEACON,
            routeReadingSettings.IsBeaconEnabled() ? Resources.Configured : string.Empty);
            
            // Language Selector
            var availableCultures = CultureInfoExtensions.GetAvailableCultures().Select(item => new CultureInfoViewModel(item)).ToList();
            // Null when the current UI culture is not among the available cultures; the getter
            // below then returns no selection.
            var current = availableCultures.FirstOrDefault(item => string.Equals(item.Value.Name, GlobalResources.Culture.Name));

            // The BEACON item is added before the submenus while unconfigured, and after the
            // language setting once configured. It is added exactly once, provided IsBeaconEnabled
            // returns the same result both times.
            if (routeReadingSettings.IsBeaconEnabled() == false)
            {
                AddItem(beaconItem);
            }

            // The third argument to the first AddMenu is true only when the container's cache
            // holds no IServiceManager entry. Data Transfer Options is added through the
            // password-required variant.
            AddMenu("Hardware Options", Resources.Configure_Hardware, !container.GetInstance<Collections.Cache<Collections.CacheKey, object>>().ContainsEntry<IServiceManager>())
                .AddMenu("Route Reading Options", Resources.Customize_route_reading_experience)
                .AddMenu("Route Processing Options", Resources.Configure_Route_Processing_Options)
                .AddMenuPasswordRequired("Data Transfer Options", Resources.Configure_How_Data_is_Transfered);

            AddSelectionSetting(
                "SelectedLanguage",
                Resources.Select_Language,
                Resources.Select_Language,
                () => availableCultures,
                value =>
                {
                    // The getter ignores its argument and finds current again in the list by
                    // EnglishName, so it reflects the last language applied by the setter.
                    if (current == null)
                    {
                        return null;
                    }
                    return availableCultures.FirstOrDefault(item => item.Value.EnglishName == current.Value.EnglishName);
                },
                value =>
                {
                    // value.Value.ToString() must equal some entry's culture Name. If nothing
                    // matches, res is null and res.Value throws NullReferenceException.
                    var res = availableCultures.FirstOrDefault(item => string.Equals(item.Value.Name, value.Value.ToString()));
                    // Both sides come from availableCultures, so this is a reference comparison.
                    // Picking the current language again skips the culture switch and the
                    // CultureChanged message. While current is null, every pick counts as a
                    // change.
                    if (current != res)
                    {
                        GlobalResources.Culture = res.Value;

                        mediator.Publish(new CultureChanged(res.Value));

                        current = res;
                    }

                    // The setting is saved even when the language did not change.
                    routeReadingSettings.SelectedLanguage = res.Value.ToString();
                    routeReadingSettings.Save();

                    // Once the view has adopted the culture, ChangePage for the settings page and
                    // then ClearBackHistory(1) are published, in that order.
                    view.ChangeCulture(current.Value);
                    mediator.Publish(new ChangePage("RouteReadingSettings"));
                    mediator.Publish(new ClearBackHistory(1));

                    // Returns the incoming value's text rather than anything taken from res.
                    return value.Value.ToString();
                }
            );

            // The title, the Back caption and the host's own menu entries are set through the
            // callback passed to ConfigureMenuHost.
            ConfigureMenuHost(host =>
            {
                host.Title = Resources.Settings;
                host.RightText = Resources.Back;
                host.AddMenu("Read Route")
                    .AddMenu("Data Synchronization")
                    .AddMenu("Program & Quick Read")
                    .AddMenu("Route File Management")
                    .AddMenuSeperator()
                    .AddMenu("Exit");
            });

            if (routeReadingSettings.IsBeaconEnabled())
            {
                AddItem(beaconItem);
            }
        }
    }
}
