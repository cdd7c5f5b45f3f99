/*
 * Carries a CanExecute flag, true by default, that a handler clears to block a command.
 */
using System;

namespace WP7Framework.Framework.General
{
    public class CanExecuteEventArgs : EventArgs
    {
        public CanExecuteEventArgs()
        {
            CanExecute = true;
        }

        public bool CanExecute { get; set; }
    }   
};
