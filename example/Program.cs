// Does the phone's part for NavigationExample, and no more: it creates the real App, raises Launching
// or brings a tombstoned app back, navigates its frame and plays the user's taps.
using System;
using System.Windows;
using Microsoft.Phone.Shell;
using NavigationExample;
using NavigationExample.Views;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// FIRST SECOND DESCRIPTION: launches the app, fills MainPage and taps its button.
        /// --resume URI: starts the app again without Launching, as after a tombstone, on that page.
        /// </summary>
        public static int Main(string[] args)
        {
            bool resume = args.Length == 2 && args[0] == "--resume";
            if (!resume && args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example FIRST SECOND DESCRIPTION | Example --resume URI");
                return 2;
            }

            var app = new App();
            Uri shown = null;
            app.RootFrame.Navigated += (sender, e) => shown = e.Uri;

            if (resume)
            {
                app.RootFrame.Navigate(new Uri(args[1], UriKind.Relative));
            }
            else
            {
                PhoneApplicationService.Current.RaiseLaunching();
                app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));

                // What the TextBoxes' TwoWay bindings and the Button's command binding do.
                var main = (MainPageDataContext)((MainPage)app.RootFrame.Content).DataContext;
                main.UserData.FirstName = args[0];
                main.UserData.SecondName = args[1];
                main.UserData.Description = args[2];
                main.ButtonCommand.Execute(null);
            }

            if (shown == null)
            {
                Console.Error.WriteLine("No page was found for that URI.");
                return 1;
            }

            Console.WriteLine("Page: " + shown);
            UserData userData = ((FrameworkElement)app.RootFrame.Content).DataContext switch
            {
                SecondPageDataContext second => second.UserData,
                MainPageDataContext first => first.UserData,
                _ => null
            };
            if (userData == null)
            {
                Console.WriteLine("The page has no view model: no entry is stored for its id.");
                return 0;
            }

            Console.WriteLine("FirstName: " + userData.FirstName);
            Console.WriteLine("SecondName: " + userData.SecondName);
            Console.WriteLine("Description: " + userData.Description);
            return 0;
        }
    }
}
