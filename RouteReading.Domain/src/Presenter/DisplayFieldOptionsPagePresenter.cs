/*
 * Builds a settings menu page with two display-field entries plus the host menu bar. Both entries
 * check BEACONFeaturesEnable when they are chosen. When the flag is on, choosing an entry
 * publishes a ChangePage message naming the target page. Otherwise, an OK-only dialog explains
 * that the feature needs BEACON functionality. The flag is also passed to each item's constructor
 * when the page is built.
 */
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class DisplayFieldOptionsPagePresenter : MenuSelectionPagePresenter
    {
        public DisplayFieldOptionsPagePresenter(IMenuSelectionPage view, IMediator mediator, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, Settings settings, IRouteReadingDataServiceFactory databaseFactory, RouteReadingSettings routeReadingSettings)
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            // The flag is read inside the lambda at selection time, while the last constructor
            // argument captures its value only once here. A later change to the setting therefore
            // alters the action but not what was passed in.
            AddItem(new DetailedMenuModel(() =>
            {
                if (routeReadingSettings.BEACONFeaturesEnable)
                {
                    mediator.Publish(new ChangePage("Customize Display Fields"));
                }
                else
                {
                    textDialogDisplayer.ShowOn(view, Resources.Customizing_display_fields_requires_BEACON_functionality, Resources.BEACON_Functionality_Required, TextDialogButtons.Ok);
                }
            }, Resources.Customize_Display_Fields, Resources.Select_the_display_fields_ordering, routeReadingSettings.BEACONFeaturesEnable) { ForceAction = true });

            // The shown value is settings["DisplayFieldFontSize"] as it is when the page is
            // constructed.
            AddItem(new DetailedMenuWithValueModel(() =>
            {
                if (routeReadingSettings.BEACONFeaturesEnable)
                {
                    mediator.Publish(new ChangePage("Display Field Font Size"));
                }
                else
                {
                    textDialogDisplayer.ShowOn(view, Resources.Changing_the_display_field_font_requires_BEACON, Resources.BEACON_Functionality_Required, TextDialogButtons.Ok);
                }
            }, Resources.Display_Field_Font_Size, Resources.Display_Field_Font_Size, settings["DisplayFieldFontSize"], routeReadingSettings.BEACONFeaturesEnable) { ForceAction = true });


            // The host menus are given as plain page-name strings, like the ChangePage targets
            // above, and appear in call order with a separator before Exit.
            ConfigureMenuHost((host) =>
            {
                host.Title = Resources.Display_Fields_Options;
                host.AddMenu("Comment Display Options")
                    .AddMenu("Reading Entry Directions")
                    .AddMenuSeperator()
                    .AddMenu("Exit");
            });
        }
    }
}
