// Stand-in for the WPF Application Framework (System.Waf), which no package registry serves here:
// the view contract, the view-model base and the helper that the client's views and view models
// use, written from their callers.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace System.Waf.Foundation
{
    /// <summary>
    /// A class whose properties tell their changes.
    /// </summary>
    public abstract class Model : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace System.Waf.Applications
{
    using System.Waf.Foundation;

    /// <summary>
    /// A view: its DataContext is its view model.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// A command that runs a delegate.
    /// </summary>
    public class DelegateCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action execute) : this(parameter => execute())
        {
        }

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    public static class ViewHelper
    {
        public static T GetViewModel<T>(this IView view) where T : class
        {
            return view.DataContext as T;
        }
    }

    /// <summary>
    /// A view model that sets itself as the DataContext of its view.
    /// </summary>
    public abstract class ViewModel<TView> : Model where TView : IView
    {
        protected ViewModel(TView view)
        {
            ViewCore = view;
            view.DataContext = this;
        }

        public object View
        {
            get { return ViewCore; }
        }

        protected TView ViewCore { get; }
    }
}
