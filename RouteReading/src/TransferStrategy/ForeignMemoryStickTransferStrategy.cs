using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    /// <summary>
    /// ForeignMemoryStickTransferStrategy.
    /// </summary>
    public class ForeignMemoryStickTransferStrategy : ILoadStrategy, IUnloadStrategy
    {
        /// <summary>
        /// The strategy.
        /// </summary>
        private ITransferStrategy strategy;

        /// <summary>
        /// The text dialog displayer.
        /// </summary>
        private ITextDialogDisplayer textDialogDisplayer;

        /// <summary>
        /// The caption.
        /// </summary>
        private string caption;

        /// <summary>
        /// The message.
        /// </summary>
        private string message;

        /// <summary>
        /// Initializes a new instance of the ForeignMemoryStickTransferStrategy class.
        /// </summary>
        /// <param name="strategy">The strategy.</param>
        /// <param name="textDialogDisplayer">The text dialog displayer.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="message">The message.</param>
        public ForeignMemoryStickTransferStrategy(ITransferStrategy strategy, ITextDialogDisplayer textDialogDisplayer, string caption, string message)
        {
            this.strategy = strategy;
            this.textDialogDisplayer = textDialogDisplayer;
            this.caption = caption;
            this.message = message;
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public void CleanUp()
        {
            // Clean-up is always passed through, even when Execute was declined.
            this.strategy.CleanUp();
        }

        /// <summary>
        /// Execute this instance.
        /// </summary>
        /// <param name="reporter">The reporter.</param>
        /// <param name="errorAggregator">The error aggregator.</param>
        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            // The wrapped transfer runs only when the user answers Yes; on No nothing is
            // transferred and errorAggregator is left untouched.
            if (this.textDialogDisplayer.Show(this.message, this.caption, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                this.strategy.Execute(reporter, errorAggregator);
            }
        }

        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        public TransferSummary GetSummary()
        {
            var result = this.strategy.GetSummary();
            // The summary of the wrapped strategy is returned with its colour forced to gray, so a
            // foreign stick is set apart from a normal transfer.
            result.SelectionColor = System.Drawing.Color.Gray;
            return result;
        }
    }
}
