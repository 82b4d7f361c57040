/*
 * Drives the installer window's screens and reacts to the bootstrapper engine's detect, plan and
 * apply events. Engine callbacks update bindable state (State, ProgressValue, CurrentAction) under
 * the shared Sync lock and hand screen changes to the UI dispatcher. UI commands start planning
 * through UX.Plan; a successful plan then calls Engine.Apply, and ApplyComplete picks the success
 * page. Each screen is created once and cached, then shown through Instance.Trans with a chosen
 * transition. The InstallCancelled flag links the cancel page to the engine: every progress or
 * message callback answers Cancel once it is set.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.Diagnostics;
using System.Timers;
using System.Threading;
using System.Windows.Interop;

using Octane.Utils;
using Octane.Transitions;
using Octane.Screens;
using Octane.Enums;

namespace Octane
{
    public class ViewModel : NotificationObject
    {
        #region "Properties"        
        /// <summary>
        /// Shown instead of any other screen when UX.AlreadyRunning is true at construction.
        /// </summary>
        private const string AlreadyInstallingError = "Another install of this package is already running. Please wait for the other install to complete before reinstalling this package.";
        
        /// <summary>
        /// Set when the close button opens the cancel-confirm page; ResumeInstallation and
        /// ShowPrevious reset it.
        /// </summary>
        private bool CancelConfirmShown = false;
        /// <summary>
        /// Shared lock taken by the engine callbacks and by the close command, so that State and
        /// InstallCancelled are read and written as a unit.
        /// </summary>
        public static object Sync = new object();
        /// <summary>
        /// Guards only the minimize-animation completion handler.
        /// </summary>
        private static object SyncMin = new object();

        public string DisplayVersion
        {
            get
            {
                string productVersion = UX.Model.Engine.StringVariables["ProductVersion"];
                string[] splitVersion = productVersion.Split('.');
                return "Beta " + splitVersion[0] + "." + splitVersion[1] + "." + splitVersion[2] + " for SketchUp 2016 x64";
            }
        }

        public System.Windows.Controls.ContentControl PreviousScreen { get; set; }

        private SelectDirectory _SelectDirectory = null;

        private Progress _Progress = null;
        private ConfirmCancellation _ConfirmCancellation = null;
        private Cancelled _Cancelled = null;
        private Success _Success = null;
        private Error _Error = null;

        /// <summary>
        /// Tells the shared uninstall/repair confirm page which action it confirms; the two Confirm
        /// commands set it before they show that page.
        /// </summary>
        bool _IsRepair = false;
        public bool IsRepair
        {
            get { return _IsRepair; }
            set
            {
                if (_IsRepair == value)
                {
                    return;
                }

                _IsRepair = value;
                RaisePropertyChanged(() => IsRepair);
            }
        }

        private UninstallConfirm _UninstallConfirm = null;
        private UninstallRepair _UninstallRepair = null;
        private UninstallSuccess _UninstallSuccess = null;

        /// <summary>
        /// Window handle passed to Engine.Apply in PlanComplete, so it has to be set before any
        /// plan finishes.
        /// </summary>
        public IntPtr ViewWindowHandle { get; set; }

        public RootView Instance { get; set; }

        /// <summary>
        /// Records the state at the moment the plan succeeded; ApplyComplete compares the current
        /// State with it before it overwrites State.
        /// </summary>
        public InstallationState PreApplyState { get; set; }

        /// <summary>
        /// Chosen by the command that starts planning. PlanPackageBegin and
        /// Bootstrapper_ExecuteBegin also read it to decide which packages to skip and whether to
        /// clear the plugin folder.
        /// </summary>
        ProgressType _ProgressType = ProgressType.Installing;
        public ProgressType ProgressType
        {
            get { return _ProgressType; }
            set
            {
                if (_ProgressType == value)
                {
                    return;
                }

                _ProgressType = value;
                RaisePropertyChanged(() => ProgressType);
                // ProgressTitle is computed from ProgressType, so bound views need a second
                // notification to refresh the title.
                RaisePropertyChanged(() => ProgressTitle);
            }
        }

        public string ProgressTitle
        {
            get
            {
                // Any value not listed here gives null, which leaves the bound title empty.
                switch (ProgressType)
                {
                    case ProgressType.Installing:
                        return "INSTALLATION";
                    case ProgressType.Repairing:
                        return "REPAIRING INSTALLATION";
                    case ProgressType.Uninstalling:
                        return "UNINSTALLING OCTANERENDER";
                }
                return null;
            }
        }

        InstallationState _State = InstallationState.Initializing;
        public InstallationState State
        {
            get { return _State; }
            set
            {
                if (_State == value)
                {
                    return;
                }

                _State = value;
                RaisePropertyChanged(() => State);
            }
        }

        string _CurrentAction = null;
        public string CurrentAction
        {
            get
            {
                // A null or blank action reads as a placeholder, so the progress page never shows
                // empty text before the first MSI message arrives.
                return string.IsNullOrWhiteSpace(_CurrentAction) ?
                    "Initializing ..." : _CurrentAction;
            }
            set
            {
                if (_CurrentAction == value)
                {
                    return;
                }

                _CurrentAction = value;
                RaisePropertyChanged(() => CurrentAction);
            }
        }

        bool _AvailableSpaceError = false;
        public bool AvailableSpaceError
        {
            get { return _AvailableSpaceError; }
            set
            {
                if (_AvailableSpaceError == value)
                {
                    return;
                }

                _AvailableSpaceError = value;
                RaisePropertyChanged(() => AvailableSpaceError);
            }
        }

        bool _Notx64System = false;
        public bool Notx64System
        {
            get { return _Notx64System; }
            set
            {
                if (_Notx64System == value)
                {
                    return;
                }

                _Notx64System = value;
                RaisePropertyChanged(() => Notx64System);
            }
        }

        bool _NoFolderSelected = false;
        public bool NoFolderSelected
        {
            get { return _NoFolderSelected; }
            set
            {
                if (_NoFolderSelected == value)
                {
                    return;
                }

                _NoFolderSelected = value;
                RaisePropertyChanged(() => NoFolderSelected);
            }
        }

        bool _LicenseAccepted = false;
        public bool LicenseAccepted
        {
            get { return _LicenseAccepted; }
            set
            {
                if (_LicenseAccepted == value)
                {
                    return;
                }

                _LicenseAccepted = value;
                RaisePropertyChanged(() => LicenseAccepted);
            }
        }

        string _ErrorMessage = null;
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                if (_ErrorMessage == value)
                {
                    return;
                }

                _ErrorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }


        double _ProgressValue = 0;
        public double ProgressValue
        {
            get { return _ProgressValue; }
            set
            {
                if (_ProgressValue == value)
                {
                    return;
                }

                _ProgressValue = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }

        bool _InstallCancelled = false;
        public bool InstallCancelled
        {
            get { return _InstallCancelled; }
            set
            {
                if (_InstallCancelled == value)
                {
                    return;
                }

                _InstallCancelled = value;
                RaisePropertyChanged(() => InstallCancelled);
            }
        }

        /// <summary>
        /// Backed directly by UX.Model, so a directory chosen here is the one Install copies into
        /// the engine's InstallFolder variable.
        /// </summary>
        public string InstallDirectory
        {
            get { return UX.Model.InstallDirectory; }
            set
            {
                if (UX.Model.InstallDirectory == value)
                {
                    return;
                }
                UX.Model.InstallDirectory = value;
                RaisePropertyChanged(() => InstallDirectory);
                RaisePropertyChanged(() => UX.Model.ExecutablePath);
            }
        }

        #endregion
        #region "ICommands"

        public ICommand ViewLicenseTermsCommand
        {
            // Each getter call builds a new command instance; no command state is kept between
            // bindings.
            get { return new DelegateCommand(ViewLicenseTerms); }
        }

        public ICommand InstallCommand
        {
            get
            {
                // The button is enabled only while CanInstall holds; the wrapper is expected to
                // re-query it as the flags it reads change.
                return new AutoCanExecuteCommandWrapper(
                    new DelegateCommand(Install, CanInstall));
            }
        }

        private bool CanInstall()
        {
            // Requires all three conditions: license accepted, a folder chosen, and a 64-bit OS.
            // Each of the two flags is refreshed by RetrySpace or the directory selection.
            return LicenseAccepted && !NoFolderSelected && Environment.Is64BitOperatingSystem;
        }

        public ICommand UninstallCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        // ProgressType has to be set before UX.Plan, because the plan and execute
                        // callbacks read it to choose package states.
                        ProgressType = ProgressType.Uninstalling;
                        UX.Plan(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall);
                    });
            }
        }

        public ICommand RepairCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        ProgressType = ProgressType.Repairing;
                        UX.Plan(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair);
                    });
            }
        }

        public ICommand RetrySpaceCommand
        {
            get { return new DelegateCommand(RetrySpace); }
        }

        public ICommand ConfirmCancelCommand
        {
            get { return new DelegateCommand(ConfirmCancellation); }
        }

        public ICommand ResumeInstallationCommand
        {
            get { return new DelegateCommand(ResumeInstallation); }
        }

        public ICommand CancelInstallationCommand
        {
            get { return new DelegateCommand(CancelInstallation); }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        CloseInstaller();
                    });
            }
        }

        public ICommand LaunchCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        LaunchApplication();
                    });
            }
        }

        /// <summary>
        /// Both version commands rebuild the default path with a different year segment and then
        /// re-check disk space.
        /// </summary>
        public ICommand SelectDirectory2015
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        PerformSelectVersion(2015);
                    });
            }
        }

        public ICommand SelectDirectory2016
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        PerformSelectVersion(2016);
                    });
            }
        }

        public ICommand SelectDirectoryCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        PerformSelectDirectory();
                    });
            }
        }

        public ICommand ConfirmUninstallCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        // Uninstall and repair share one confirm page; IsRepair is the only thing
                        // that tells the two cases apart.
                        IsRepair = false;
                        ShowUninstallConfirm();
                    });
            }
        }

        public ICommand ConfirmRepairCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        IsRepair = true;
                        ShowUninstallConfirm();
                    });
            }
        }
        #endregion
        #region "Methods"
        public ViewModel(RootView _Instance)
        {
            // The default target sits under the roaming AppData folder. The Plugins subfolder is
            // created up front so it exists even before any install runs.
            InstallDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SketchUp\\SketchUp 2016\\SketchUp";
            var pluginDirectory = InstallDirectory + "\\Plugins";
            if (!System.IO.Directory.Exists(pluginDirectory))
            {
                System.IO.Directory.CreateDirectory(pluginDirectory);
            }
            Instance = _Instance;
            Notx64System = !Environment.Is64BitOperatingSystem;

            // With another instance running, the constructor stops here and subscribes to no
            // engine events, so this window can only show the error and close.
            if (UX.AlreadyRunning)
            {
                ErrorMessage = AlreadyInstallingError;
                ShowError();
                return;
            }

            // Every engine event is wired here once; the handlers below may run on the engine's
            // thread, which is why they lock Sync and use UX.Dispatcher for page changes.
            UX.Model.Bootstrapper.PlanPackageBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageBeginEventArgs>(this.PlanPackageBegin);
            UX.Model.Bootstrapper.PlanComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs>(this.PlanComplete);
            UX.Model.Bootstrapper.ApplyBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyBeginEventArgs>(this.ApplyBegin);
            UX.Model.Bootstrapper.ExecuteMsiMessage += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteMsiMessageEventArgs>(this.Bootstrapper_ExecuteMsiMessage);
            UX.Model.Bootstrapper.Error += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs>(this.ExecuteError);
            UX.Model.Bootstrapper.ApplyComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs>(this.ApplyComplete);
            UX.Model.Bootstrapper.Progress += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ProgressEventArgs>(this.ProgressChanged);
            UX.Model.Bootstrapper.DetectPackageComplete += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs>(this.DetectPackageCompleted);
            UX.Model.Bootstrapper.ExecuteBegin += new EventHandler<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteBeginEventArgs>(this.Bootstrapper_ExecuteBegin);
        }

        private void Bootstrapper_ExecuteBegin( object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteBeginEventArgs e)
        {
            // During an install, any existing plugin subfolder is deleted recursively before
            // execution starts, so files left over from an earlier install are not mixed with the
            // new ones.
            var dllPath = InstallDirectory + "\\Plugins\\octane_render";

            if( ProgressType == ProgressType.Installing && Directory.Exists(dllPath))
            {
                try
                {
                    Directory.Delete(dllPath, true);
                }
                catch( Exception ex )
                {
                    // A failed delete only raises a warning box; the install continues with
                    // whatever files remain.
                    System.Windows.MessageBox.Show("There was an error while trying to remove the previously created directory." + ex.Message, "Notification" + Environment.NewLine + Environment.NewLine, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void Bootstrapper_ExecuteMsiMessage( object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteMsiMessageEventArgs e)
        {
            lock (Sync)
            {
                // ActionData text is shown as-is, while ActionStart text is trimmed to the part
                // after the last colon. Start messages that contain "CustomAction" never change
                // the display.
                if (e.MessageType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.InstallMessage.ActionData)
                {
                    CurrentAction = e.Message; 
                }
                else if (e.MessageType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.InstallMessage.ActionStart && !e.Message.Contains("CustomAction"))
                {
                    // For example, "Action 1:2: Copy files" has its last colon before " Copy
                    // files", so it displays "Copy files". Text without the "Action " prefix or a
                    // colon is shown unchanged.
                    if (e.Message.StartsWith("Action ") && e.Message.IndexOf(":") != -1)
                    {
                        try
                        {
                            CurrentAction = e.Message.Substring(e.Message.LastIndexOf(":") + 1).Trim();
                        }
                        catch
                        {
                            CurrentAction = e.Message;
                        }
                    }
                    else
                    {
                        CurrentAction = e.Message;
                    }
                }

                // The answer to the engine is how a cancel takes effect: once InstallCancelled is
                // set, the next message callback returns Cancel.
                e.Result = InstallCancelled ?
                    Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel :
                    Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Ok;
            }
        }

        private void ProgressChanged(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ProgressEventArgs e)
        {
            lock (Sync)
            {
                // The engine's overall percentage is copied straight into the bound progress
                // value.
                ProgressValue = e.ProgressPercentage;
                
                // Returns Cancel just like the message handler does, so whichever callback comes
                // first after a cancel stops the apply.
                e.Result = InstallCancelled ?
                    Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel :
                    Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Ok;
            }
        }

        private void DetectPackageCompleted(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs e)
        {
            // The two prerequisite packages are ignored. Every other detected package sets State
            // and drives the first screen, so with several such packages the last one reported
            // decides what is shown.
            if (e.PackageId != "NetFx40Web" && e.PackageId != "FlashMsi")
            {
                lock (Sync)
                {
                    if (e.State == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present)
                    {
                        State = InstallationState.DetectedPresent;
                    }
                    else
                    {
                        State = InstallationState.DetectedAbsent;
                    }


                    UX.Dispatcher.Invoke((Action)delegate
                    {
                        // An installed product leads to the uninstall/repair choice. Otherwise the
                        // directory page opens and RetrySpace checks the default path at once, so
                        // the Install button reflects the free space.
                        if (State == InstallationState.DetectedPresent)
                        {
                            ShowUninstallRepair(TransitionType.SlideAndFade);
                        }
                        else
                        {
                            ShowSelectDirectory();
                            RetrySpace();
                        }
                    });
                }
            }
        }

        private void PlanPackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanPackageBeginEventArgs e)
        {
            lock (Sync)
            {
                // FlashMsi is planned only for an install below Windows 8, and only when the
                // registry key at UX.RegistryFlashLocation has no CurrentVersion value. Any
                // registry exception is swallowed, which leaves the engine's requested state
                // unchanged.
                if (e.PackageId == "FlashMsi")
                {
                    if (UX.WinVersion >= WindowsVersion.Win8 || ProgressType != ProgressType.Installing)
                    {
                        e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; //Skip
                    }
                    else
                    {
                        try
                        {
                            using (Microsoft.Win32.RegistryKey flashKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UX.RegistryFlashLocation))
                            {
                                if (flashKey != null)
                                {
                                    var flashVersion = flashKey.GetValue("CurrentVersion");
                                    if (flashVersion != null)
                                    {
                                        e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; //Skip
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // A repair never plans the NetFx40Web framework package.
                if (ProgressType == ProgressType.Repairing && e.PackageId == "NetFx40Web") //for repair, do not install framework
                {
                    e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; //Skip
                }

                // The package named by the MbaNetfxPackageId engine variable is always skipped,
                // but only when that variable is defined.
                if (UX.Model.Engine.StringVariables.Contains("MbaNetfxPackageId") && e.PackageId.Equals(UX.Model.Engine.StringVariables["MbaNetfxPackageId"], StringComparison.Ordinal))
                {
                    e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.None; //Skip
                }
            }
        }

        private void PlanComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs e)
        {
            lock (Sync)
            {
                // On success, the state is captured before it moves to Applying, and then Apply
                // starts with the window handle as owner. On failure the error page is shown
                // before State becomes Failed.
                if (Hresult.Succeeded(e.Status))
                {
                    PreApplyState = State;
                    State = InstallationState.Applying;

                    UX.Model.Engine.Apply(ViewWindowHandle);
                }
                else
                {
                    UX.Dispatcher.Invoke((Action)delegate
                    {
                        ErrorMessage = "Installation failed, please try again. [0]";
                        ShowError();
                    });

                    State = InstallationState.Failed;
                }
            }
        }

        private void ApplyBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyBeginEventArgs e)
        {
            UX.Dispatcher.Invoke((Action)delegate
            {
                // The progress page appears as soon as apply begins, whichever action (install,
                // repair or uninstall) was planned.
                ShowProgress(TransitionType.Slide);
            });
        }

        private void ExecuteError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            lock (Sync)
            {
                // Errors are reported only when the user has not cancelled; after a cancel the
                // engine is told to cancel instead of showing an error page.
                if (!InstallCancelled)
                {
                    State = InstallationState.Failed;

                    // Error code 1602 goes to the cancelled page. Any other code shows the
                    // engine's own error text on the error page.
                    if (e.ErrorCode == 1602)
                    {
                        UX.Dispatcher.Invoke((Action)delegate
                        {
                            ShowCancelled();
                        });
                    }
                    else
                    {
                        UX.Dispatcher.Invoke((Action)delegate
                        {
                            ErrorMessage = e.ErrorMessage;
                            ShowError();
                        });
                    }
                }
                else
                {
                    e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                }
            }
        }

        private void ApplyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e)
        {
            // The engine status is stored before any check, so UX.Model.Result is set even for a
            // cancelled or failed apply.
            UX.Model.Result = e.Status;
            // A cancelled apply returns here and leaves the cancelled page that CancelInstallation
            // already showed.
            if (e.Result == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel)
            {
                return;
            }

            // A failed status changes no screen here; ExecuteError handles failures. Only a
            // successful apply can reach the success pages.
            if (Hresult.Succeeded(e.Status))
            {
                lock (Sync)
                {
                    // State moves to Applied only when it differs from the state captured before
                    // apply.
                    if (State != PreApplyState)
                    {
                        State = Hresult.Succeeded(e.Status) ? InstallationState.Applied : InstallationState.Failed;
                    }

                    if (State == InstallationState.Applied) {
                        // Waits one second (while still holding Sync) before switching pages, so
                        // the final progress value stays visible briefly.
                        Thread.Sleep(1000);
                        
                        // ProgressType picks the uninstall success page or the install/repair
                        // success page.
                        if (ProgressType == ProgressType.Uninstalling) {
                            UX.Dispatcher.Invoke((Action)delegate
                            {
                                ShowUninstallSuccess();
                            });
                        } else {
                            UX.Dispatcher.Invoke((Action)delegate
                            {
                                ShowSuccess();
                            });
                        }
                    }
                }
            }
        }

        public string LicenseTermsUrl
        {
            get { return "http://docs.example/manuals/Sketchup/?page_id=712"; }
        }

        private void ViewLicenseTerms()
        {
            System.Diagnostics.Process.Start(LicenseTermsUrl);
        }

        private void Install()
        {
            ProgressType = ProgressType.Installing;
            // The engine reads the target folder from its InstallFolder variable, so it has to be
            // written before planning starts.
            UX.Model.Engine.StringVariables["InstallFolder"] = UX.Model.InstallDirectory;
            UX.Plan(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install);
        }

        private void RetrySpace()
        {
            // The literal is the placeholder prompt text; a directory equal to it counts as no
            // folder and skips the space check.
            if (InstallDirectory == "Please Select Sketchup Folder")
            {
                NoFolderSelected = true;
                return;
            }
            try
            {
                // Only the drive root is checked, for example "C:\" for any folder on drive C. Any
                // exception from the check counts as too little space, which disables Install.
                AvailableSpaceError = !Octane.Utils.General.IsEnoughSpace(System.IO.Path.GetPathRoot(InstallDirectory));
            }
            catch
            {
                AvailableSpaceError = true;
            }
        }

        private void PerformSelectVersion(int year)
        {
            // The year replaces only the version segment of the default AppData-relative path; no
            // folder picker is shown.
            InstallDirectory = string.Format("{0}\\SketchUp\\SketchUp {1}\\SketchUp", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), year);
            RetrySpace();
        }

        private void PerformSelectDirectory()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            var result = dlg.ShowDialog();
            // Cancelling the dialog leaves the current directory and every flag unchanged.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // A folder chosen here clears the no-folder flag before the new path is applied and
            // its space is checked.
            NoFolderSelected = false;
            InstallDirectory = dlg.SelectedPath;
            RetrySpace();
        }

        private void LaunchApplication()
        {
            // A missing executable shows the error page and keeps the installer open instead of
            // trying to start it.
            if (!File.Exists(UX.Model.ExecutablePath))
            {
                ErrorMessage = "The main executable couldn't be found !";
                ShowError();
                return;
            }

            System.Diagnostics.Process.Start(UX.Model.ExecutablePath);
            // The installer closes only after the start call returns without throwing.
            CloseInstaller();
        }

        private void ConfirmCancellation()
        {
            ShowConfirmCancellation();
        }

        private void CancelInstallation()
        {
            // This flag makes the next engine callback return Cancel. Setting State to Applied
            // lets the close command shut the window directly, with no further confirmation.
            InstallCancelled = true;
            State = InstallationState.Applied;
            ShowCancelled();
        }

        private void ResumeInstallation()
        {
            // Resuming goes back to the progress page while an apply runs. It also does so when no
            // earlier page is recorded. Otherwise it returns to the page shown before the confirm
            // dialog. Either way the close button asks for confirmation again.
            CancelConfirmShown = false;
            if (State == InstallationState.Applying || Instance.Trans.PreviousPage == null)
            {
                ShowProgress(TransitionType.Fade);
            }
            else
            {
                ShowPrevious();
            }
        }

        #endregion
        #region "Control Box Events"

        public ICommand MinimizeCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        AnimateMinimize();
                    });
            }
        }

        private void AnimateMinimize()
        {
            // The window shrinks to nothing, then minimizes, then is restored to full scale while
            // hidden.
            ScaleDown();
        }

        private void ScaleDown()
        {
            ScaleTransform scale = new ScaleTransform();
            // Scaling around the centre point (0.5, 0.5) makes the window collapse toward its
            // middle over 300 ms.
            Instance.RenderTransformOrigin = new System.Windows.Point(.5, .5);
            Instance.RenderTransform = scale;
            DoubleAnimation anim = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
            anim.Completed += new EventHandler(anim_Completed);
            // The same animation drives both axes, so Completed may be raised once for each;
            // anim_Completed guards against a repeat.
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
        }

        private void anim_Completed(object sender, EventArgs e)
        {
            lock (SyncMin)
            {
                // Only the first completion minimizes the window and resets the scale; a later
                // call finds it already minimized and does nothing.
                if (Instance.WindowState != WindowState.Minimized)
                {
                    Instance.WindowState = WindowState.Minimized;
                    ScaleBack();
                }
            }
        }

        private void ScaleBack()
        {
            ScaleTransform scale = new ScaleTransform();

            Instance.RenderTransformOrigin = new System.Windows.Point(.5, .5);
            Instance.RenderTransform = scale;
            // A zero-length animation from 0 to 1 puts the scale back to full size at once, so the
            // window is not invisible when restored.
            DoubleAnimation anim = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(0));
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
        }
        
        public ICommand CloseWindowCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate
                    {
                        // Once the run has finished or failed, or another instance is running,
                        // closing needs no confirmation; otherwise the cancel-confirm page is
                        // shown.
                        if (State == InstallationState.Applied || State == InstallationState.Failed || UX.AlreadyRunning)
                        {
                            CloseInstaller();
                        }
                        else
                        {
                            lock (Sync)
                            {
                                // CancelConfirmShown stops repeated close clicks from stacking
                                // confirm pages. ResumeInstallation clears it again when the
                                // user resumes.
                                if (CancelConfirmShown)
                                {
                                    return;
                                }
                                CancelConfirmShown = true;
                                ConfirmCancellation();
                            }
                        }
                    });
            }
        }

        private void CloseInstaller()
        {
            // BeginInvoke at Send priority queues the close at the highest dispatcher priority and
            // returns at once, so engine threads and UI commands can both call this.
            UX.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)delegate
            {
                AnimateCloseWindow();
            });
        }

        private void AnimateCloseWindow()
        {
            // A 50 ms fade from full opacity to clear runs before the window closes.
            DoubleAnimation anim = new DoubleAnimation()
            {
                From = 1.0,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(50)
            };

            // The window closes only when the fade completes, not when the storyboard starts.
            anim.Completed += new EventHandler(CloseWindowAnimation_Completed);
            Storyboard.SetTarget(anim, Instance);
            Storyboard.SetTargetProperty(anim, new PropertyPath(UIElement.OpacityProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(anim);
            sb.Begin();
        }

        void CloseWindowAnimation_Completed(object sender, EventArgs e)
        {
            UX.Dispatcher.Invoke((Action)delegate
            {
                Instance.Close();
            });
        }
        #endregion
        #region "Screen State Handlers"
        /// <summary>
        /// Each Show method sets the transition first, creates its page on first use, and reuses
        /// that cached instance afterwards, so a page keeps its control state between visits.
        /// </summary>
        private void ShowSelectDirectory()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.SlideAndFade;
            if (_SelectDirectory == null)
            {
                _SelectDirectory = new SelectDirectory();
            }
            Instance.Trans.ShowPage(_SelectDirectory);
        }

        /// <summary>
        /// The caller picks the transition: Slide when apply begins, Fade when resuming from the
        /// confirm page.
        /// </summary>
        private void ShowProgress(TransitionType TType)
        {
            Instance.Trans.TransitionType = TType;
            if (_Progress == null)
            {
                _Progress = new Progress();
            }
            Instance.Trans.ShowPage(_Progress);
        }

        private void ShowConfirmCancellation()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_ConfirmCancellation == null)
            {
                _ConfirmCancellation = new ConfirmCancellation();
            }
            Instance.Trans.ShowPage(_ConfirmCancellation);
        }

        private void ShowCancelled()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_Cancelled == null)
            {
                _Cancelled = new Cancelled();
            }
            Instance.Trans.ShowPage(_Cancelled);
        }

        private void ShowSuccess()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_Success == null)
            {
                _Success = new Success();
            }
            Instance.Trans.ShowPage(_Success);
        }

        private void ShowError()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_Error == null)
            {
                _Error = new Error();
            }
            Instance.Trans.ShowPage(_Error);
        }

        private void ShowUninstallConfirm()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_UninstallConfirm == null)
            {
                _UninstallConfirm = new UninstallConfirm();
            }
            Instance.Trans.ShowPage(_UninstallConfirm);
        }

        /// <summary>
        /// The caller passes the transition; detection uses SlideAndFade for this first screen.
        /// </summary>
        private void ShowUninstallRepair(TransitionType TType)
        {
            Instance.Trans.TransitionType = TType;
            if (_UninstallRepair == null)
            {
                _UninstallRepair = new UninstallRepair();
            }
            Instance.Trans.ShowPage(_UninstallRepair);
        }

        private void ShowUninstallSuccess()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            if (_UninstallSuccess == null)
            {
                _UninstallSuccess = new UninstallSuccess();
            }
            Instance.Trans.ShowPage(_UninstallSuccess);
        }

        private void ShowPrevious()
        {
            Instance.Trans.TransitionType = Octane.Transitions.TransitionType.Fade;
            // Clears the close-confirm guard, so a later close click can ask again.
            CancelConfirmShown = false;
            // With no previous page recorded, the current page is shown again instead.
            if (Instance.Trans.PreviousPage != null)
            {
                Instance.Trans.ShowPage(Instance.Trans.PreviousPage);
            }
            else if (Instance.Trans.CurrentPage != null)
            {
                Instance.Trans.ShowPage(Instance.Trans.CurrentPage);
            }
        }
        #endregion
    }
}
