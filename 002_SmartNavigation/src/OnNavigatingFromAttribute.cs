/*
 * Marks the data context method that runs when its page is navigated away from.
 */
using System;

namespace SmartNavigation
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class OnNavigatingFromAttribute : Attribute
    {
    }
}
