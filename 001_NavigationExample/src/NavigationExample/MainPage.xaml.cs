/*
 * Loads the main page's markup and binds it to a new MainPageDataContext.
 */
using Microsoft.Phone.Controls;

namespace NavigationExample
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();

            DataContext = new MainPageDataContext();
        }
    }
}
