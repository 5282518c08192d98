/*
 * Provides extension methods on Status for clearing flags and for short text labels. A static
 * walker, built once, maps RTRStatus to clearing Tamper and GasStatus to clearing Tamper and
 * CoveralRemoval, and Clear hands a status to it. FormatShortStatus turns indicators into letter
 * codes, and ToShortName turns an endpoint type into a short model name; neither changes the
 * status.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	using System.Linq;
	using Orion;


	public static class StatusExtensions
	{
		private static ActionTypeWalker clearStatusWalker;


		static StatusExtensions()
		{
			clearStatusWalker = new ActionTypeWalker();
			// For an RTR status only the tamper flag is cleared.
			clearStatusWalker.Add<RTRStatus>(status => status.Tamper = false);
			clearStatusWalker.Add<GasStatus>(status =>
				{
					status.Tamper = false;
					status.CoveralRemoval = false;
				});
		}


		public static void Clear(this Status status)
		{
			// Delegates to the walker built in the static constructor, so the type-specific
			// actions decide what is cleared.
			clearStatusWalker.Apply(status);
		}

		/// <summary>
		/// Formats this instance as a short string of letter indicators (i.e. T LB)
		/// </summary>
		public static string FormatShortStatus(this Status status)
		{
		    // Codes are added in a fixed order regardless of indicator order; for example Tamper
		    // plus LowBattery gives "T LB".
		    var flags = new System.Collections.Generic.List<string>();
            // The indicators are searched once per code, up to eight passes.
            var indicators = status.GetIndicators();
            if (indicators.Any(item => item == StatusIndicator.Tamper))
            {
                flags.Add("T");
            }

            if (indicators.Any(item => item == StatusIndicator.EndpointError))
            {
                flags.Add("EE");
            }

            if (indicators.Any(item => item == StatusIndicator.ReverseRotation))
            {
                flags.Add("REV");
            }

            if (indicators.Any(item => item == StatusIndicator.CoverRemoval))
            {
                flags.Add("CR");
            }

            if (indicators.Any(item => item == StatusIndicator.NoUsage))
            {
                flags.Add("NU");
            }

            if (indicators.Any(item => item == StatusIndicator.LowBattery))
            {
                flags.Add("LB");
            }
            if (indicators.Any(item => item == StatusIndicator.LeakDetected))
            {
                flags.Add("LK");
            }
            if (indicators.Any(item => item == StatusIndicator.LcdPowerReady))
            {
                flags.Add("P");
            }
            var meterStatus = status as ELCDStatus;
            // The "DA" code applies only to an ELCDStatus whose EncoderError equals true; any
            // other status type never gets it.
            if ((meterStatus != null) && (meterStatus.EncoderError == true))
            {
                flags.Add("DA");
            }

            return flags.DelimitStrings(" ");
		}

		/// <summary>
		/// Formats a status as a short string based on endpoint type
		/// </summary>
		public static string ToShortName(this Status status, uint serialNumber)
		{
			switch (status.EndpointType)
			{
				case EndpointType.WWM: return "WWM";
				case EndpointType.Gas: return "Gas";

				case EndpointType.RTR:
					// The serial number only matters for RTR: 100000000 yields "NUP", while
					// 99999999 yields "RTR".
					return serialNumber > 99999999 ? "NUP" : "RTR";

				case EndpointType.ENCT3: return "ENC";
				case EndpointType.GasIAttachment: return "Gas-I";
				case EndpointType.ELCD: return "ELCD";
				case EndpointType.Permanent:
				case EndpointType.PermanentT4: return "Perma";
				case EndpointType.GasRAttachment: return "Gas-R";
				case EndpointType.Magnetic: return "Mag";
				case EndpointType.Coil700D: return "C700D";
				case EndpointType.HighResolutionEncoder: return "HRE";
				case EndpointType.Valve: return "Valve";
				case EndpointType.RTRDiagnostic: return "RTR-D";
				case EndpointType.ENCTDiagnostic: return "ENC-D";
				case EndpointType.ELCDTDiagnostic: return "ELCD-D";
				case EndpointType.GasRAttachmentDiagnostic: return "Gas-RD";
				case EndpointType.MagneticDiagnostic: return "Mag-D";
				case EndpointType.Coil700DDiagnostic: return "C700D-D";
				case EndpointType.HighResolutionEncoderDiagnostic: return "HRE-D";
                // Shares the label "Gas-R" with GasRAttachment, so the two types cannot be told
                // apart by this text.
                case EndpointType.GasITAttachmentR: return "Gas-R";
                case EndpointType.WaterR: return "WTR-R";
                case EndpointType.PermanentR: return "Perma-R";

                // Any endpoint type not listed here yields "UNK".
                default: return "UNK";
			}
		}
	}
}
