/*
 * Marks the data context method that runs after navigation to its page.
 */
using System;

namespace SmartNavigation
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class OnNavigatedToAttribute : Attribute
    {
    }
}
