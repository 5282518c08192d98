/*
 * Builds a four-column table of probe readings. The constructor names the columns from localized
 * resources, and AddRow appends one row per packet, filling columns by position in that same
 * order.
 */
using View = CalvaVo.FieldSoftware.RouteReading.View;
using System.Data;
using Resources = CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
  /// <summary>
  /// The ViewModel used for QuickRead page
  /// </summary>
  public class VersaProbeQuickReadPageViewModel : DataTable
  {
    public VersaProbeQuickReadPageViewModel()
    {
      Columns.Add(Resources.SerialNumber);
      Columns.Add(Resources.Reading);
      Columns.Add(Resources.Status);
      Columns.Add(Resources.DateTime);
    }

    public void AddRow(VersaProbePacket packet)
    {
      DataRow row = NewRow();
      row[0] = packet.SerialNumber;
      row[1] = packet.Reading;
      // Status joins the two flags: tamper alone gives "T ", encoder error alone gives "EE", both
      // give "T EE" and neither gives an empty string.
      row[2] = (packet.Tamper ? "T " : "") + (packet.EncoderError ? "EE" : "");
      row[3] = packet.ReadingDateTime.ToLocalTime().ToString();
      Rows.Add(row);
    }
  }
}
