/*
 * Runs the installer's second page, where the user adjusts an ORION ME endpoint's GPS position,
 * gas drive circle, displayed unit and extended status, then programs the endpoint over IR. The
 * constructor binds the view to the shared view model and hooks the view's events and the
 * mediator's LeftSoftKeyPressed message. Attach must run before a soft key press, because the key
 * handler uses the menu host that only Attach stores. Each IR exchange goes through the device
 * manager with a serial-number-checking command that calls back with the open communications
 * object. Disposal undoes every subscription and detaches the model from the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
   public class OrionMeInstallerSecondPagePresenter : BasePresenter, IPagePresenter
   {
      private IOrionMeInstallerSecondPage _view;
      private IMediator _mediator;
      private OrionMeInstallerViewModel _model;
      /// <summary>
      /// Catalogue used to turn the drive circle index read back from an endpoint into a full
      /// entry.
      /// </summary>
      private IEnumerable<GasDriveCircle> _driveCircles;
      /// <summary>
      /// Factory fields give a new dialog presenter on each call, and each one is disposed right
      /// after use.
      /// </summary>
      private Func<GasDriveCircleSelectionDialogPresenter> _gasDriveSelector;
      private IIdentity _identity;
      private ITextDialogDisplayer _textDialogDisplayer;
      private Func<ExtendedStatusFormPresenter> _extendedStatusPresenterFactory;
      private IDeviceManager _deviceManager;
      private Func<GpsInputDialogPresenter> _gpsInputPresenterFactory;
      /// <summary>
      /// Null until Attach stores the host, and set back to null on disposal.
      /// </summary>
      private IMenuHost _host;

      public OrionMeInstallerSecondPagePresenter(IOrionMeInstallerSecondPage view, IMediator mediator,
         OrionMeInstallerViewModel model, IEnumerable<GasDriveCircle> driveCircles,
         Func<GasDriveCircleSelectionDialogPresenter> gasDriveSelector, IIdentity identity,
         ITextDialogDisplayer textDialogDisplayer,
         Func<ExtendedStatusFormPresenter> extendedStatusPresenterFactory, IDeviceManager deviceManager,
         Func<GpsInputDialogPresenter> gpsInputPresenterFactory)
      {
         _view = view;
         _mediator = mediator;
         _model = model;
         _gasDriveSelector = gasDriveSelector;
         _driveCircles = driveCircles;
         _identity = identity;
         _textDialogDisplayer = textDialogDisplayer;
         _extendedStatusPresenterFactory = extendedStatusPresenterFactory;
         _deviceManager = deviceManager;
         _gpsInputPresenterFactory = gpsInputPresenterFactory;

         // Localizes the view before it is bound and shown.
         view.ChangeCulture(Resources.Culture);

         mediator.Subscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
         // The model then pushes its changes through the view until disposal replaces it with
         // NullSynchronizer.
         model.Synchronizer = view;

         view.DataContext = model;
         view.CaptureGPS += this.OnCaptureGPS;
         view.ChangeDriveCircle += this.OnChangeDriveCircle;
         view.ToggleUnit += this.OnToggleUnit;
         view.ViewStatus += this.OnViewStatus;
      }

      /// <summary>
      /// Soft keys and editing stay off while the endpoint is being programmed, so the user cannot
      /// start a second exchange or change values mid-way.
      /// </summary>
      private void OnLeftSoftKeyPressed(LeftSoftKeyPressed e)
      {
         _host.LeftEnabled = false;
         _host.RightEnabled = false;
         _model.EditEnable = false;
         string changeTo = null;

         // Cellular variants only switch pages to their network test, with no IR programming on
         // this page.
         if (_model.IsCellular)
         {
            changeTo = "ORION Cellular Network Test";
         }
         else if (_model.IsCellularV5)
         {
            changeTo = "ORION Cellular V5 Network Test";
         }
         else
         {
            _deviceManager.Execute(_textDialogDisplayer, _view,
               new OrionMEEnsureSerialNumberIRCommand(
               _model.EndpointData.SerialNumber.ToUInt32().Value, _model.EndpointData.Unit, _textDialogDisplayer, _view,
               coms =>
               {
                  // Programs the selected unit first, then its Next unit when the status reports a
                  // dual endpoint, so both units get their readings and status.
                  this.ProgramEndpointData(coms, _model.EndpointData);

                  if (_model.EndpointData.Status.IsDual)
                  {
                     this.ProgramEndpointData(coms, _model.EndpointData.Next);
                  }

                  // Every refused command throws, which ends the callback before any later step
                  // runs.
                  if (coms.SetLocation(new CalvaVo.FieldSoftware.Orion.GPSCoordinates(_model.Latitude, _model.Longitude)) != CalvaVo.FieldSoftware.Orion.SetResponse.Success)
                  {
                     throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                  }

                  // An endpoint whose operating mode is Sleep keeps that mode; any other mode is
                  // switched to NetworkInstall.
                  if (_model.EndpointData.OperationalModeValue != CalvaVo.FieldSoftware.Orion.OperatingMode.Sleep)
                  {
                     if (coms.SetOperatingMode(CalvaVo.FieldSoftware.Orion.OperatingMode.NetworkInstall) != CalvaVo.FieldSoftware.Orion.SetResponse.Success)
                     {
                        throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                     }
                  }

                  if (_model.NetworkInstall)
                  {
                     if (coms.EnterDiscoveryMode() != CalvaVo.FieldSoftware.Orion.SetResponse.Success)
                     {
                        throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                     }
                  }

                  // This is assigned as the callback's last step, so it is reached only when every
                  // command above returned Success. NetworkInstall picks the third page, the same
                  // flag that decided whether discovery mode was entered.
                  changeTo = _model.NetworkInstall ? "ORION ME Installation Enhanced Network Install Thrid Page" : "ORION ME Installation Non Network Install Thrid Page";
               }));
         }

         // Controls come back after Execute returns, and a page change is published only if a
         // target was chosen.
         _host.LeftEnabled = true;
         _host.RightEnabled = true;
         _model.EditEnable = true;

         if (!string.IsNullOrEmpty(changeTo))
         {
            _mediator.Publish<ChangePage>(new ChangePage(changeTo));
         }
      }

      /// <summary>
      /// A null result means the GPS dialog was cancelled, and the stored coordinates stay as they
      /// were.
      /// </summary>
      private void OnCaptureGPS(object sender, EventArgs e)
      {
         using (var parent = _gpsInputPresenterFactory())
         {
            var result = parent.Display();

            if (result != null)
            {
               _model.Longitude = result.Longitude;
               _model.Latitude = result.Latitude;
            }
         }
      }

      private void OnChangeDriveCircle(object sender, EventArgs e)
      {
         try
         {
            using (var parent = _gasDriveSelector())
            {
               // Opens the selector with the endpoint's current circle, pressure factor and
               // direction as the starting values.
               var result = parent.Display(_model.EndpointData.DriveCircleValue, _model.EndpointData.PressureFactor, _model.EndpointData.MeterDirection);

               if (result != null)
               {
                  _model.EndpointData.DriveCircleValue = result.Selected;
                  // Digit counts always follow the chosen circle, so the reading layout matches
                  // the meter's dials.
                  _model.EndpointData.ReadingSubcountDigits = result.Selected.SubcountDigitsQuantity;
                  _model.EndpointData.ReadingDigits = result.Selected.DialsQuantity;
                  _model.EndpointData.PressureFactor = result.PressureFactor;
                  _model.EndpointData.MeterDirection = result.MeterDirection.Value;
               }
            }
         }
         catch (Exception ex)
         {
            // The resource format gets a newline, the message and the stack trace as its three
            // arguments.
            _textDialogDisplayer.ShowOn(_view, string.Format(Resources.An_unexpected_error_was_encountered_changing_the_gas_drice_circle, Environment.NewLine, ex.Message, ex.StackTrace), Resources.Unexpected_Error_Encountered, TextDialogButtons.Ok);
         }
      }

      private void OnToggleUnit(object sender, EventArgs e)
      {
         // Switches the page to the endpoint data that Next refers to, such as the other unit of a
         // dual endpoint.
         _model.EndpointData = _model.EndpointData.Next;
      }

      private void OnViewStatus(object sender, EventArgs e)
      {
         using (var parent = _extendedStatusPresenterFactory())
         {
            // Set inside the callback and read after the editor returns, so the dialog closes only
            // when the status write succeeded.
            var success = false;
            parent.Editor(_model.EndpointData.SerialNumber.ToUInt32().Value, _model.EndpointData.Status,
               specificStatus =>
               {
                  _deviceManager.Execute(_textDialogDisplayer, _view,
                     new OrionMEEnsureSerialNumberIRCommand(
                     _model.EndpointData.SerialNumber.ToUInt32().Value,
                     _model.EndpointData.Unit, _textDialogDisplayer, _view, coms =>
                     {
                        // Read-modify-write: the endpoint's current status is fetched, the user's
                        // edits are applied to it through AssignValues, and the result is written
                        // back.
                        var status = coms.GetExtendedStatus(_model.EndpointData.Unit);
                        specificStatus.AssignValues(status);
                        success = coms.SetExtendedStatus(status, _model.EndpointData.Unit) ==
                                  CalvaVo.FieldSoftware.Orion.SetResponse.Success;

                        if (success)
                        {
                           // The model is updated only after the endpoint accepted the new status.
                           _model.EndpointData.Status = status;
                           if (status.EndpointType.IsGas())
                           {
                              var gasStatus =
                                 status as CalvaVo.FieldSoftware.Orion.GasExtendedStatus;
                              var item =
                                 _driveCircles.FirstOrDefault(i => i.ID == gasStatus.DriveCircleIndex);
                              if (item != null)
                              {
                                 _model.EndpointData.DriveCircleValue = item;
                                 _model.EndpointData.ReadingSubcountDigits =
                                    item.SubcountDigitsQuantity;
                                 _model.EndpointData.ReadingDigits = item.DialsQuantity;
                                 // Reverses the rollover scaling in ProgramEndpointData: a circle
                                 // rollover of 10000 over an endpoint rollover of 5000 gives a
                                 // pressure factor of 2.
                                 _model.EndpointData.PressureFactor = (float)item.Rollover /
                                                                      (float)
                                                                      gasStatus.Rollover;
                                 // Runs after the drive circle fields were loaded from the
                                 // endpoint's own status.
                                 _model.EndpointData.ClearDriveCircleChanges();
                              }
                           }
                        }
                        else
                        {
                           throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                        }
                     }));
               });

            if (success)
            {
               parent.Close();
            }
         }
      }

      /// <summary>
      /// Writes the reading and then the extended status for one unit. A null reading is sent as 0.
      /// </summary>
      void ProgramEndpointData(CalvaVo.FieldSoftware.Orion.IOrionMeIRCommunications coms, InstallerEndpointDisplayViewModel data)
      {
         coms.SetCurrentReading(data.Unit, data.Reading.GetValueOrDefault());
         var status = coms.GetExtendedStatus(data.Unit);
         // The fetched status is cleared before only the gas fields below are filled, so no
         // earlier setting is carried over.
         status.Clear();
         if (status.EndpointType.IsGas())
         {
            var gasStatus =
               status as
               CalvaVo.FieldSoftware.Orion.GasExtendedStatus;
            var driveCircle = data.DriveCircleValue;
            gasStatus.DriveCircleIndex =
               (byte)driveCircle.ID;
            // The float quotient is truncated by the uint cast: 10000 / 1.5 = 6666.67 is written
            // as 6666.
            gasStatus.Rollover =
               (uint)((float)driveCircle.Rollover / data.PressureFactor);
            gasStatus.CounterNumerator =
               driveCircle.IndexIncrementCounts;
            gasStatus.CounterDenominator =
               driveCircle.MeterPulsesPerIndexIncrement;
            gasStatus.MeterDirection = data.MeterDirection;
         }

         // Throws on refusal, which stops the caller's callback before location, mode or discovery
         // are set.
         if (coms.SetExtendedStatus(status, data.Unit) != CalvaVo.FieldSoftware.Orion.SetResponse.Success)
         {
            throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
         }
      }

      /// <summary>
      /// Labels the soft keys, makes sure a gas endpoint has a drive circle, and only then hands
      /// the view to the host.
      /// </summary>
      public void Attach(IMenuHost host)
      {
         _host = host;
         _host.Title = Resources.Network_Communication_Test_Step_1;

         _host.LeftText = Resources.IR_Start;
         _host.LeftEnabled = true;

         _host.RightText = Resources.Back;
         _host.RightEnabled = true;

         // A gas endpoint without a drive circle must pick one before the page is shown. The
         // selector opens with no preselection, a pressure factor of 1 and Forward direction.
         if (_model.EndpointData.Status.EndpointType.IsGas() && _model.EndpointData.DriveCircleValue == null)
         {
            using (var parent = _gasDriveSelector())
            {
               var result = parent.Display(null, 1, CalvaVo.FieldSoftware.Orion.MeterDirection.Forward, false);
               _model.EndpointData.DriveCircleValue = result.Selected;
               _model.EndpointData.ReadingSubcountDigits = result.Selected.SubcountDigitsQuantity;
               _model.EndpointData.ReadingDigits = result.Selected.DialsQuantity;
               _model.EndpointData.PressureFactor = result.PressureFactor;
               _model.EndpointData.MeterDirection = result.MeterDirection.Value;
            }
         }
         else
         {
            // Any other endpoint, or a gas endpoint that already has a circle, keeps its values.
            _model.EndpointData.ClearDriveCircleChanges();
         }

         _host.Attach(_view);
      }

      /// <summary>
      /// Reverses the constructor's wiring so that neither the mediator nor the view keeps calling
      /// into this presenter. Each field is nulled after cleanup, so a second call does nothing.
      /// </summary>
      protected override void DisposeManaged()
      {
         if (_host != null)
         {
            _host = null;
         }
         if (_mediator != null)
         {
            _mediator.Unsubscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
            _mediator = null;
         }
         if (_view != null)
         {
            _view.CaptureGPS -= this.OnCaptureGPS;
            _view.ChangeDriveCircle -= this.OnChangeDriveCircle;
            _view.ToggleUnit -= this.OnToggleUnit;
            _view.ViewStatus -= this.OnViewStatus;
            _view.Remove();
            _view = null;
         }
         if (_model != null)
         {
            // Stops the model from pushing updates to the view that was just removed.
            _model.Synchronizer = NullSynchronizer.Instance;
            _model = null;
         }
      }
   }
}
