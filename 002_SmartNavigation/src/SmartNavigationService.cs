/*
 * Records a call on a page's data context before navigating, and replays it when the frame reaches
 * that page. Navigate turns a lambda into a NavigationEntry, keeps it in memory and writes it as
 * JSON to isolated storage under a new GUID. It then navigates to the page URI with that GUID as a
 * query value. NavigationFrameOnNavigated reads the GUID from the URI and finds the entry in
 * memory or in storage. If the page has no data context, it creates one and calls the recorded
 * method on it, then calls any OnNavigatedTo method. Frame handlers are hooked once, on the first
 * InitFrame or NavigationFrame access, and stored entries are deleted on application launch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SmartNavigation
{
    public class SmartNavigationService
    {
        /// <summary>
        /// Volatile so that the unlocked null check in Current sees a fully constructed instance.
        /// </summary>
        private static volatile SmartNavigationService _current;

        private static readonly object Lock = new object();

        private string _entriesStoragePath = "/NavigationEntries";
        /// <summary>
        /// Holds the entries created by this process, keyed by GUID. Any entry missing here is
        /// looked for as a file under EntriesStoragePath.
        /// </summary>
        private readonly Dictionary<string, NavigationEntry> _navigationEntries = new Dictionary<string, NavigationEntry>();

        private Frame _navigationFrame;

        private string _uriKey = "entryId";
        private SmartNavigationService()
        {
        }

        public static SmartNavigationService Current
        {
            get
            {
                if (_current == null)
                {
                    lock (Lock)
                    {
                        if (_current == null)
                        {
                            _current = new SmartNavigationService();
                        }
                    }
                }

                return _current;
            }
        }

        /// <summary>
        /// Compiles each argument expression into a parameterless lambda and runs it, so variables
        /// and calls are evaluated at Navigate time. Type keeps the expression's static type, which
        /// is what the stored value is converted back to.
        /// </summary>
        private static MethodCallArgument[] GetArguments(MethodCallExpression callExpression)
        {
            var result = new List<MethodCallArgument>();
            foreach (Expression argExpression in callExpression.Arguments)
            {
                // The conversion boxes value types so that the body fits Func<object>; without it,
                // an int argument could not form the lambda.
                UnaryExpression convert = Expression.Convert(argExpression, typeof (object));
                Expression<Func<object>> lambda = Expression.Lambda<Func<object>>(convert);
                object arg = lambda.Compile().Invoke();
                result.Add(new MethodCallArgument {
                    Type = argExpression.Type,
                    Value = arg
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// GetMethods lists only public methods, so a non-public marked method is never found. The
        /// search includes inherited attributes, and the first match wins.
        /// </summary>
        private static MethodInfo GetMethodMarkedWithAttribute<TAttributeType>(Type t) where TAttributeType : Attribute
        {
            return t.GetMethods().FirstOrDefault(
                i => i.GetCustomAttributes(true).OfType<TAttributeType>().FirstOrDefault() != null
                );
        }

        /// <summary>
        /// The marked method may take no parameters, or exactly one whose type equals the
        /// argument's runtime type. For example, a parameter declared as EventArgs is rejected when
        /// a NavigationEventArgs is passed.
        /// </summary>
        private static void InvokeMethodMarkedWithAttribute<TAttributeType>(object target, object argument)
            where TAttributeType : Attribute
        {
            MethodInfo method = GetMethodMarkedWithAttribute<TAttributeType>(target.GetType());
            // A data context with no marked method is not an error.
            if (method == null)
            {
                return;
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length > 1)
            {
                throw new Exception("Method marked with OnNavigatedToAttribute has wrong signature.");
            }

            if (parameters.Length > 0 && parameters[0].ParameterType != argument.GetType())
            {
                throw new Exception("Method marked with OnNavigatedToAttribute has wrong signature.");
            }

            if (parameters.Length == 0)
            {
                method.Invoke(target, null);
            }
            else
            {
                method.Invoke(target, new[] {argument});
            }
        }

        /// <summary>
        /// Only the first non-null frame is kept and hooked, so later calls, even with another
        /// frame, change nothing.
        /// </summary>
        private void InitFrameInner(Frame frame)
        {
            if (frame == null)
            {
                return;
            }

            if (_navigationFrame == null)
            {
                PhoneApplicationService.Current.Launching += ApplicationOnLaunching;

                _navigationFrame = frame;
                if (_navigationFrame != null)
                {
                    _navigationFrame.Navigated += NavigationFrameOnNavigated;
                    _navigationFrame.Navigating += NavigationFrameOnNavigating;
                }
            }
        }

        private void NavigationFrameOnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Content is still the outgoing page here, so its data context gets the
            // OnNavigatingFrom call.
            var page = NavigationFrame.Content as Page;
            if (page == null)
            {
                return;
            }

            // The handler is skipped only when all three hold: a Back navigation that cannot be
            // cancelled and was not initiated by this app.
            if (!e.IsCancelable && !e.IsNavigationInitiator && e.NavigationMode == NavigationMode.Back)
            {
                return;
            }

            if (page.DataContext != null)
            {
                InvokeMethodMarkedWithAttribute<OnNavigatingFromAttribute>(page.DataContext, e);
            }
        }

        private void ApplicationOnLaunching(object sender, LaunchingEventArgs e)
        {
            // Launch deletes every stored entry, so files are read only by a process that did not
            // start through this event.
            StorageUtils.DeleteFolder(StorageUtils.Storage, EntriesStoragePath);
        }

        private void NavigationFrameOnNavigated(object sender, NavigationEventArgs e)
        {
            // Finds key=value pairs anywhere in the URI. For example, "/Page.xaml?entryId=ab12-cd"
            // yields key "entryId" and value "ab12-cd". Keys and values may contain only word
            // characters, +, -, ( and ).
            MatchCollection matches = Regex.Matches(e.Uri.OriginalString, @"(?<key>[\w+\-()]*)\s*=(?<value>[\w+\-()]*)",
                                                      RegexOptions.IgnoreCase | RegexOptions.Singleline);

            string entryId = null;
            foreach (Match match in matches)
            {
                if (match.Success)
                {

                    var key = match.Groups["key"].Value;
                    // The comparison is case-sensitive despite IgnoreCase. If the key appears
                    // twice, the last value wins.
                    if (key == UriKey)
                    {
                        entryId = match.Groups["value"].Value;
                    }
                }
            }


            // A URI without the key is an ordinary navigation and is left untouched.
            if (string.IsNullOrEmpty(entryId))
            {
                return;
            }

            NavigationEntry entry;
            // An entry loaded from storage is not added to the dictionary, so the file is read
            // again on each such navigation.
            if (!_navigationEntries.TryGetValue(entryId, out entry))
            {
                IsolatedStorageFile storage = StorageUtils.Storage;
                string entryStoragePath = string.Format("{0}/{1}", EntriesStoragePath, entryId);
                if (storage.FileExists(entryStoragePath))
                {
                    using (var reader = new StreamReader(storage.OpenFile(entryStoragePath, FileMode.Open)))
                    {
                        // Date-shaped strings stay strings. Each Value, read back loosely (a
                        // JObject, a long), is then brought back as the argument's recorded type.
                        entry = JsonConvert.DeserializeObject<NavigationEntry>(reader.ReadToEnd(),
                            new JsonSerializerSettings {DateParseHandling = DateParseHandling.None});
                        foreach (MethodCallArgument argument in entry.Arguments)
                        {
                            argument.Value = argument.Value == null
                                                 ? null
                                                 : JToken.FromObject(argument.Value).ToObject(argument.Type);
                        }
                    }
                }
            }

            // This is reached when neither the dictionary nor a file has the id, for example after
            // launch cleared the folder.
            if (entry == null)
            {
                return;
            }

            var frameworkElement = e.Content as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            Type contentType = null;
            object dataContext = null;
            // If the page already has a data context, the recorded method is not replayed; only
            // OnNavigatedTo runs on it.
            if (frameworkElement.DataContext != null)
            {
                contentType = frameworkElement.DataContext.GetType();
                dataContext = frameworkElement.DataContext;
            }
            else
            {
                // If the type cannot be resolved, the method returns here and OnNavigatedTo is not
                // called either.
                contentType = Type.GetType(entry.AssemblyQualifiedName);
                if (contentType == null)
                {
                    return;
                }

                // The recorded type needs a public parameterless constructor.
                dataContext = Activator.CreateInstance(contentType);
                frameworkElement.DataContext = dataContext;

                foreach (MethodCallArgument argument in entry.Arguments)
                {
                    // Any NavigationEventArgs argument is replaced by the current event, so the
                    // recorded method receives this arrival's args rather than the value captured
                    // at Navigate time.
                    if (argument.Type == typeof (NavigationEventArgs))
                    {
                        argument.Value = e;
                    }
                }

                // The lookup is by name only, and the argument values are passed in their recorded
                // order.
                MethodInfo method = contentType.GetMethod(entry.MethodName);
                method.Invoke(dataContext, entry.Arguments.Select(i => i.Value).ToArray());
            }

            // This runs after the recorded method, so OnNavigatedTo sees a data context that is
            // already initialized.
            InvokeMethodMarkedWithAttribute<OnNavigatedToAttribute>(dataContext, e);
        }

        /// <summary>
        /// This is the folder holding one JSON file per entry, named by its GUID. Changing it after
        /// entries are written leaves the old files neither read nor deleted at launch.
        /// </summary>
        public string EntriesStoragePath
        {
            get { return _entriesStoragePath; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("EntriesStoragePath must be a non-empty string");
                }

                _entriesStoragePath = value;
            }
        }

        /// <summary>
        /// This query key joins Navigate to Navigated. It must use only characters the regex
        /// accepts, or entries are never found.
        /// </summary>
        public string UriKey
        {
            get { return _uriKey; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("UriKey must be a non-empty string");
                }

                _uriKey = value;
            }
        }

        /// <summary>
        /// On each access it tries to hook the root visual. If that is not a Frame and InitFrame
        /// was never called, it returns null.
        /// </summary>
        public Frame NavigationFrame
        {
            get
            {
                InitFrameInner(Application.Current.RootVisual as Frame);
                return _navigationFrame;
            }
        }

        /// <summary>
        /// For example, Navigate&lt;DetailsViewModel&gt;("/Details.xaml", vm =&gt; vm.Load(id))
        /// records Load with id's current value and the type of vm.
        /// </summary>
        public void Navigate<TDataContext>(string pageUri, Expression<Action<TDataContext>> arguments)
        {
            var callExpression = arguments.Body as MethodCallExpression;
            // A static method call has no Object, so it is rejected along with non-call bodies.
            if (callExpression == null || callExpression.Object == null)
            {
                throw new NavigateException("Arguments expression has errors");
            }

            MethodCallArgument[] methodArguments = GetArguments(callExpression);
            string key = Guid.NewGuid().ToString();
            var entry = new NavigationEntry {
                Id = key,
                MethodName = callExpression.Method.Name,
                Arguments = methodArguments,
                AssemblyQualifiedName = callExpression.Object.Type.AssemblyQualifiedName
            };

            // The entry is stored in memory and on disk before navigating, because Navigated needs
            // it.
            _navigationEntries.Add(key, entry);

            string entrySerialized = JsonConvert.SerializeObject(entry);
            StorageUtils.CreateDirectoryIfNotExists(EntriesStoragePath);
            IsolatedStorageFile storage = StorageUtils.Storage;
            using (var writer = new StreamWriter(storage.OpenFile(string.Format("{0}/{1}", EntriesStoragePath, key), FileMode.Create)))
            {
                writer.Write(entrySerialized);
            }

            // For example, "/Details.xaml" becomes "/Details.xaml?entryId=<guid>".
            NavigationFrame.Navigate(new Uri(string.Format("{0}?{1}={2}", pageUri, UriKey, key), UriKind.Relative));
        }

        /// <summary>
        /// Lets the app supply the frame explicitly; only the first non-null frame given is kept.
        /// </summary>
        public void InitFrame(Frame frame)
        {
            InitFrameInner(frame);
        }
    }
}
