/*
 * A minimal ICommand that hands Execute and CanExecute to two delegates given at construction and
 * ignores the command parameter; CanExecuteChanged is raised only when OnCanExecuteChanged is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WixWPFUI
{
    public class Command : ICommand
    {
        private readonly Func<bool> canExecute;
        private readonly Action execute;

        public Command(Func<bool> canExecute, Action execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        public void Execute(Object parameter)
        {
            execute();
        }

        public Boolean CanExecute(Object parameter)
        {
            return canExecute();
        }

        /// <summary>
        /// Starts as a no-op delegate, so OnCanExecuteChanged can invoke it with no null check;
        /// removing a subscriber leaves at least this delegate behind.
        /// </summary>
        private EventHandler canExecuteChanged = delegate { };
        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler oldHandler;
                EventHandler newHandler;
                // Lock-free update: the combined list is stored only if no other thread replaced
                // the field since it was read; otherwise the loop reads it again and retries.
                do
                {
                    oldHandler = this.canExecuteChanged;
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                }
                while (!(Object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref this.canExecuteChanged, newHandler, oldHandler), oldHandler)));
            }
            remove
            {
                EventHandler oldHandler;
                EventHandler newHandler;
                do
                {
                    oldHandler = this.canExecuteChanged;
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                }
                while (!(Object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref this.canExecuteChanged, newHandler, oldHandler), oldHandler)));
            }
        }

        /// <summary>
        /// Invoked when the CanExcute state changes.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            this.canExecuteChanged(this, new EventArgs());
        }
    }
}
