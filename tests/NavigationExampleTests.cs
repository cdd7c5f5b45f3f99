/*
 * Plays the button tap on MainPage and checks that SecondPage opens with an entry id in its URI
 * and the same UserData object.
 */
using NavigationExample;
using NavigationExample.Views;
using Xunit;

namespace Tests
{
    public class NavigationExampleTests
    {
        [Fact]
        public void TheButtonOnMainPageOpensSecondPageWithTheSameUserData()
        {
            TestApp.NavigateTo("/MainPage.xaml");
            var main = (MainPageDataContext)TestApp.Page.DataContext;
            // A new object lets Assert.Same show that this instance itself, not a copy, reaches
            // SecondPage.
            main.UserData = new UserData { FirstName = "Ada", SecondName = "Lovelace", Description = "notes" };

            main.ButtonCommand.Execute(null);

            Assert.IsType<SecondPage>(TestApp.Page);
            Assert.Contains("?entryId=", TestApp.ShownUri.OriginalString);
            Assert.Same(main.UserData, ((SecondPageDataContext)TestApp.Page.DataContext).UserData);
        }
    }
}
