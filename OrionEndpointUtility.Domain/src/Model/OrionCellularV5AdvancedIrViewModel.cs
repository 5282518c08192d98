namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System;
    using System.Text;

    /// <summary>
    /// The view model for LTE advanced actions and values controls.
    /// </summary>
    public class OrionCellularV5AdvancedIrViewModel : SynchronizedBaseEntity
    {
        /// <summary>
        /// Only registerTypeIsRtr is stored; RegisterTypeIsEncoder is always its inverse, so the
        /// two register-type properties can never both be true.
        /// </summary>
        private string title;
        private string firmware;
        private DateTime dateTimeValue;
        private bool registerTypeIsRtr;
        private bool actionsEnabled;
        private bool registerTypeVisible;

        /// <summary>
        /// Gets or sets a value indicating whether actions are enabled.
        /// </summary>
        public bool ActionsEnabled
        {
            get
            {
                return this.actionsEnabled;
            }
            set
            {
                this.Set(ref this.actionsEnabled, value, "ActionsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the datetime value.
        /// </summary>
        public DateTime DateTimeValue
        {
            get
            {
                // The stored value is returned converted with ToLocalTime, so a Utc or Unspecified
                // value set here reads back shifted to local time, while a Local value reads back
                // unchanged.
                return this.dateTimeValue.ToLocalTime();
            }
            set
            {
                this.Set(ref this.dateTimeValue, value, "DateTimeValue");
            }
        }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return this.firmware;
            }
            set
            {
                this.Set(ref this.firmware, value, "FirmwareVersion");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the register type is rtr.
        /// </summary>
        public bool RegisterTypeIsRtr
        {
            get
            {
                return this.registerTypeIsRtr;
            }
            set
            {
                this.Set(ref this.registerTypeIsRtr, value, "RegisterTypeIsRtr");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the register type is an Encoder.
        /// </summary>
        public bool RegisterTypeIsEncoder
        {
            get
            {
                // Derived from the same field as RegisterTypeIsRtr: setting either property
                // changes what both return.
                return !this.registerTypeIsRtr;
            }
            set
            {
                // The negated value is written into the shared field, and the change is raised
                // under this property's name only, so a binding to RegisterTypeIsRtr is not told
                // about it.
                this.Set(ref this.registerTypeIsRtr, !value, "RegisterTypeIsEncoder");
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.Set(ref this.title, value, "Title");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the register type field is visible.
        /// </summary>
        public bool RegisterTypeVisible
        {
            get
            {
                return this.registerTypeVisible;
            }
            set
            {
                this.Set(ref this.registerTypeVisible, value, "RegisterTypeVisible");
            }
        }
    }
}
