// A plain stand-in for Silverlight for Windows Phone 7.1 (System.Windows and its Controls, Interop and
// Navigation namespaces), which these machines lack. It holds only the members that this project
// calls; it loads no XAML and draws nothing.
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace System.Windows
{
    public class UIElement
    {
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Application
    {
        /// <summary>
        /// The phone creates one application per process; its constructor makes it the current one.
        /// </summary>
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// On the phone this is generated from App.xaml; here there is no XAML to load.
        /// </summary>
        public void InitializeComponent()
        {
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Page : FrameworkElement
    {
    }

    public class Frame : FrameworkElement
    {
        public object Content { get; set; }

        public event EventHandler<NavigatingCancelEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Raises Navigating for a new navigation that the application starts and that can be
        /// cancelled. Then finds the page as the phone finds the x:Class of the page's XAML: the path before '?',
        /// without ".xaml", each '/' read as '.', under the namespace of the application's class.
        /// Returns false when a Navigating handler cancels or no such page exists.
        /// </summary>
        public bool Navigate(Uri source)
        {
            var navigating = new NavigatingCancelEventArgs(source, NavigationMode.New, true, true);
            Navigating?.Invoke(this, navigating);
            if (navigating.Cancel)
            {
                return false;
            }

            Type application = Application.Current.GetType();
            string path = source.OriginalString.Split('?')[0];
            if (path.EndsWith(".xaml"))
            {
                path = path.Substring(0, path.Length - ".xaml".Length);
            }

            Type pageType = application.Assembly.GetType(application.Namespace + path.Replace('/', '.'));
            if (pageType == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }

            Content = Activator.CreateInstance(pageType);
            Navigated?.Invoke(this, new NavigationEventArgs(Content, source));
            return true;
        }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode navigationMode, bool isCancelable,
                                         bool isNavigationInitiator)
        {
            Uri = uri;
            NavigationMode = navigationMode;
            IsCancelable = isCancelable;
            IsNavigationInitiator = isNavigationInitiator;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }

        public bool IsCancelable { get; private set; }

        public bool IsNavigationInitiator { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}
