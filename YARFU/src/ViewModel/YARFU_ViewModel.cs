/*
 * View model that the YARFU window binds to. It exposes the model's paths, options, filters and
 * family list as properties, and wraps the model's actions as commands. Nearly every property
 * reads and writes through the YARFU_Model instance, so that instance must be assigned before any
 * binding is evaluated. Change notification comes mainly from the model: Model_PropertyChanged
 * re-raises a fixed set of names whenever the model reports a change. Some setters also start
 * model work, such as rebuilding or refreshing the family list.
 */
namespace YARFU.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows.Input;
    using System.Collections.ObjectModel;

    using YARFU.Model;
    using static YARFU.Model.YARFU_Model;

    public class YARFU_ViewModel : INotifyPropertyChanged
    {
        #region Properties for commands
        /// <summary>
        /// Each get builds a new RelayCommand. The command parameter is ignored and the call goes
        /// straight to the model's button_select_source.
        /// </summary>
        public ICommand ButtonBrowseSource
        {
            get
            {
                return new RelayCommand(o => YARFU_Model.button_select_source());
            }
        }
        public ICommand ButtonBrowseDestination
        {
            get
            {
                return new RelayCommand(o => YARFU_Model.button_select_destination());
            }
        }
        public ICommand ButtonClose
        {
            get
            {
                return new RelayCommand(o => YARFU_Model.button_close());
            }
        }
        /// <summary>
        /// Runs the model's upgrade action. No CanExecute predicate is passed, so the command
        /// itself never disables the button.
        /// </summary>
        public ICommand ButtonUpgrade
        {
            get
            {
                return new RelayCommand(o => YARFU_Model.button_upgrade());
            }
        }
        #endregion // Properties for commands

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise tells listeners which property
        /// changed.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // INotifyPropertyChanged Members

        #region ICommand Members
        /// <summary>
        /// Minimal ICommand that forwards to a delegate, with an optional predicate deciding
        /// whether it can run.
        /// </summary>
        public class RelayCommand : ICommand
        {
            #region Members
            private readonly Action<object> _execute;
            private readonly Predicate<object> _canExecute;
            #endregion

            #region Constructors
            public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            {
                if (execute == null)
                {
                    // A command without an action is rejected at construction instead of failing
                    // later in Execute.
                    throw new ArgumentNullException("execute");
                }
                _execute = execute;
                _canExecute = canExecute;
            }
            #endregion

            #region Public Methods

            public bool CanExecute(object parameter)
            {
                // With no predicate the command can always execute.
                return _canExecute == null || _canExecute(parameter);
            }

            public event EventHandler CanExecuteChanged
            {
                // Hooks into CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
                // own triggers, such as focus and input changes, instead of the command raising
                // the event itself.
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public void Execute(object parameter)
            {
                // A null parameter is replaced by the string <N/A>, so the action never receives
                // null.
                _execute(parameter ?? "<N/A>");
            }
            #endregion
        }
        #endregion

        #region Bindings

        private YARFU_Model _YARFU_Model;

        internal YARFU_Model YARFU_Model
        {
            get { return _YARFU_Model; }
            set { _YARFU_Model = value; }
        }

        public string ApplicationTitle
        {
            get
            {
                // Return the name of the executing assembly (application).
                Assembly assembly = Assembly.GetExecutingAssembly();

                string title = FileVersionInfo.GetVersionInfo(assembly.Location).ProductName;
                System.Version ver = assembly.GetName().Version;

                return title + string.Format(" v{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build) + " * PREVIEW DEVELOPMENT VERSION *";
            }
        }

        /// <summary>
        /// Exposes the model's collection directly, so item changes reach the view through
        /// ObservableCollection. A whole new collection is announced only when the model raises
        /// PropertyChanged.
        /// </summary>
        public ObservableCollection<Family2Upgrade> Families2Upgrade
        {
            get { return YARFU_Model.families2upgrade; }
            set { YARFU_Model.families2upgrade = value; }
        }
        #endregion

        #region ViewModel Methods
        // Here we bind the View commands, and also handle their behaviors.
        public int SelectedPreviewIndex
        {
            get
            {
                return YARFU_Model.selected_preview_index;
            }
            set
            {
                YARFU_Model.selected_preview_index = value;
                // Index 1 is the only preview choice that enables the 3D view selector. The setter
                // announces Set3DViewEnabled but not SelectedPreviewIndex itself.
                if (SelectedPreviewIndex == 1)
                {
                    Set3DViewEnabled = true;
                }
                else
                {
                    Set3DViewEnabled = false;
                }
                RaisePropertyChanged("Set3DViewEnabled");
            }
        }
        public int Selected3DViewIndex
        {
            get
            {
                return YARFU_Model.selected_3dview_index;
            }
            set
            {
                YARFU_Model.selected_3dview_index = value;
            }
        }
        public int SelectedGraphicsIndex
        {
            get
            {
                return YARFU_Model.selected_graphics_index;
            }
            set
            {
                YARFU_Model.selected_graphics_index = value;
            }
        }

        /// <summary>
        /// Like most flags and option values here, this only passes through to a model field and
        /// raises no notification of its own. The view learns of UpgradeEnabled and
        /// DestinationEnabled changes through Model_PropertyChanged.
        /// </summary>
        public bool UpgradeEnabled
        {
            get
            {
                return YARFU_Model.upgrade_enabled;
            }
            set
            {
                YARFU_Model.upgrade_enabled = value;
            }
        }
        public bool Set3DViewEnabled
        {
            get
            {
                return YARFU_Model.set3d_view_enabled;
            }
            set
            {
                YARFU_Model.set3d_view_enabled = value;
            }
        }
        public bool ExportPreviewImage
        {
            get
            {
                return YARFU_Model.export_preview_image;
            }
            set
            {
                YARFU_Model.export_preview_image = value;

            }
        }
        public bool PurgeUnused
        {
            get
            {
                return YARFU_Model.purge_unused;
            }
            set
            {
                YARFU_Model.purge_unused = value;

            }
        }
        public bool PurgeEnabled
        {
            get
            {
                return YARFU_Model.purge_enabled;
            }
            set
            {
                YARFU_Model.purge_enabled = value;
            }
        }
        public bool Reverse3DView
        {
            get
            {
                return YARFU_Model.reverse_3d_view;
            }
            set
            {
                YARFU_Model.reverse_3d_view = value;
            }
        }
        public bool Recursive
        {
            get
            {
                return YARFU_Model.recursive;
            }
            set
            {
                YARFU_Model.recursive = value;
                // Changing recursion rebuilds the model's family list, so the new search depth
                // takes effect at once.
                YARFU_Model.fill_all_families();
            }
        }

        public bool DestinationEnabled
        {
            get
            {
                return YARFU_Model.destination_enabled;
            }
            set
            {
                YARFU_Model.destination_enabled = value;
            }
        }
        public string SourcePath
        {
            get
            {
                return YARFU_Model.source_path;
            }
            set
            {
                YARFU_Model.source_path = value;
            }
        }

        public string DestinationPath
        {
            get
            {
                return YARFU_Model.destination_path;
            }
            set
            {
                YARFU_Model.destination_path = value;
            }
        }

        public string RegExFilter
        {
            get
            {
                return YARFU_Model.regexfilter;
            }
            set
            {
                YARFU_Model.regexfilter = value;
                // The pattern is stored before refresh_ui runs, so the refresh already sees the
                // new value.
                YARFU_Model.refresh_ui();
            }
        }

        public string RegExMinusFilter
        {
            get
            {
                return YARFU_Model.regexminusfilter;
            }
            set
            {
                YARFU_Model.regexminusfilter = value;
                // Same order as the include filter: store the exclusion pattern first, then
                // refresh.
                YARFU_Model.refresh_ui();
            }
        }

        /// <summary>
        /// Ignores which property the model named and re-raises all five bound names. Any model
        /// change therefore refreshes the paths, the enabled states and the family list together.
        /// </summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // We alert the View to update the textboxes
            RaisePropertyChanged("SourcePath");
            RaisePropertyChanged("DestinationPath");
            RaisePropertyChanged("DestinationEnabled");
            RaisePropertyChanged("UpgradeEnabled");
            RaisePropertyChanged("Families2Upgrade");
        }
        #endregion // ViewModel Methods

    }
}
