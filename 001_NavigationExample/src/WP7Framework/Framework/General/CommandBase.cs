/*
 * Implements ICommand in two stages: an optional hook installed by a helper group, then
 * overridable inner methods. Command wraps parameterless delegates, and Command<T> wraps delegates
 * taking a typed parameter. Listen ties CanExecuteChanged to PropertyChanged notifications for
 * named properties. The nested Throttle and GroupExecution classes share one flag across their
 * member commands and raise CanExecuteChanged on each member when that flag changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Linq.Expressions;

namespace WP7Framework.Framework.General
{
    public abstract class CommandBase : ICommand
    {
        /// <summary>
        /// Set only by a group's AddCommand; adding a command to a second group replaces the first
        /// group's hooks.
        /// </summary>
        private Action<CommandBase, CancelEventArgs> _beforeExecute;
        private Action<CommandBase, CanExecuteEventArgs> _beforeCanExecute;

        /// <summary>
        /// If the group hook clears the flag, the inner checks are skipped. Otherwise both inner
        /// overloads must return true; Command overrides only the parameterless one.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_beforeCanExecute != null)
            {
                var customE = new CanExecuteEventArgs();
                _beforeCanExecute(this, customE);

                if (!customE.CanExecute)
                    return false;
            }
            return CanExecuteInner(parameter) && CanExecuteInner();
        }
        protected virtual bool CanExecuteInner(object parameter) { return true; }
        protected virtual bool CanExecuteInner() { return true; }

        protected virtual void ExecuteInner(object parameter) {}
        protected virtual void ExecuteInner() {}

        /// <summary>
        /// A cancelled hook skips both inner overloads; otherwise the parameter overload runs
        /// before the parameterless one.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_beforeExecute != null)
            {
                var customE = new CancelEventArgs();
                _beforeExecute(this, customE);

                if (customE.Cancel)
                    return;
            }
            ExecuteInner(parameter);
            ExecuteInner();
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps each listened-to object to the property names whose changes re-query CanExecute.
        /// </summary>
        private readonly Dictionary<object, List<string>> _contexts = new Dictionary<object, List<string>>();
        /// <summary>
        /// The context is cast to INotifyPropertyChanged and subscribed only on its first call. The
        /// expression supplies just a member name, so () =&gt; UserData stores "UserData".
        /// </summary>
        public void Listen<T>(object context, Expression<Func<T>> propertyExpression)
        {
            if (!_contexts.ContainsKey(context))
            {
                _contexts.Add(context, new List<string>());

                ((INotifyPropertyChanged)context).PropertyChanged += ContextOnPropertyChanged;
            }

            var expression = propertyExpression.Body as MemberExpression;
            var propName = expression.Member.Name;

            _contexts[context].Add(propName);
        }

        private void ContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_contexts[sender].Any(propName => propName == e.PropertyName))
                RaiseCanExecuteChanged();
        }

        #region Helper classes

        /// <summary>
        /// Executing any member command with a positive throttle value clears the shared flag,
        /// after which every member's CanExecute returns false and further Execute calls are
        /// cancelled.
        /// </summary>
        public class Throttle
        {
            private int _throttle;

            private List<CommandBase> _commands = new List<CommandBase>();
            private bool _canGroupExecute = true;

            public Throttle(int throttle)
            {
                _throttle = throttle;
            }

            public void AddCommand(CommandBase command)
            {
                command._beforeExecute = CommandBeforeExecute;
                command._beforeCanExecute = CommandBeforeCanExecute;
                _commands.Add(command);
            }
           
            private void RefreshCommands()
            {
                foreach (var command in _commands)
                    command.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// A cancelled call returns before touching the flag, so only the execution that clears
            /// it refreshes the commands.
            /// </summary>
            private void CommandBeforeExecute(CommandBase command, CancelEventArgs e)
            {
                if (!_canGroupExecute)
                {
                    e.Cancel = true;
                    return;
                }

                if (_throttle > 0)
                {
                    _canGroupExecute = false;
                    RefreshCommands();
                }
            }

            private void CommandBeforeCanExecute(CommandBase command, CanExecuteEventArgs e)
            {
                e.CanExecute = _canGroupExecute;
            }
        }

        /// <summary>
        /// ProhibitExecution and AllowExecution switch the shared flag; only an actual change
        /// raises CanExecuteChanged on the members.
        /// </summary>
        public class GroupExecution
        {
            private List<CommandBase> _commands = new List<CommandBase>();
            private bool _canGroupExecute = true;

            public void AddCommand(CommandBase command)
            {
                command._beforeExecute = CommandBeforeExecute;
                command._beforeCanExecute = CommandBeforeCanExecute;
                _commands.Add(command);
            }

            private void RefreshCommands()
            {
                foreach (var command in _commands)
                    command.RaiseCanExecuteChanged();
            }

            public void ProhibitExecution()
            {
                if (_canGroupExecute)
                {
                    _canGroupExecute = false;
                    RefreshCommands();
                }
            }

            public void AllowExecution()
            {
                if (!_canGroupExecute)
                {
                    _canGroupExecute = true;
                    RefreshCommands();
                }
            }

            private void CommandBeforeExecute(CommandBase command, CancelEventArgs e)
            {
                e.Cancel = !_canGroupExecute;
            }

            private void CommandBeforeCanExecute(CommandBase command, CanExecuteEventArgs e)
            {
                e.CanExecute = _canGroupExecute;
            }
        }

        #endregion
    }

    public class Command : CommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// The ICommand parameter is ignored; both delegates take no arguments.
        /// </summary>
        public Command(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// These direct calls bypass the group hooks, so they run even while a group would cancel
        /// the command.
        /// </summary>
        public void Execute()
        {
            ExecuteInner();
        }

        public bool CanExecute()
        {
            return CanExecuteInner();
        }

        protected override bool CanExecuteInner()
        {
            return _canExecute();
        }

        protected override void ExecuteInner()
        {
            _execute();
        }
    }

    /// <summary>
    /// The ICommand parameter is cast to T; a null canExecute makes the command always executable.
    /// </summary>
    public class Command<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public Command(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteInner(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        protected override void ExecuteInner(object parameter)
        {
            _execute((T)parameter);
        }

        public bool CanExecute(T parameter)
        {
            if (_canExecute != null)
            {
                return _canExecute(parameter);
            }
            return true;
        }
    }
};
