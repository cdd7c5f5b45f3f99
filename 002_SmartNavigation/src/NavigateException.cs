/*
 * Exception that Navigate throws when its lambda is not a call to an instance method.
 */
using System.Runtime.InteropServices;

namespace SmartNavigation
{
    public class NavigateException : ExternalException
    {
        public NavigateException(string message)
            : base(message)
        {
        }
    }
}
