/*
 * Holds what is shown for one transfer strategy option: its name, text, icon, availability,
 * highlight colour, and an Updated callback.
 */
using System;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public class TransferSummary
    {
        #region Constructors

        public TransferSummary()
        {
            // Default highlight colour is RGB 20, 121, 200. Callers can replace it.
            SelectionColor = Color.FromArgb(20, 121, 200);
        }

        #endregion Constructors

        #region Properties

        public string StrategyName { get; set; }

        public string Text { get; set; }

        public string IconName { get; set; }

        public bool IsAvailable { get; set; }

        public Color SelectionColor { get; set; }

        public Action Updated { get; set; }

        #endregion Properties
    }
}
