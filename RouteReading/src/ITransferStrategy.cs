using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Transfer Strategy.
    /// </summary>
    public interface ITransferStrategy
    {
        /// <summary>
        /// Cleans up.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Executes the specified reporter.
        /// </summary>
        /// <param name="reporter">The reporter.</param>
        /// <param name="errorAggregator">The error aggregator.</param>
        void Execute(IProgressReporter reporter, IList<Error> errorAggregator);

        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        TransferSummary GetSummary();
    }
}
