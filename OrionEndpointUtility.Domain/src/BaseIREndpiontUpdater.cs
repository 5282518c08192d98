/*
 * Runs an update as an ordered list of step delegates that derived classes add to Steps. Update
 * calls them in turn, and because Enumerable.All stops at the first false, a step returning false
 * ends the run. Steps report problems through the shared errors list rather than by throwing. The
 * reporter given to Update is kept only during the run, so setting Canceled also reaches it.
 * SuppressTimeout gives steps a retry helper that turns thrown exceptions into warnings and a
 * final error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class BaseIREndpiontUpdater : IEndpointUpdater
    {
        public BaseIREndpiontUpdater()
        {
            Steps = new List<Func<FirmwareUpdateState, IProgressReporter, IList<Error>, bool>>();
        }

        protected List<Func<FirmwareUpdateState, IProgressReporter, IList<Error>, bool>> Steps { get; private set; }

        protected void SuppressTimeoutTwice(IProgressReporter reporter, IList<Error> errors, string warningMessage, string errorMessage, Action action)
        {
            SuppressTimeout(reporter, errors, warningMessage, errorMessage, action, 2);
        }

        /// <summary>
        /// Calls action up to times attempts and swallows any exception. Each retry after the first
        /// adds warningMessage, and if no attempt succeeds, errorMessage is added. With times 2 and
        /// both attempts throwing, errors gains one warning and then one error. With times 0 or
        /// less, the action never runs and only the error is added.
        /// </summary>
        protected void SuppressTimeout(IProgressReporter reporter, IList<Error> errors, string warningMessage, string errorMessage, Action action, int times)
        {
            bool suppressed = false;
            bool first = true;

            while (times > 0 && !suppressed)
            {
                if (first)
                    first = false;
                else
                    errors.Add(new Error(ErrorType.Warning, warningMessage));

                try
                {
                    action();
                    suppressed = true;
                }
                catch
                {
                    // Ignore exceptions at this level.
                }

                times--;
            }

            if (!suppressed)
                errors.Add(new Error(ErrorType.Error, errorMessage));
        }

        private bool cancled;
        private IProgressReporter reporter;

        public bool Canceled
        {
            get
            {
                return cancled;
            }

            set
            {
                cancled = value;

                if (reporter != null)
                    reporter.Canceled = value;
            }
        }

        public void Update(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            this.reporter = reporter;

            Canceled = false;
            reporter.Canceled = false;

            Steps.All(item => item(state, reporter, errors));
            this.reporter = null;
        }
    }
}
