/*
 * Application exception that carries only a message, with no extra fields.
 */
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class IRDetectionException : ApplicationException
    {
        public IRDetectionException(string message)
            : base(message)
        {
        }
    }
}
