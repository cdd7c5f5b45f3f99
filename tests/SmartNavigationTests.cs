/*
 * Tests SmartNavigationService through the shared TestApp frame. Navigate is expected to show the
 * page with an entry id in the query and to replay the recorded call on a new view model. It is
 * also expected to run the OnNavigatedTo and OnNavigatingFrom methods and to rebuild a view model
 * from an entry that exists only in storage. Other tests check that Launching deletes the entries
 * folder and that bad keys, paths, expressions and ids are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using NavigationExample;
using NavigationExample.Views;
using SmartNavigation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Records the replayed call and the handlers, in the order they run.
    /// </summary>
    public class RecordingViewModel
    {
        /// <summary>
        /// Holds the three Load arguments first, then each handler's event args, so position and
        /// order show what ran when.
        /// </summary>
        public List<object> Calls { get; } = new List<object>();

        public void Load(UserData userData, string text, int number)
        {
            Calls.AddRange(new object[] {userData, text, number});
        }

        [OnNavigatedTo]
        public void NavigatedTo(NavigationEventArgs e)
        {
            Calls.Add(e);
        }

        [OnNavigatingFrom]
        public void NavigatingFrom(NavigatingCancelEventArgs e)
        {
            Calls.Add(e);
        }
    }

    /// <summary>
    /// Its OnNavigatingFrom method takes NavigationEventArgs, not the NavigatingCancelEventArgs the
    /// service passes when leaving, so leaving its page is expected to throw.
    /// </summary>
    public class WrongHandlerViewModel
    {
        public void Load()
        {
        }

        [OnNavigatingFrom]
        public void NavigatingFrom(NavigationEventArgs e)
        {
        }
    }

    public class SmartNavigationTests
    {
        private const string SecondPageUri = "/Views/SecondPage.xaml";

        private static SmartNavigationService Service
        {
            get { return TestApp.Service; }
        }

        [Fact]
        public void NavigateShowsThePageAndReplaysTheCallOnANewViewModel()
        {
            var userData = new UserData();
            Service.Navigate<RecordingViewModel>(SecondPageUri, vm => vm.Load(userData, "text", 7));

            Assert.IsType<SecondPage>(TestApp.Page);
            // The id has the length and characters of a Guid's string form: 36 hex digits and
            // hyphens.
            Assert.Matches(@"^/Views/SecondPage\.xaml\?entryId=[0-9a-f-]{36}$", TestApp.ShownUri.OriginalString);
            var viewModel = (RecordingViewModel)TestApp.Page.DataContext;
            Assert.Equal(new object[] {userData, "text", 7}, viewModel.Calls.Take(3));
            // After the replayed Load, exactly one more call is expected: NavigatedTo with its
            // NavigationEventArgs.
            Assert.IsType<NavigationEventArgs>(Assert.Single(viewModel.Calls.Skip(3)));

            Service.Navigate<RecordingViewModel>("/MainPage.xaml", vm => vm.Load(userData, "text", 7));
            // MainPage is expected to keep its own MainPageDataContext rather than a
            // RecordingViewModel.
            Assert.IsType<MainPageDataContext>(TestApp.Page.DataContext);
        }

        [Fact]
        public void LeavingAPageRunsItsNavigatingFromHandler()
        {
            Service.Navigate<RecordingViewModel>(SecondPageUri, vm => vm.Load(null, null, 0));
            var viewModel = (RecordingViewModel)TestApp.Page.DataContext;

            TestApp.NavigateTo("/MainPage.xaml");

            var e = Assert.IsType<NavigatingCancelEventArgs>(viewModel.Calls.Last());
            // Uri is the target of the navigation, not the page being left.
            Assert.Equal("/MainPage.xaml", e.Uri.OriginalString);

            Service.Navigate<WrongHandlerViewModel>(SecondPageUri, vm => vm.Load());
            // Assert.Throws matches the exact type, so the service must throw Exception itself,
            // not a subclass.
            Assert.Throws<Exception>(() => TestApp.NavigateTo("/MainPage.xaml"));
            // Lets the next test leave this page.
            TestApp.Page.DataContext = null;
        }

        [Fact]
        public void AnEntryFoundOnlyInStorageRebuildsTheViewModel()
        {
            var userData = new UserData {FirstName = "Ada", SecondName = "Lovelace", Description = "notes"};
            Service.Navigate<RecordingViewModel>(SecondPageUri, vm => vm.Load(userData, "2026-12-13T10:00:00", 7));
            // Splits on the only '=' in the URI: "/Views/SecondPage.xaml?entryId=abc" gives "abc".
            string storedId = TestApp.ShownUri.OriginalString.Split('=')[1];
            string newId = Guid.NewGuid().ToString();
            // The copy gives a new id whose only entry is the stored file, so navigating with that
            // id must read the file back.
            StorageUtils.Storage.CopyFile(Service.EntriesStoragePath + "/" + storedId,
                                          Service.EntriesStoragePath + "/" + newId);

            TestApp.NavigateTo(SecondPageUri + "?entryId=" + newId);

            var calls = ((RecordingViewModel)TestApp.Page.DataContext).Calls;
            var restored = Assert.IsType<UserData>(calls[0]);
            Assert.Equal(("Ada", "Lovelace", "notes"), (restored.FirstName, restored.SecondName, restored.Description));
            // The text and the number come back with their own types: a string and an int 7.
            Assert.Equal("2026-12-13T10:00:00", calls[1]);
            Assert.Equal(7, calls[2]);
        }

        [Fact]
        public void LaunchingRemovesTheEntriesFolderWithItsFilesAndSubfolders()
        {
            Service.Navigate<RecordingViewModel>(SecondPageUri, vm => vm.Load(null, null, 0));
            string subfolder = Service.EntriesStoragePath + "/subfolder";
            StorageUtils.Storage.CreateDirectory(subfolder);
            // Dispose closes the stream that CreateFile returns before the folder is removed.
            StorageUtils.Storage.CreateFile(subfolder + "/file").Dispose();

            // RaiseLaunching runs every Launching handler; the service's handler is expected to
            // delete the folder together with the nested subfolder and its file.
            PhoneApplicationService.Current.RaiseLaunching();

            Assert.False(StorageUtils.Storage.DirectoryExists(Service.EntriesStoragePath));
        }

        [Fact]
        public void KeysPathsExpressionsAndUnknownIdsFollowTheRules()
        {
            Service.UriKey = "id";
            try
            {
                Service.Navigate<RecordingViewModel>(SecondPageUri, vm => vm.Load(null, null, 0));
                Assert.StartsWith(SecondPageUri + "?id=", TestApp.ShownUri.OriginalString);
                Assert.IsType<RecordingViewModel>(TestApp.Page.DataContext);
            }
            finally
            {
                // Service is shared, so the finally puts the key back for later tests that match
                // "?entryId=".
                Service.UriKey = "entryId";
            }

            Assert.Throws<ArgumentException>(() => Service.UriKey = "");
            Assert.Throws<ArgumentException>(() => Service.EntriesStoragePath = " ");
            // Neither lambda body is a method call on the view model: one is a Console call and
            // the other a constructor, so both are expected to throw NavigateException.
            Assert.Throws<NavigateException>(() => Service.Navigate<RecordingViewModel>(SecondPageUri, vm => Console.WriteLine()));
            Assert.Throws<NavigateException>(() => Service.Navigate<RecordingViewModel>(SecondPageUri, vm => new RecordingViewModel()));

            // A URI without the key, and one with an unknown id, are expected to leave the page
            // with no data context.
            TestApp.NavigateTo(SecondPageUri);
            Assert.Null(TestApp.Page.DataContext);
            TestApp.NavigateTo(SecondPageUri + "?entryId=" + Guid.NewGuid());
            Assert.Null(TestApp.Page.DataContext);
        }
    }
}
