/*
 * A command type whose Serial value is settable only inside the class, with an Execute entry point
 * that takes an IOrionRepeater.
 */
namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public class ExampleCommand
    {
        public object Serial { get; private set; }
        public void Execute(IOrionRepeater com)
        {

        }
    }
}
