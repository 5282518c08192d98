using System;
using System.Data;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// The probe's readings as they arrive, a row each; Save and Reset.
    /// </summary>
    public class VersaProbeQuickReadView : BaseUserControl, IVersaProbeQuickReadPage
    {
        private readonly DataGrid readings = new DataGrid { Dock = DockStyle.Fill, ReadOnly = true, CaptionVisible = false };
        private readonly Button btnSave = new Button { Width = 100 };
        private readonly Button btnClear = new Button { Width = 100 };

        public VersaProbeQuickReadView()
        {
            btnSave.Text = Resources.Save;
            btnClear.Text = Resources.Reset;
            var keys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            keys.Controls.AddRange(new Control[] { btnSave, btnClear });
            Controls.Add(readings);
            Controls.Add(keys);
        }

        public bool WaitCursor
        {
            set { InvokeIfRequired(() => Cursor = value ? Cursors.WaitCursor : Cursors.Default); }
        }

        public object GridDataSource
        {
            set
            {
                // Mono's grid edits its first cell when it gets the focus, and with no rows (a
                // read-only grid has no new row) it fails unless the list offers no new row.
                InvokeIfRequired(() =>
                {
                    ((DataTable)value).DefaultView.AllowNew = false;
                    readings.DataSource = value;
                });
            }
        }

        public event EventHandler Save { add { btnSave.Click += value; } remove { btnSave.Click -= value; } }
        public event EventHandler Clear { add { btnClear.Click += value; } remove { btnClear.Click -= value; } }
    }
}
