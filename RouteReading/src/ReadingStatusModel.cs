using System.Collections.Generic;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Reading Staus Model.
    /// </summary>
    public class ReadingStatusModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingStatusModel"/> class.
        /// </summary>
        /// <param name="readingStatus">The reading status.</param>
        public ReadingStatusModel(Status readingStatus)
        {
            // A null status leaves every flag false, so GetIconNames yields nothing.
            if (readingStatus != null)
            {
                // The walker dispatches the status to every Transform registered for its runtime
                // type; which overloads run for a given subtype depends on ActionTypeWalker, so
                // several Transforms may write the same flag and the last one applied wins.
                ActionTypeWalker walker = new ActionTypeWalker();
                // Registering the base Status handler means NoUsage and the tamper split are set
                // for every status kind the walker matches to Status.
                walker.Add<Status>(this.Transform);
                walker.Add<CeStatus>(this.Transform);
                walker.Add<MeStatus>(this.Transform);
                walker.Add<ADEStatus>(this.Transform);
                walker.Add<RTRStatus>(this.Transform);
                walker.Add<GasStatus>(this.Transform);
                walker.Add<ELCDStatus>(this.Transform);
                walker.Add<ELCDExtendedStatus>(this.Transform);

                // All flags are fixed here; the setters are private, so the model never changes
                // after construction.
                walker.Apply(readingStatus);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is covel removal.
        /// </summary>
        /// <value><c>true</c> if covel removal; otherwise, <c>false</c>.</value>
        public bool CoverRemoval { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder empty pipe.
        /// </summary>
        /// <value><c>true</c> if encoder empty pipe; otherwise, <c>false</c>.</value>
        public bool EncoderEmptyPipe { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder error.
        /// </summary>
        /// <value><c>true</c> if encoder error; otherwise, <c>false</c>.</value>
        public bool EncoderError { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder low battery.
        /// </summary>
        /// <value><c>true</c> if encoder low battery; otherwise, <c>false</c>.</value>
        public bool EncoderLowBattery { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder low temperature.
        /// </summary>
        /// <value><c>true</c> if encoder low temperature; otherwise, <c>false</c>.</value>
        public bool EncoderLowTemperature { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder programmed.
        /// </summary>
        /// <value><c>true</c> if encoder programmed; otherwise, <c>false</c>.</value>
        public bool EncoderProgrammed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder removal.
        /// </summary>
        /// <value><c>true</c> if encoder removal; otherwise, <c>false</c>.</value>
        public bool EncoderRemoval { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder sensor error.
        /// </summary>
        /// <value><c>true</c> if encoder sensor error; otherwise, <c>false</c>.</value>
        public bool EncoderSensorError { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is encoder temperature.
        /// </summary>
        /// <value><c>true</c> if encoder temperature; otherwise, <c>false</c>.</value>
        public bool EncoderTemperature { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is endpoint programmed.
        /// </summary>
        /// <value><c>true</c> if endpoint programmed; otherwise, <c>false</c>.</value>
        public bool EndpointProgrammed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is endpoint low battery.
        /// </summary>
        /// <value><c>true</c> if endpoint low battery; otherwise, <c>false</c>.</value>
        public bool EndpointLowBattery { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is endpoint tamper.
        /// </summary>
        /// <value><c>true</c> if endpoint tamper; otherwise, <c>false</c>.</value>
        public bool EndpointTamper { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is leak.
        /// </summary>
        /// <value><c>true</c> if leak; otherwise, <c>false</c>.</value>
        public bool Leak { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is magnetic tamper.
        /// </summary>
        /// <value><c>true</c> if magnetic tamper; otherwise, <c>false</c>.</value>
        public bool MagneticTamper { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is no usage.
        /// </summary>
        /// <value><c>true</c> if no usage; otherwise, <c>false</c>.</value>
        public bool NoUsage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ReadingStatusModel"/> is reverse flow.
        /// </summary>
        /// <value><c>true</c> if reverse flow; otherwise, <c>false</c>.</value>
        public bool ReverseFlow { get; private set; }

        /// <summary>
        /// Gets the icon names.
        /// </summary>
        /// <returns>IEnumerable&lt;string&gt;.</returns>
        public IEnumerable<string> GetIconNames()
        {
            // The yield order sets the on-screen icon order; the file names must match image
            // resources, and any reordering changes what the reader sees first.
            if (CoverRemoval)
            {
                yield return "CoverRemoval.png";
            }
            
            if (EndpointTamper)
            {
                yield return "EndpointTamper.png";
            }

            if (MagneticTamper)
            {
                yield return "MagneticTamper.png";
            }

            if (EncoderSensorError)
            {
                yield return "SensorError.png";
            }
            
            if (EncoderRemoval)
            {
                yield return "EncoderRemoval.png";
            }

            if (EncoderEmptyPipe)
            {
                yield return "EncoderEmptyPipe.png";
            }

            if (EncoderError)
            {
                yield return "EncoderError.png";
            }

            if (EndpointLowBattery)
            {
                yield return "EndpointLowBattery.png";
            }
            
            if (EncoderLowBattery)
            {
                yield return "EncoderLowBattery.png";
            }
            
            if (Leak)
            {
                yield return "Leak.png";
            }
            
            if (NoUsage)
            {
                yield return "NoUsage.png";
            }

            if (EndpointProgrammed)
            {
                yield return "EndpointProgrammed.png";
            }
            
            if (EncoderProgrammed)
            {
                yield return "EncoderProgrammed.png";
            }
            
            if (ReverseFlow)
            {
                yield return "ReverseFlow.png";
            }
            
            if (EncoderTemperature)
            {
                yield return "EncoderTemperature.png";
            }

            if (EncoderLowTemperature)
            {
                yield return "EncoderLowTemperature.png";
            }
        }

        /// <summary>
        /// Transforms the specified status.
        /// </summary>
        /// <param name="status">The status.</param>
        private void Transform(Status status)
        {
            // Tamper goes to exactly one of two flags by endpoint type, so the other flag stays
            // false.
            NoUsage = status.NoUsage;

            // An EndpointType cast to -1 is treated like Ce, so its tamper shows as magnetic
            // rather than endpoint tamper.
            if (status.EndpointType == EndpointType.Ce || (int)status.EndpointType == -1)
            {
                MagneticTamper = status.Tamper;
            }
            else
            {
                EndpointTamper = status.Tamper;
            }
        }

        /// <summary>
        /// Transforms the specified ME status.
        /// </summary>
        /// <param name="status">The ME status.</param>
        private void Transform(MeStatus status)
        {
            EndpointProgrammed = status.Programmed;
            EndpointLowBattery = status.LowBattery;
        }

        /// <summary>
        /// Transforms the specified Ce status.
        /// </summary>
        /// <param name="status">The Ce status.</param>
        private void Transform(CeStatus status)
        {
            Leak = status.Leak;
            ReverseFlow = status.ReverseFlow;
            EncoderError = status.EncoderError;
        }

        /// <summary>
        /// Transforms the specified ADE status.
        /// </summary>
        /// <param name="status">The ADE status.</param>
        private void Transform(ADEStatus status)
        {
            Leak = status.Leak;
            ReverseFlow = status.ReverseFlow;
            EncoderError = status.EncoderError;
        }

        /// <summary>
        /// Transforms the specified RTR status.
        /// </summary>
        /// <param name="status">The RTR status.</param>
        private void Transform(RTRStatus status)
        {
            Leak = status.Leak;
        }

        /// <summary>
        /// Transforms the specified gas status.
        /// </summary>
        /// <param name="status">The gas status.</param>
        private void Transform(GasStatus status)
        {
            // CoveralRemoval is the source's own spelling and maps onto CoverRemoval.
            CoverRemoval = status.CoveralRemoval;
            ReverseFlow = status.ReverseFlow;
        }

        /// <summary>
        /// Transforms the specified ELCD status.
        /// </summary>
        /// <param name="status">The ELCD status.</param>
        private void Transform(ELCDStatus status)
        {
            Leak = status.Leak;
            ReverseFlow = status.ReverseFlow;
            // ELCD reports the encoder fault as BadEncoder; it shares the EncoderError flag with
            // Ce and ADE statuses, and if both overloads run on one status, the later assignment
            // decides the value.
            EncoderError = status.BadEncoder;
        }

        /// <summary>
        /// Transforms the specified extended status.
        /// </summary>
        /// <param name="status">The extended status.</param>
        private void Transform(ELCDExtendedStatus status)
        {
            // The end-of-life bit is shown as an encoder low battery icon.
            EncoderLowBattery = status.EncoderEndOfLife;            
            EncoderProgrammed = status.EncoderProgrammed;
            EncoderError = status.BadEncoder;
            
            // The same three extended bits mean different things by meter type: for the listed
            // Accubar sizes they are read as empty pipe, sensor error and low temperature; for
            // every other type as removal, magnetic tamper and temperature. A new Accubar size
            // must be added to this list, or its bits will raise the wrong icons.
            switch (status.MeterSizeAndType)
            {
                case MeterSizeAndType.ELCD_1IPF_Accubar:
                case MeterSizeAndType.ELCD_1_75IPF_Accubar:
                case MeterSizeAndType.ELCD_2IPF_Accubar:
                case MeterSizeAndType.ELCD_3IPF_Accubar:
                case MeterSizeAndType.ELCD_4IPF_Accubar:
                    EncoderEmptyPipe = status.EncoderRemoval;
                    EncoderSensorError = status.EncoderTamper;
                    EncoderLowTemperature = status.EncoderTemperature;
                    break;
                default:
                    EncoderRemoval = status.EncoderRemoval;
                    // This can set MagneticTamper true on its own, alongside the base Status
                    // tamper mapping.
                    MagneticTamper = status.EncoderTamper;
                    EncoderTemperature = status.EncoderTemperature;
                    break;
            }
        }
    }
}
