/*
 * Contract for a firmware updater: Update is given a state, a progress reporter and a list that
 * collects errors, and callers can set Canceled.
 */
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{

    public interface IEndpointUpdater
    {
        bool Canceled { get; set; }
        void Update(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors);
    }
}
