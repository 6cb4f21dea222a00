using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using System;
using System.Windows.Input;

namespace Synotec.Mobile.UI
{
    #region DelegateCommand
    /// <summary>
    /// Generic command implementation.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        #region Members
        /// <summary>
        /// ICommand wrapper around a delegate.
        /// </summary>
        private readonly Action<object> execute;
        private readonly Func<bool> canExecute;
        #endregion

        #region Create and destroy
        /// <summary>
        /// Creates a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">Execute delegate.</param>
        public DelegateCommand(Action<object> execute) :
            this(execute, () => true)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">Execute delegate.</param>
        /// <param name="canExecute">Can Execute delegate.</param>
        public DelegateCommand(Action<object> execute, Func<bool> canExecute)
        {
            // Both delegates are required. The one-argument constructor passes a predicate that
            // always returns true.
            if (execute == null || canExecute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        /// <summary>
        /// Executes the <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public void Execute(object parameter)
        {
            // The parameter reaches the delegate unchanged; exceptions from it propagate to the
            // caller.
            this.execute(parameter);
        }

        /// <summary>
        /// Event raised when the <see cref="CanExecute(object)"/> value has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged = delegate { };

        /// <summary>
        /// Determines whether the command can execute or not.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns><see langword="true"/> if this instance [can execute] the specified parameter; otherwise, <see langword="false"/>.</returns>
        public bool CanExecute(object parameter)
        {
            // Returns the result of the stored predicate; the parameter is not used.
            return this.canExecute();
        }
        /// <summary>
        /// Invalidates cached CanExecute status.
        /// </summary>
        public void InvalidateCanExecute()
        {
        }
        #endregion
    }
    #endregion    
}
