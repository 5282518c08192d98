/*
 * Turns a received firmware-version packet into a captured Orion ME reading, keyed by the packet's
 * source as its serial number, and applies it to a service record. UpdateService stores the
 * version on the service and in the data store, then completes the firmware work item. If that
 * leaves a previously incomplete service complete, it updates the route counters and plays a
 * capture sound.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Commands;
using CalvaVo.FieldSoftware.Devices;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Mvvm;
using CalvaVo.FieldSoftware.MyTrace;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Framework;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Services;
using CalvaVo.FieldSoftware.Serialization;

namespace CalvaVo.FieldSoftware.RouteReading.CapturedPackets
{
  public class CapturedFirmwareVersionPacket:
    CapturedPacket
  {
    #region private members
    private FirmwareVersionReceivedPacket packet;
    private ISoundPlayer soundPlayer;
    #endregion

    #region public members
    public CapturedFirmwareVersionPacket(
      ParsedTransceiverReceivedPacket packet,
      ISoundPlayer soundPlayer,
      IEnumerable<GasDriveCircle> gasDriveCircles,
      RouteReadingSettings settings):
      base(gasDriveCircles, settings)
    {
      this.packet = packet as FirmwareVersionReceivedPacket;
      this.soundPlayer = soundPlayer;

      this.Technology = AmrTechnologyType.OrionMe;
      this.SerialNumber = packet.Source.ToString();
    }

    override public bool UpdateService(Service service, IRouteReadingDataService dataService)
    {
      // Completion is sampled before the update so the check below can detect the change from
      // incomplete to complete.
      var wasCompleted = service.IsCompleted(this.gasDriveCircles, this.settings);

      service.FirmwareVersion = packet.Version;
      // The version is persisted as an array copy.
      dataService.ExecuteUpdate("Service", service.Id, new KeyValuePair<string, object>("FirmwareVersion", service.FirmwareVersion.ToArray()));

      // This runs before the completion re-check below, so that check sees the service after both
      // updates.
      dataService.CompleteWorkItem(service, WorkItem.FirmwareVersionId);

      // Update Calculated Counters
      if (service.IsCompleted(this.gasDriveCircles, this.settings) != null && wasCompleted == null)
      {
        // Counters change only on the incomplete-to-complete transition, so a repeated packet for
        // an already complete service does not count it twice.
        dataService.UpdateRouteCounters(service, true);
        soundPlayer.Play("ReadCaptured.wav");
      }
          
      // Always reports the service as updated.
      return true;
    }
    #endregion
  }
}
