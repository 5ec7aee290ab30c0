/*
 * Wraps a delegate as an ICommand whose Execute always passes the parameter fixed at construction
 * to the handler and ignores the argument the caller supplies. Whether it can run comes from an
 * optional CanExecuteHandler or, when none is given, from the IsEnabled flag, whose setter is the
 * only place CanExecuteChanged is raised.
 */
using System;
using System.Windows.Input;

namespace DRABELIO.Commands
{
    public class RelayCommand:ICommand
    {
        public delegate bool CanExecuteHandler();

        private Action<object> _handler;
        private CanExecuteHandler _canExecute;
        private object _parameter;

        /// <summary>
        /// Starts false, so a command built without a CanExecuteHandler reports itself disabled
        /// until IsEnabled is set to true.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// The handler is called with a null parameter.
        /// </summary>
        public RelayCommand(Action<object> handler) : this(handler, null)
        {
        }

        public RelayCommand(Action<object> handler, object parameter)
        {
            _handler = handler;
            _parameter = parameter;
        }

        public RelayCommand(Action<object> handler, object parameter, CanExecuteHandler canExecuteHandler)
        {
            _handler = handler;
            _canExecute = canExecuteHandler;
            _parameter = parameter;
        }

        public bool IsEnabled
        {
            set
            {
               
                // Raising only on a real change keeps bound controls from requerying when the same
                // value is assigned again.
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
            get
            {
                return _isEnabled;
            }
        }

        public bool CanExecute(object parameter) 
        {
 

            if (_canExecute == null)
                return IsEnabled;



            return _canExecute();
        }

   
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _handler(_parameter);
        }
        
    }
}
