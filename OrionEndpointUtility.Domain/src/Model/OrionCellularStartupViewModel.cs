/*
 * Holds the progress of a cellular startup sequence as one StartupTaskState per step, plus a flag
 * for whether the encoder check is shown, for a view to bind to. Each stateful property passes its
 * change and its own name to the base Set helper, so those name strings must match the property
 * names exactly. The Task property marks the current step and starts at CheckingEncoder.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionCellularStartupViewModel
        : SynchronizedBaseEntity
    {

        private StartupTaskState checkingEncoder;

        private bool checkingEncoderVisible;

        private StartupTaskState refreshingData;

        private StartupTaskState registering;

        private StartupTaskState sendingData;

        private StartupTaskState startingModem;

        public OrionCellularStartupViewModel()
        {
            this.checkingEncoder = StartupTaskState.Pending;
            this.checkingEncoderVisible = true;
            this.startingModem = StartupTaskState.Pending;
            this.registering = StartupTaskState.Pending;
            this.sendingData = StartupTaskState.Pending;
            // RefreshingData is not assigned above, so it starts at the default (zero) value of
            // StartupTaskState and not explicitly at Pending.
            this.Task = StartupTask.CheckingEncoder;
        }

        public StartupTaskState CheckingEncoder
        {
            get
            {
                return this.checkingEncoder;
            }
            set
            {
                this.Set( ref this.checkingEncoder, value, "CheckingEncoder" );
            }
        }

        public bool CheckingEncoderVisible
        {
            get
            {
                return this.checkingEncoderVisible;
            }
            set
            {
                this.Set( ref this.checkingEncoderVisible, value, "CheckingEncoderVisible" );
            }
        }

        public StartupTaskState StartingModem
        {
            get
            {
                return this.startingModem;
            }
            set
            {
                this.Set( ref this.startingModem, value, "StartingModem" );
            }
        }

        public StartupTaskState Registering
        {
            get
            {
                return this.registering;
            }
            set
            {
                this.Set( ref this.registering, value, "Registering" );
            }
        }

        public StartupTaskState SendingData
        {
            get
            {
                return this.sendingData;
            }
            set
            {
                this.Set( ref this.sendingData, value, "SendingData" );
            }
        }

        public StartupTaskState RefreshingData
        {
            get
            {
                return this.refreshingData;
            }
            set
            {
                this.Set( ref this.refreshingData, value, "RefreshingData" );
            }
        }

        /// <summary>
        /// Unlike the other properties, Task is a plain auto-property with no Set call, so changing
        /// it goes through nothing in the base helper.
        /// </summary>
        public StartupTask Task { get; set; }

    }
}
