// A plain stand-in for the Windows Phone 7.1 Microsoft.Phone assembly, which these machines lack. It
// holds only the members that this project calls; it loads no XAML and draws nothing.
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
    }

    public class PhoneApplicationPage : Page
    {
        /// <summary>
        /// On the phone this is generated from the page's XAML; here there is no XAML to load.
        /// </summary>
        public void InitializeComponent()
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// What the phone does when the user starts the application afresh, not when it brings a
        /// tombstoned one back.
        /// </summary>
        public void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }
    }
}
