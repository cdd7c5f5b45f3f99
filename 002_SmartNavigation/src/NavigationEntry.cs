/*
 * Data for one recorded method call: the target type name, the method name and typed argument
 * values. It is stored as JSON so the call can be replayed when its page is reached.
 */
using System;

namespace SmartNavigation
{
    public class NavigationEntry
    {
        public string Id { get; set; }
        public string AssemblyQualifiedName { get; set; }
        public string MethodName { get; set; }
        public MethodCallArgument[] Arguments { get; set; }
    }

    public class MethodCallArgument
    {
        public Type Type { get; set; }
        public object Value { get; set; }
    }
}
