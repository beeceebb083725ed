/*
 * Binding layer for the upgrade window: each bound property reads and writes state held on the
 * YARFU_Model instance, so the model owns the values, not this class. Some setters also start
 * model work, such as refilling the family list when Recursive changes or refreshing when a filter
 * changes. Model_PropertyChanged relays model notifications to the view as a fixed set of property
 * names. The button commands pass clicks on to the model's button handlers through RelayCommand.
 * YARFU_Model must be assigned before the view reads any bound property, because every getter
 * except ApplicationTitle dereferences it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Data;
using System.ComponentModel;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB; 
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using System.Collections.ObjectModel;
using static YARFU.Model.YARFU_Model;

namespace YARFU.ViewModel
{
    public class YARFU_ViewModel : INotifyPropertyChanged
    {
        #region RelayCommand Class

        // Generic class is designed to work with any ViewModel thats uses ICommand e.g Prism etc 
        public class RelayCommand : ICommand
        {
            #region Fields

            /// <summary>
            /// Wrapped delegates; _canExecute may be null, and then the command is always enabled.
            /// </summary>
            readonly Action<object> _execute;
            readonly Predicate<object> _canExecute;

            #endregion // Fields

            #region Constructors

            public RelayCommand(Action<object> execute)
                : this(execute, null)
            {
            }

            /// <summary>
            /// Throws ArgumentNullException for a null execute delegate, so Execute never has to
            /// check it.
            /// </summary>
            public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            {
                if (execute == null)
                    throw new ArgumentNullException("execute");

                _execute = execute;
                _canExecute = canExecute;
            }

            #endregion // Constructors

            #region ICommand Members

            [DebuggerStepThrough]
            public bool CanExecute(object parameter)
            {
                return _canExecute == null ? true : _canExecute(parameter);
            }

            /// <summary>
            /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries
            /// CanExecute on its own input events instead of this class raising the event.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            /// <summary>
            /// A null parameter is replaced with the string "&lt;N/A&gt;", so the wrapped action
            /// always receives an argument that is not null.
            /// </summary>
            public void Execute(object parameter)
            {
                if (parameter != null)
                {
                    _execute(parameter);
                }
                else
                {
                    _execute("<N/A>");
                }
                
            }

            #endregion // ICommand Members
        }

        #endregion //RelayCommand Class
        
        #region Events related to Binding
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check covers the case where no binding has subscribed yet.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Bound Properties
        public string ApplicationTitle
        {
            get
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                string productName = FileVersionInfo.GetVersionInfo(assembly.Location).ProductName;

                var version = assembly.GetName().Version;
                var versionString = $"{version.Major}.{version.Minor}.{version.Build}";

                var devString = " * PREVIEW DEVELOPMENT VERSION *";

                var titleText = $"{productName} v{versionString}" + devString;

                return titleText;
            }
        }


        /// <summary>
        /// Returns the model's collection object itself, so items the model adds or removes reach
        /// the view through ObservableCollection notifications. Replacing the whole collection is
        /// announced only through Model_PropertyChanged.
        /// </summary>
        public ObservableCollection<Family2Upgrade> Families2Upgrade
        {
            get
            {
                return YARFU_Model.families2upgrade;
            }
            set
            {
                YARFU_Model.families2upgrade = value;
            }
        }

        public int SelectedPreviewIndex
        {
            get
            {
                return YARFU_Model.selected_preview_index;
            }

            // Only index 1 enables the 3D view choice, and any other index disables it. The change
            // is raised for Set3DViewEnabled, not for SelectedPreviewIndex itself.
            set
            {
                YARFU_Model.selected_preview_index = value;

                if (SelectedPreviewIndex == 1)
                {
                    Set3DViewEnabled = true;

                }
                else
                {
                    Set3DViewEnabled = false;
                }

                this.RaisePropertyChanged("Set3DViewEnabled");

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

        /// <summary>
        /// Also written by the SelectedPreviewIndex setter, which keeps it in step with the preview
        /// choice.
        /// </summary>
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

            // Runs fill_all_families right after storing the flag, so the model already sees the
            // new value when it refills.
            set
            {
                YARFU_Model.recursive = value;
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

            // Stores the include pattern before calling refresh_ui, so each value the binding
            // pushes triggers a refresh that uses it.
            set
            {
                YARFU_Model.regexfilter = value;
                YARFU_Model.refresh_ui();
            }

        }

        public string RegExMinusFilter
        {
            get
            {
                return YARFU_Model.regexminusfilter;
            }

            // Same store-then-refresh order as RegExFilter, applied to the exclusion pattern.
            set
            {
                YARFU_Model.regexminusfilter = value;
                YARFU_Model.refresh_ui();
            }

        }




        /// <summary>
        /// Ignores which model property changed and re-raises these five names every time; any
        /// other bound property the model alters is not refreshed by this handler.
        /// </summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {



            this.RaisePropertyChanged("SourcePath");
            this.RaisePropertyChanged("DestinationPath");
            this.RaisePropertyChanged("DestinationEnabled");
            this.RaisePropertyChanged("UpgradeEnabled");
            this.RaisePropertyChanged("Families2Upgrade");

        }





        /// <summary>
        /// Backing model assigned by the launching command before the window is shown; all bound
        /// properties and commands go through it.
        /// </summary>
        internal Model.YARFU_Model YARFU_Model
        {
            get
            {
                return this._YARFU_Model;
            }
            set
            {
                this._YARFU_Model = value;
            }
        }
        private Model.YARFU_Model _YARFU_Model;

        #endregion // Bound Properties



        #region ICommand
        #region ButtonBrowseSource
        /// <summary>
        /// Returns a command that selects the source folder.
        /// </summary>
        public ICommand ButtonBrowseSource
        {
            // Each read of a command property builds a new RelayCommand; the parameter o is
            // ignored and the click goes to the model's handler.
            get { return new RelayCommand(o => YARFU_Model.button_select_source()); }
        }
        #endregion

        #region ButtonBrowseDestination
        /// <summary>
        /// Returns a command that selects the destination folder.
        /// </summary>
        public ICommand ButtonBrowseDestination
        {
            get { return new RelayCommand(o => YARFU_Model.button_select_destination()); }
        }
        #endregion

        #region ButtonClose
        /// <summary>
        /// Returns a command that closes the window.
        /// </summary>
        public ICommand ButtonClose
        {
            get { return new RelayCommand(o => YARFU_Model.button_close()); }
        }
        #endregion

        #region ButtonUpgrade
        /// <summary>
        /// Returns a command that upgrades the families.
        /// </summary>
        public ICommand ButtonUpgrade
        {
            get { return new RelayCommand(o => YARFU_Model.button_upgrade()); }
        }
        #endregion

        #endregion

    }
}
