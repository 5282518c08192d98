/*
 * Pairs a transfer strategy with its summary for display. Both are fixed at construction, while
 * Executing stays publicly writable for callers to change later.
 */
using CalvaVo.FieldSoftware.RouteReading;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class TransferSummaryViewModel
    {
        public TransferSummaryViewModel(ITransferStrategy transferStrategy, TransferSummary summary)
        {
            TransferStrategy = transferStrategy;
            Summary = summary;
        }

        public ITransferStrategy TransferStrategy { get; private set; }

        public TransferSummary Summary { get; private set; }
        public bool Executing { get; set; }
    }
}
