/*
 * A presenter that asks the factory for device managers by name and then hands itself to
 * manager.Execute as the command object.
 */
using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public class ExamplePresnter
    {
        public ExamplePresnter(IDeviceManager manager, Func<string, IDeviceManager> factory)
        {
            factory("OrionRepeater");
            factory("IR Head");

            manager.Execute(this);
        }

        public void Execute(IOrionRepeater coms)
        {

        }
    }
}
