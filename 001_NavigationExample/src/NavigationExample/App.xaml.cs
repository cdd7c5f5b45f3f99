/*
 * Sets up the application by creating one phone frame, registering it with SmartNavigationService,
 * and making it the visible root only after its first navigation completes. While a debugger is
 * attached it shows a frame-rate counter, disables idle detection, and breaks on failed
 * navigations and unhandled exceptions.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SmartNavigation;

namespace NavigationExample
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        private bool phoneApplicationInitialized = false;

        public App()
        {
            UnhandledException += Application_UnhandledException;

            InitializeComponent();

            InitializePhoneApplication();

            // Debug-only settings: the counter overlays drawing statistics, and disabling idle
            // detection keeps the screen from locking during a session.
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        private void InitializePhoneApplication()
        {
            // Guard so a second call neither creates another frame nor subscribes the handlers
            // twice.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            // The frame is registered before any navigation, because page changes in
            // MainPageDataContext go through this service.
            SmartNavigationService.Current.InitFrame(RootFrame);

            // RootVisual is set in CompleteInitializePhoneApplication after the first navigation,
            // so the frame appears with a page already loaded.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Unsubscribing makes this a one-shot handler, so later navigations leave RootVisual
            // alone.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

    }
}
