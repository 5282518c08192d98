using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// Runs a command object against a device: calls the command's public Execute method whose one
    /// parameter accepts the given type, e.g. Execute(IOrionRepeater).
    /// </summary>
    public class CommandExecutor
    {
        /// <summary>
        /// Exceptions thrown by the command reach the caller unwrapped.
        /// </summary>
        public void ExecuteCommand(object command, KeyValuePair<Type, object> argument)
        {
            var method = command.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Execute" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(argument.Key));
            if (method == null)
                throw new ArgumentException(command.GetType().Name + " has no Execute(" + argument.Key.Name + ")");
            try
            {
                method.Invoke(command, new[] { argument.Value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
