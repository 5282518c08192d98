/*
 * Disposable shell module contract with calls to identify a memory stick and to suspend or resume
 * the module.
 */
using System;
using CalvaVo.FieldSoftware.Shell;

namespace CalvaVo.FieldSoftware.RouteReading.Services
{
    public interface IMemoryStickWatcher : IDisposable, IModule
    {
        void IdentifyMemoryStick();
        void Resume();
        void Suspend();
    }
}
