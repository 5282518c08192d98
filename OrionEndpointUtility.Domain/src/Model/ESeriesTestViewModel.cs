/*
 * View model for a test screen that holds a status message, its color and whether start is
 * enabled. Each setter goes through Set with the property name, so bound views are notified.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Shell.Model;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model {
  public class ESeriesTestViewModel : SynchronizedBaseEntity {
    #region Fields
    private string message;
    private Color messageColor;
    private bool startEnabled;
    #endregion

    /// <summary>
    /// Starts with the normal text color and with start enabled.
    /// </summary>
    public ESeriesTestViewModel() {
      messageColor = SystemColors.ControlText;
      startEnabled = true;
    }

    #region Properties
    public String Message {
      get { return message; }
      set {
        Set(ref message, value, "Message");
      }
    }
    public Color MessageColor {
      get { return messageColor; }
      set {
        Set(ref messageColor, value, "MessageColor");
      }
    }
    public Boolean StartEnabled {
      get { return startEnabled; }
      set {
        Set(ref startEnabled, value, "StartEnabled");
      }
    }
    #endregion
  }
}
