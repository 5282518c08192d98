/*
 * Builds the list of labelled values shown for a meter service on the route-reading screen. The
 * constructor fills a string-keyed table of functions, each turning a Service into a DisplayField
 * with a localized label, plus a fallback that looks up the service's own fields by name or
 * trailing number. Transform picks entries by the user's chosen keys in settings, GetAll merges
 * every registered entry with the service's own fields, and GetStaticSelections lists keys a user
 * can choose, matching the table's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class DisplayFieldTransformer
    {
        public DisplayFieldTransformer(
            RouteReadingSettings settings,
            IRouteReadingDataService dataService,
            IEnumerable<GasDriveCircle> gasDriveCircles,
            IEnumerable<TestCircle> testCircles)
        {
            this.settings = settings;
            // Service type names are keyed by lookup id; the factory gives an empty string for ids
            // that have no entry.
            var serviceTypes = new LazyDictionary<int?, string>(key => String.Empty);
            dataService.GetLookup("ServiceType").ForEach(item => serviceTypes.Add(item.Id, item.Value));
            displayFields = dataService.GetLookup("DisplayFieldLabel");
            transformers = new LazyDictionary<string, Func<Service, DisplayField>>();
            // The fallback factory returns, for a key, a function that first matches a service
            // field by its trimmed name, ignoring case.
            transformers.OnMissing = key => srv =>
                {
                    var displayField = srv.DispayFields.FirstOrDefault(item =>
                        String.Equals(item.Name.Trim(), key, StringComparison.OrdinalIgnoreCase));
                    // Otherwise the last space-separated word is read as a 1-based position, so
                    // "Field 3" gives index 2 and returns DispayFields[2] when at least three
                    // fields exist. If no number can be read, GetValueOrDefault gives 0, count
                    // becomes -1 and the result stays null.
                    if (displayField == null && key.Length > 1)
                    {
                        var count = key.Split(' ').LastOrDefault().NullableTrim().ToInt32().GetValueOrDefault() - 1;
                        if (count > -1 && srv.DispayFields.Count > count)
                        {
                            displayField = srv.DispayFields[count];
                        }
                    }
                    return displayField;
                };
            transformers.Add("Technology Type", srv =>
                {
                    var value = String.Empty;
                    // Orion cellular meters whose serial number is above 99999999, that is nine
                    // digits or more, get the LTE label instead of the plain technology name.
                    if (srv.ExpectedReadTechnology == AmrTechnologyType.OrionCellular && srv.AmrSerialNumber.ToInt32() > 99999999)
                    {
                        value = Resources.ORION_Cellular_LTE;
                    }
                    else
                    {
                        value = Resources.ResourceManager.GetEnumString(srv.ExpectedReadTechnology, Resources.Culture);
                    }

                    return new DisplayField { Name = Resources.Technology, Value = value + " " + srv.AmrSerialNumber };
                });
            transformers.Add("Service Type", srv => new DisplayField { Name = Resources.Service, Value = serviceTypes[srv.ServiceTypeId] });
            // Completed over total services, formatted as a whole percentage: 30 of 120 gives
            // 0.25, shown as 25 % in the current culture's format.
            transformers.Add("Route Progress", srv => new DisplayField { Name = Resources.Route_Progress, Value = ((double)srv.Route.CompelteServices / (double)srv.Route.TotalServices).ToString("P0") });
            // Sums completed and total services across every route the data service returns, so
            // the value reflects progress over all routes rather than this service's route.
            transformers.Add("Overall Progress", srv => new DisplayField { Name = Resources.Progress, Value = ((double)dataService.GetRoutes().Sum(item => item.CompelteServices) / dataService.GetRoutes().Sum(item => item.TotalServices)).ToString("P0") });
            // The key is the fixed selection key "Account Id" or "Location Id"; the label is the
            // localized resource text.
            string accountIdName = settings.IsBeaconEnabled() ? Resources.Location_Id : Resources.Account_Id;
            // The registered key follows the same beacon setting as GetStaticSelections, so a
            // saved selection finds this entry.
            transformers.Add(settings.IsBeaconEnabled() ? "Location Id" : "Account Id", srv => new DisplayField { Name = accountIdName, Value = srv.AccountId });
            transformers.Add("Reading Location", srv => new DisplayField
            {
                Name = Resources.Reading_Location,
                Value = (srv.Latitude.HasValue || srv.Longitude.HasValue) ?
                    String.Format("{0:F6}/{1:F6}", srv.Latitude, srv.Longitude) : Resources.Not_Set
            });
            transformers.Add("Meter Serial Number", srv => new DisplayField { Name = Resources.Meter_Serial_Number, Value = srv.MeterSerialNumber });
            transformers.Add("Previous Read", srv => new DisplayField { Name = Resources.Previous_Read, Value = srv.FormatReading(gasDriveCircles, this.settings) });
            // High and low limits are registered only when the setting is on; otherwise those keys
            // go through the fallback.
            if (settings.ShowHighLowValues)
            {
                transformers.Add("High Read Limit", srv => new DisplayField { Name = Resources.High_Read_Limit, Value = srv.RawReadingHighLimit.ToString() });
                transformers.Add("Low Read Limit", srv => new DisplayField { Name = Resources.Low_Read_Limit, Value = srv.RawReadingLowLimit.ToString() });
            }
            transformers.Add("Route Name", srv => new DisplayField { Name = Resources.Route_Name, Value = srv.Route.Name });
            transformers.Add("Read Resolution", srv => new DisplayField
            {
                Name = Resources.Read_Resolution,
                Value = (srv.MeterType != 3 && srv.MeterType != 8 ?
                    testCircles.Where(item => item.Code == srv.ResolutionId).Select(item => item.Description) :
                    gasDriveCircles.Where(item => item.ID == srv.ResolutionId).Select(item => item.Description))
                    .FirstOrDefault()
            });
            transformers.Add("Extended Comment", srv => new DisplayField { Name = Resources.Extended_Comment, Value = srv.ExtendedCommentToReader });
        }

        /// <summary>
        /// Read on every Transform call, so changes to the visible-field list take effect without
        /// rebuilding the transformer.
        /// </summary>
        private RouteReadingSettings settings;
        private LazyDictionary<string, Func<Service, DisplayField>> transformers;
        private IEnumerable<LookupItem> displayFields;

        public IEnumerable<DisplayField> Transform(Service service)
        {
            // With no user selection, the service's own fields are shown, followed by technology,
            // service type and route progress.
            if (settings.VisibleDisplayFields.Count == 0)
            {
                var dispayFields = service.DispayFields.ToList();
                dispayFields.Add(transformers["Technology Type"](service));
                dispayFields.Add(transformers["Service Type"](service));
                dispayFields.Add(transformers["Route Progress"](service));
                return dispayFields;
            }

            // Keeps the user's key order; null results from the fallback, when no field matches,
            // are dropped.
            return settings.VisibleDisplayFields.Select(key => transformers[key](service))
                .Where(item => item != null).ToList();
        }

        public IEnumerable<DisplayField> GetAll(Service service)
        {
            // Service fields come first, then one entry per registered function, all sorted by
            // label.
            var displayFields = service.DispayFields.ToList();
            displayFields.AddRange(transformers.Select(item => item.Value(service)));
            return displayFields.OrderBy(item => item.Name).ToList();
        }

        /// <summary>
        /// Yields keys paired with localized labels; the iterator reads settings only when
        /// enumerated. Keys without a registered function, such as "RDMS Identifier", resolve
        /// through the constructor's name-or-number fallback.
        /// </summary>
        public static IEnumerable<FieldItem<string>> GetStaticSelections(RouteReadingSettings settings)
        {
            if (settings.IsBeaconEnabled())
            {
                yield return new FieldItem<string>("Location Id", Resources.Location_Id);
            }
            else
            {
                yield return new FieldItem<string>("Account Id", Resources.Account_Id);
            }

            // Previous Read is offered only together with the limits, though its function is
            // always registered.
            if (settings.ShowHighLowValues)
            {
                yield return new FieldItem<string>("High Read Limit", Resources.High_Read_Limit);
                yield return new FieldItem<string>("Low Read Limit", Resources.Low_Read_Limit);
                yield return new FieldItem<string>("Previous Read", Resources.Previous_Read);
            }

            yield return new FieldItem<string>("Meter Serial Number", Resources.Meter_Serial_Number);
            yield return new FieldItem<string>("Overall Progress", Resources.Overall_Progress);
            yield return new FieldItem<string>("RDMS Identifier", Resources.RDMS_Identifier);
            yield return new FieldItem<string>("Reading Location", Resources.Reading_Location);

            yield return new FieldItem<string>("Read Resolution", Resources.Read_Resolution);
            yield return new FieldItem<string>("Route Name", Resources.Route_Name);
            yield return new FieldItem<string>("Route Progress", Resources.Route_Progresss);
            yield return new FieldItem<string>("Service Type", Resources.Service_Type);
            yield return new FieldItem<string>("Technology Type", Resources.Technology_Type);
            yield return new FieldItem<string>("Extended Comment",Resources.Extended_Comment);
        }
    }
}
