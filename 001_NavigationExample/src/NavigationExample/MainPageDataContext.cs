/*
 * Holds the main page's user data and a command that navigates to the second page, handing the
 * same UserData object to the second page's data context through its EntryPoint method.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using WP7Framework.Framework.General;
using SmartNavigation;
using NavigationExample.Views;

namespace NavigationExample
{
    public class UserData
    {
        public string FirstName { get; set; }
        public string SecondName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Used as our PhoneApplicationPage.DataContext.
    /// The DataContext is an ideal place to store data that's tied to a UI.
    /// </summary>
    public class MainPageDataContext
    {
        private UserData _userData = new UserData();

        public MainPageDataContext()
        {
            ButtonCommand = new Command(OnButtonCommandExecuted, OnButtonCommandCanExecuted);
        }

        public UserData UserData
        {
            get { return _userData; }
            set
            {
                _userData = value;
            }
        }

        public Command ButtonCommand { get; private set; }

        private void OnButtonCommandExecuted()
        {
            // The lambda is given a SecondPageDataContext and passes it this context's UserData
            // reference, so both contexts share one object.
            SmartNavigationService.Current.Navigate<SecondPageDataContext>(
                "/Views/SecondPage.xaml", context => context.EntryPoint(UserData));
        }

        /// <summary>
        /// Always true, so this context never disables the command.
        /// </summary>
        private bool OnButtonCommandCanExecuted()
        {
            return true;
        }
    }
}
