/*
 * Checks the command types of WP7Framework.Framework.General through ICommand. Command and
 * Command<string> run their action and ask their predicate. Listen turns a PropertyChanged for one
 * property name into CanExecuteChanged. Throttle and GroupExecution switch every command added to
 * them on and off. Each test counts runs and CanExecuteChanged events in local variables that its
 * lambdas update, so the asserted numbers are exact totals.
 */
using System.ComponentModel;
using System.Windows.Input;
using WP7Framework.Framework.General;
using Xunit;

namespace Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Name never raises PropertyChanged itself; Raise lets a test fire the event by hand with
        /// any property name.
        /// </summary>
        private class Context : INotifyPropertyChanged
        {
            public string Name { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public void Raise(string propertyName)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [Fact]
        public void CommandsRunTheirActionAndAskTheirPredicate()
        {
            int runs = 0;
            bool allowed = false;
            // The predicate reads allowed each time it is asked, so setting allowed later changes
            // the answer without building a new command.
            ICommand command = new Command(() => runs++, () => allowed);
            string received = null;
            ICommand typed = new Command<string>(parameter => received = parameter, parameter => parameter == "yes");

            Assert.False(command.CanExecute(null));
            allowed = true;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, runs);

            Assert.True(typed.CanExecute("yes"));
            Assert.False(typed.CanExecute("no"));
            typed.Execute("value");
            Assert.Equal("value", received);
            // A null predicate is expected to allow any parameter.
            Assert.True(new Command<string>(parameter => { }, null).CanExecute((object)"any"));
        }

        [Fact]
        public void ListenReraisesCanExecuteChangedForTheListenedPropertyOnly()
        {
            var context = new Context();
            var command = new Command(() => { }, () => true);
            command.Listen(context, () => context.Name);
            int changed = 0;
            command.CanExecuteChanged += (sender, e) => changed++;

            // Only a change named after the listened property counts: "Other" gives 0 events, and
            // "Name" then gives 1.
            context.Raise("Other");
            Assert.Equal(0, changed);
            context.Raise("Name");
            Assert.Equal(1, changed);
        }

        [Fact]
        public void PositiveThrottleClosesItsGroupAfterTheFirstExecutionAndZeroNeverDoes()
        {
            int runs = 0;
            var first = new Command(() => runs++, () => true);
            var second = new Command(() => runs++, () => true);
            var throttle = new CommandBase.Throttle(1);
            throttle.AddCommand(first);
            throttle.AddCommand(second);
            int changed = 0;
            second.CanExecuteChanged += (sender, e) => changed++;

            // With limit 1, the first execution closes both commands. The repeat of first.Execute
            // and the call to second.Execute do nothing, so runs stays 1 and second gets one
            // CanExecuteChanged.
            first.Execute(null);
            first.Execute(null);
            second.Execute(null);
            Assert.Equal(1, runs);
            Assert.Equal(1, changed);
            Assert.False(first.CanExecute(null));
            Assert.False(second.CanExecute(null));

            var open = new Command(() => runs++, () => true);
            // With limit 0 nothing closes: open runs twice, taking runs from 1 to 3, and stays
            // executable.
            new CommandBase.Throttle(0).AddCommand(open);
            open.Execute(null);
            open.Execute(null);
            Assert.Equal(3, runs);
            Assert.True(open.CanExecute(null));
        }

        [Fact]
        public void GroupExecutionSwitchesItsCommandsAndReportsOnlyFlips()
        {
            int runs = 0;
            var command = new Command(() => runs++, () => true);
            var group = new CommandBase.GroupExecution();
            group.AddCommand(command);
            int changed = 0;
            command.CanExecuteChanged += (sender, e) => changed++;

            // Prohibiting twice is expected to flip the state once and raise one event; the
            // Execute while prohibited does not run.
            group.ProhibitExecution();
            group.ProhibitExecution();
            command.Execute(null);
            Assert.False(command.CanExecute(null));
            Assert.Equal(0, runs);
            Assert.Equal(1, changed);

            // Allowing twice likewise adds one event, for 2 in all, and the command runs again.
            group.AllowExecution();
            group.AllowExecution();
            command.Execute(null);
            Assert.True(command.CanExecute(null));
            Assert.Equal(1, runs);
            Assert.Equal(2, changed);
        }
    }
}
