/*
 * Data context for the second page. It receives a UserData object through EntryPoint and raises
 * PropertyChanged whenever that object is replaced, so the page's bindings refresh. The two
 * methods marked with navigation attributes are empty hooks.
 */
using System.ComponentModel;
using System.Windows.Navigation;
using System.Linq.Expressions;
using SmartNavigation;

namespace NavigationExample.Views
{
    public class SecondPageDataContext: INotifyPropertyChanged
    {
        private UserData _userData;

        #region OnNavigate

        [OnNavigatedTo]
        public void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        [OnNavigatingFrom]
        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Assigns through the property rather than the field, because the setter is what raises
        /// the change notification bindings rely on.
        /// </summary>
        public void EntryPoint(UserData userData)
        {
            UserData = userData;
        }


        #endregion

        #region Properties

        public UserData UserData
        {
            get { return _userData; }
            set
            {
                _userData = value;
                OnPropertyChanged("UserData");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>Occurs when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises the <see cref="E:PropertyChanged" /> event.</summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local first keeps a handler that unsubscribes between the
            // null check and the call from causing a null invocation.
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;
            if (propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
