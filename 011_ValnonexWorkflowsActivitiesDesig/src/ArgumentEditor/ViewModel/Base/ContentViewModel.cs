/*
 * Base view model for an argument-editor pane, exposing Clear, Save and SelectItem commands and a
 * DataContext. The constructor creates the commands once, and they route to handlers that
 * subclasses can override. Every can-execute check returns false while the inherited IsReadOnly is
 * set. Save runs Validate with an ErrorMessageVisitor: on failure the visitor's text goes to
 * SetError, and on success SaveDataFinished is set and announced. LoadData replaces the data
 * context with whatever LoadDataContext returns.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.WPF.Controls.Commands;
using System.Windows;
using System.Windows.Input;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base
{
    public class ContentViewModel : ViewModelBase, ILoadDataContainer
    {
        private readonly ICommand _clearCommand;
        private readonly ICommand _saveCommand;
        private readonly ICommand _selectItemCommand;

        private object _dataContext;

        public ContentViewModel()
        {
            // Clear and Save route to virtual handlers, while select-item routes through a private
            // guard that forwards to a virtual hook.
            _clearCommand = new DelegateCommand(OnClearExecute, OnClearCanExecute);
            _saveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            _selectItemCommand = new DelegateCommand(OnSelectItemCommandExecute, OnSelectItemCommandCanExecute);
        }

        protected virtual void OnClearExecute(object obj)
        {
        }

        protected virtual bool OnClearCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            return true;
        }

        public ICommand ClearCommand
        {
            get { return _clearCommand; }
        }

        protected virtual void OnSaveExecute(object obj)
        {
            // A new visitor per save means the error text passed to SetError comes from this
            // validation run.
            var errorMessageVisitor = new ErrorMessageVisitor();
            var saveDataFinished = Validate(errorMessageVisitor);
            if (!saveDataFinished)
            {
                SetError(errorMessageVisitor.ToString());
            }
            else
            {
                this.SaveDataFinished = true;
                this.RaisePropertyChanged(() => SaveDataFinished);
            }
        }

        

        /// <summary>
        /// The setter is private and nothing here sets it back to false, so once a save succeeds it
        /// stays true.
        /// </summary>
        public bool SaveDataFinished { get; private set; }

        protected virtual bool OnSaveCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            // Save is enabled only while the content currently validates; the messages in this
            // throwaway visitor are discarded.
            return Validate(new ErrorMessageVisitor());
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand; }
        }

        private bool OnSelectItemCommandCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            return true;
        }

        private void OnSelectItemCommandExecute(object obj)
        {
            // A null parameter is dropped here, so SelectItemCommandExecute overrides receive only
            // non-null items.
            if (obj != null)
            {
                SelectItemCommandExecute(obj);
            }
        }

        protected virtual void SelectItemCommandExecute(object obj)
        {
        }


        public virtual object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                RaisePropertyChanged(() => DataContext);
            }
        }



        /// <summary>
        /// Both overloads write the field and raise the notification themselves rather than going
        /// through the virtual DataContext setter; at this level the visitor is not used.
        /// </summary>
        public virtual void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            _dataContext = LoadDataContext();
            RaisePropertyChanged(() => DataContext);
        }

        public virtual void LoadData()
        {
            _dataContext = LoadDataContext();
            RaisePropertyChanged(() => DataContext);
        }

        /// <summary>
        /// Returns null by default, so LoadData leaves DataContext null unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual object LoadDataContext()
        {
            return null;
        }
    }
}
