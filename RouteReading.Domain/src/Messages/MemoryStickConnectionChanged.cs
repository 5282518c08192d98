/*
 * Empty message whose type alone signals a memory stick connection change; it carries no data.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Messages
{
    public class MemoryStickConnectionChanged
    {
        public MemoryStickConnectionChanged()
        {
        }
    }
}
