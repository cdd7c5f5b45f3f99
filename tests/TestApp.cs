using System;
using System.Windows;
using NavigationExample;
using SmartNavigation;
using Xunit;

// The tests that navigate share one App, so none of the tests run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Application.Current and SmartNavigationService.Current are one per process, and the service
    /// keeps only the first frame that it is given, so every test that navigates goes through this App.
    /// </summary>
    internal static class TestApp
    {
        static TestApp()
        {
            App = new App();
            App.RootFrame.Navigated += (sender, e) => ShownUri = e.Uri;
        }

        public static App App { get; private set; }

        /// <summary>
        /// The URI of the page that the frame shows now.
        /// </summary>
        public static Uri ShownUri { get; private set; }

        public static FrameworkElement Page
        {
            get { return (FrameworkElement)App.RootFrame.Content; }
        }

        public static SmartNavigationService Service
        {
            get { return SmartNavigationService.Current; }
        }

        public static void NavigateTo(string uri)
        {
            App.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        }
    }
}
