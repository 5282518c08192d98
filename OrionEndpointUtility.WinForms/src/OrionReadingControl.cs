namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;

    public partial class OrionReadingControl : BaseUserControl
    {
        #region Fields
        /// <summary>
        /// The identifier used when managing the raw reading changed event.
        /// </summary>
        private const string rawReadingChangedKey = "OrionReadingControl.RawReadingChanged";

        /// <summary>
        /// Holds the pressure factor used in scaling the data to be displayed.
        /// </summary>
        private decimal pressureFactor;

        /// <summary>
        /// Holds the computed read.
        /// </summary>
        private decimal computedRead;

        /// <summary>
        /// Holds the read-only mode.
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Holds the input background color.
        /// </summary>
        private Color inputBackColor;

        /// <summary>
        /// Holds the sub count horizontal position.
        /// </summary>
        private int subCountXPosition;

        /// <summary>
        /// Holds the sub count vertical position.
        /// </summary>
        private int subCountYPosition;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OrionReadingControl"/> class.
        /// </summary>
        public OrionReadingControl()
        {
            Graphics g;
            this.InitializeComponent();
            // A factor of 1 shows the raw reading unscaled until a pressure factor is assigned.
            this.pressureFactor = 1.0M;
            this.inputBackColor = SystemColors.Window;
            g = this.CreateGraphics();
            // Sub-count offsets are scaled from 96-DPI design units through the graphics object so
            // they line up on higher-DPI screens.
            this.subCountXPosition = g.Scale(88);
            this.subCountYPosition = g.Scale(3);
            this.AddKeyHandler(KeyHandlerType.Deleting, () =>
            {
                if (!this.ReadOnly && this.Focused)
                {
                    // Backspace, Delete or Clear empties the whole reading at once; setting
                    // RawReading to null leaves both boxes blank and suppresses TextChanged, so
                    // the change event is raised by hand.
                    this.RawReading = null;
                    this.Events.CallEvent(OrionReadingControl.rawReadingChangedKey, this, EventArgs.Empty);
                }

                // Returning false leaves the key to any later handling.
                return false;
            }, (char)Keys.Back, (char)Keys.Delete, (char)Keys.Clear);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether a component is the current active form.
        /// </summary>
        /// <value>True if the user control has the focus, otherwise false.</value>
        public override bool Focused
        {
            get
            {
                // The control counts as focused when either inner text box has focus, which the
                // delete key handler relies on.
                return this.txtReading.Focused || this.txtSubCounts.Focused;
            }
        }

        /// <summary>
        /// Gets or sets the input background color.
        /// </summary>
        /// <value>The color to make the background for input fields.</value>
        public Color InputBackColor
        {
            get
            {
                return this.inputBackColor;
            }

            set
            {
                this.inputBackColor = value;

                // In read-only mode the boxes take the parent color, so the new input color is
                // only stored for later.
                if (!this.isReadOnly)
                {
                    this.txtReading.BackColor = value;
                    this.txtSubCounts.BackColor = value;
                }
            }
        }

        /// <summary>
        /// Gets the parent color.
        /// </summary>
        /// <value>The parent color.</value>
        private Color ParentColor
        {
            get
            {
                return this.Parent == null ? SystemColors.Window : this.Parent.BackColor;
            }
        }

        /// <summary>
        /// Gets or sets the pressure factor.
        /// </summary>
        /// <value>The pressure factor to apply to the reading and sub counts.</value>
        public decimal PressureFactor
        {
            get
            {
                return this.pressureFactor;
            }

            set
            {
                // The unscaled reading is captured before the factor changes so the display can be
                // recomputed from it; reading it afterwards would divide by the new factor.
                decimal? rawReading = this.AccurateRawReading;
                this.pressureFactor = value;
                this.UpdateDisplay(rawReading);
            }
        }

        /// <summary>
        /// Gets or sets the number of allowed digits.
        /// </summary>
        /// <value>The number of allowed digits.</value>
        public int ReadDigitsAllowed
        {
            get
            {
                return this.txtReading.MaxLength;
            }

            set
            {
                this.txtReading.MaxLength = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw reading.
        /// </summary>
        /// <value>The raw reading.</value>
        public uint? RawReading
        {
            get
            {
                uint? r = this.txtReading.Text.ToUInt32();
                uint? sc = this.txtSubCounts.Text.ToUInt32();

                if (!r.HasValue)
                {
                    return null;
                }

                // The raw value is computedRead divided by the factor and truncated; for example,
                // a computed read of 1234 with factor 1.5 gives 822.
                return (uint)(this.computedRead / this.pressureFactor);
            }

            set
            {
                this.UpdateDisplay(value == null ? (decimal?)null : (decimal)value.Value);
            }
        }

        /// <summary>
        /// Gets the accurate raw reading from the control.
        /// </summary>
        /// <value>The accurate raw reading from the control without rounding.</value>
        private decimal? AccurateRawReading
        {
            get
            {
                uint? r = this.txtReading.Text.ToUInt32();
                uint? sc = this.txtSubCounts.Text.ToUInt32();

                if (!r.HasValue)
                {
                    return null;
                }

                return this.computedRead / this.pressureFactor;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating read-only mode.
        /// </summary>
        /// <value>True if read-only mode is active, otherwise false.</value>
        public bool ReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.isReadOnly = value;
                this.txtReading.ReadOnly = value;
                this.txtReading.BorderStyle = value ? BorderStyle.None : BorderStyle.FixedSingle;
                this.txtReading.BackColor = value ? this.ParentColor : this.inputBackColor;
                this.txtReading.TabStop = !value;
                // The sub-count box stays read-only and borderless whatever the value, so only the
                // main reading is ever editable.
                this.txtSubCounts.ReadOnly = true;
                this.txtSubCounts.BorderStyle = BorderStyle.None;
                this.txtSubCounts.BackColor = this.ParentColor;
                this.txtSubCounts.TabStop = false;
                // With borders removed in read-only mode the sub-count box moves up to y 0 so its
                // text lines up with the reading.
                this.txtSubCounts.Location = new Point(this.subCountXPosition, value ? 0 : this.subCountYPosition);
            }
        }

        /// <summary>
        /// Gets or sets the number of sub count digits.
        /// </summary>
        /// <value>The number of sub count digits.</value>
        public int SubCountDigits
        {
            get
            {
                return this.txtSubCounts.MaxLength;
            }

            set
            {
                // The reading is captured before MaxLength changes, because the split between
                // reading and sub-count digits depends on it.
                decimal? rawReading = this.AccurateRawReading;
                this.txtSubCounts.MaxLength = value;
                this.UpdateDisplay(rawReading);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Occurs when the raw reading has changed.
        /// </summary>
        public event EventHandler RawReadingChanged
        {
            add { this.Events.AddHandler(OrionReadingControl.rawReadingChangedKey, value); }
            remove { this.Events.RemoveHandler(OrionReadingControl.rawReadingChangedKey, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates the displayed text to the matching value.
        /// </summary>
        /// <param name="rawValue">The raw value stored in the endpoint.</param>
        private void UpdateDisplay(decimal? rawValue)
        {
            // Handlers are detached while the text is rewritten so that setting the text does not
            // recompute computedRead or raise RawReadingChanged.
            this.txtReading.TextChanged -= new EventHandler(this.OnTextChanged);
            this.txtSubCounts.TextChanged -= new EventHandler(this.OnTextChanged);
            string readingText = string.Empty;
            string subCountsText = string.Empty;
            this.txtSubCounts.Visible = this.SubCountDigits > 0;

            if (rawValue.HasValue)
            {
                // The stored value is scaled by the pressure factor, then truncated, and the low
                // digits go to the sub-count box. With raw 12345, factor 1 and two sub-count
                // digits, the reading shows 123 and the sub-counts show 45.
                this.computedRead = rawValue.Value * this.pressureFactor;
                uint roundedRead = (uint)this.computedRead;

                if (this.SubCountDigits > 0)
                {
                    uint factor = (uint)Math.Pow(10, this.SubCountDigits);
                    // Sub-counts are zero-padded to their full width, so 5 with two digits shows
                    // as 05.
                    subCountsText = (roundedRead % factor).ToString().PadLeft(this.SubCountDigits, '0');
                    roundedRead /= factor;
                }

                readingText = roundedRead.ToString();
            }

            // A null value leaves both boxes empty and keeps the previous computedRead.
            this.txtReading.Text = readingText;
            this.txtSubCounts.Text = subCountsText;
            this.txtReading.TextChanged += new EventHandler(this.OnTextChanged);
            this.txtSubCounts.TextChanged += new EventHandler(this.OnTextChanged);
        }

        /// <summary>
        /// Occurs when a key is pressed.
        /// </summary>
        /// <param name="sender">The event originator.</param>
        /// <param name="e">Contains the event data.</param>
        private void OnlyAllowDigits(object sender, KeyPressEventArgs e)
        {
            // Enter is swallowed so the multiline reading box never takes a line break.
            e.Handled = e.KeyChar == 13 || e.KeyChar == (char)Keys.Enter;

            if (!char.IsControl(e.KeyChar))
            {
                // Any printable non-digit is rejected; control keys other than Enter pass through.
                e.Handled = !char.IsDigit(e.KeyChar);
            }
        }

        /// <summary>
        /// Occurs when the text value has changed.
        /// </summary>
        /// <param name="sender">The event originator.</param>
        /// <param name="e">Contains the event data.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            uint? reading = this.txtReading.Text.ToUInt32();
            uint? subCounts = this.txtSubCounts.Text.ToUInt32();

            if (this.SubCountDigits != 0)
            {
                // The reading is shifted left by the sub-count width before the sub-counts are
                // added, so 123 and 45 with two digits combine to 12345.
                reading = reading * (uint)Math.Pow(10, this.SubCountDigits);
            }

            // An empty box counts as zero here, so computedRead is zero when both boxes are blank.
            this.computedRead = reading.GetValueOrDefault() + subCounts.GetValueOrDefault();
            this.Events.CallEvent(OrionReadingControl.rawReadingChangedKey, sender, e);
        }
        #endregion
    }
}
