/*
 * Wraps a delegate so it can be passed around and later run against a suspended communications
 * object supplied by the caller.
 */
using System;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
  public class IRCommand
  {
    private Action<ISuspendedCommunications> executeAction;

    public IRCommand(Action<ISuspendedCommunications> executeAction)
    {
        this.executeAction = executeAction;
    }

    public void Execute(ISuspendedCommunications coms)
    {
        executeAction(coms);
    }
  }
}
