/*
 * Holds the state of an installer wizard's single window and moves it between screens named by the
 * Install enum. The ButtonNext and ButtonCancel commands call Next and Cancel, which pick the
 * following or previous screen from CurrentState and call InstallApp. InstallApp records the state
 * and rewrites the visibility, label and text properties that the view binds to. Most setters
 * raise change notifications through the base class helpers. On the folder screen the chosen path
 * is checked against ready fixed drives and then written under HKCU, and the UI culture choice is
 * saved to and read from the same registry area.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using WixWPF;

using WixWPFUI.Resources;

namespace WixWPFUI
{
    public class InstallerInfo : BaseBAObject
    {

        /// <summary>
        /// The chosen installation folder; the constructor replaces this empty value with the
        /// default folder, and Next resets it to that default when validation fails.
        /// </summary>
        private string _commandArgs = string.Empty;

        private bool _isInstalled = false;

        private bool _isBusy = false;

        private bool _hasWix = false;

        private string _message = string.Empty;

        /// <summary>
        /// Matches the culture that index 0 of DefaultUICultureIndex maps to, so the field and the
        /// index agree before either setter runs.
        /// </summary>
        private string _defaultUICulture = "en-US";

        private string _buttonOneName;
        private string _buttonTwoName;
        private string _buttonThreeName;
        private string _buttonFourName;

        private string _textBlockOne;
        private string _textBlockTwo;

        
        private string _whatToDoCheckBoxText;
        private bool _whatToDoCheck;
        private bool _whatToDoVisibility;

        /// <summary>
        /// Visibility flags are plain booleans; the view is expected to convert them to element
        /// visibility.
        /// </summary>
        private bool _buttonOneVisibility;
        private bool _buttonOneIsEnabled;
        private bool _buttonTwoVisibility;
        private bool _buttonThreeVisibility;
        private bool _buttonFourVisibility;

        private bool _stackPanelOneVisibility;
        private bool _stackPanelTwoVisibility;
        private bool _stackPanelThreeVisibility;
        private bool _stackPanelFourVisibility;

        private bool _removeAllDataCheckBoxVisibility;

        private bool _licenseCheck;
        /// <summary>
        /// Mirrors the last value given to LicenseCheck. InstallApp reads it so that a license
        /// already accepted is not reset when the user steps back to the license or welcome screen.
        /// </summary>
        private bool _licenseCheckLock;

        private bool _listBoxVisibility;

        private string _licenseDocument;

        /// <summary>
        /// Version fields feed the update, old-version and current-version texts; a null value
        /// formats as empty text.
        /// </summary>
        private Version _oldVersion;
        private Version _curVersion;

        public InstallerInfo()
        {
            _buttonOneVisibility = false;
            _buttonOneIsEnabled = true;
            _buttonTwoVisibility = false;
            _buttonThreeVisibility = false;
            _buttonFourVisibility = false;

            _stackPanelOneVisibility = false;
            _stackPanelTwoVisibility = false;
            _stackPanelThreeVisibility = false;
            
            _licenseCheck = false;

            // The license text comes from the resource file and is shown on the license screen,
            // where StackPanelTwoVisibility is true.
            LicenseDocument = Resource.License;

            // CanCancel and CanNext always return true, so neither command needs to raise
            // CanExecuteChanged.
            ButtonCancel = new Command(CanCancel, Cancel);
            ButtonNext = new Command(CanNext, Next);



            // Default folder: on 64-bit Windows the 32-bit Program Files folder, e.g. C:\Program
            // Files (x86)\DraraZo; otherwise Program Files, e.g. C:\Program Files\DraraZo.
            if (Environment.Is64BitOperatingSystem)
            {
                _commandArgs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\DraraZo";
            }
            else
            {
                _commandArgs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\DraraZo";
            }

            // Set on the field, not the property, so no notification is raised and
            // DefaultAppCulture keeps its initial "en-US".
            _defaultUICultureIndex = 0;
            
        }

        public Version OldVersion
        {
            get { return _oldVersion; } 
            set
            {
                _oldVersion = value;
                RaisePropertyChanged("OldVersion");
            }
        }

        public Version CurVersion
        {
            get { return _curVersion; }
            set {
                _curVersion = value;
                RaisePropertyChanged("CurVersion");
            }
        }



        /// <summary>
        /// Moves forward one screen based on CurrentState. Screens such as TheInstallationProcess,
        /// TheInstallationIsComplete, RemovalCompleted and CurentVersion have no forward step here,
        /// so the command does nothing there.
        /// </summary>
        private void Next()
        {
            switch (CurrentState)
            {
                case Install.Welcom:

                    InstallApp(Install.LicenseAgreement);
                    break;
                case Install.LicenseAgreement:

                    InstallApp(Install.SelectInstallation);
                    break;
                case Install.SelectInstallation:

                    // The folder is written to the registry only after it passes CheckPath, and
                    // only then does the wizard advance to the confirmation screen, which shows
                    // this folder.
                    if (CheckPath(CommandArgs))
                    {
                        AppPath();
                        InstallApp(Install.Install);
                    }
                    else
                    {
                        // On a rejected folder the user stays on the selection screen and the
                        // folder is reset to the same default the constructor picks.
                        MessageBox.Show(Resource.PathDoesNotExist);
                        if (Environment.Is64BitOperatingSystem)
                        {
                            CommandArgs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\DraraZo";
                        }
                        else
                        {
                            CommandArgs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\DraraZo";
                        }
                    }
                    break;
                case Install.Install:
                    InstallApp(Install.TheInstallationProcess);
                    break;
                case Install.TheInstallationProcess:
                    break;
                case Install.TheInstallationIsComplete:
                    break;
                case Install.Uninstall:
                    InstallApp(Install.RemovalProcess);
                    break;
                case Install.RemovalCompleted:
                    break;
                case Install.CurentVersion:
                    break;
                default:
                    break;
            }
            // ButtonOneIsEnabled depends on CurrentState in its getter, so it is re-announced
            // after any state change.
            OnPropertyChanged("ButtonOneIsEnabled");
        }

        private bool CanNext()
        {
            return true;
        }

        private bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Moves back one screen. In CurentVersion this command goes forward to RemovalProcess
        /// instead, and most later screens ignore it.
        /// </summary>
        private void Cancel()
        {
            switch (CurrentState)
            {
                case Install.Welcom:
                    break;
                case Install.LicenseAgreement:
                    InstallApp(Install.Welcom);
                    break;
                case Install.SelectInstallation:
                    InstallApp(Install.LicenseAgreement);
                    break;
                case Install.Install:
                    InstallApp(Install.SelectInstallation);
                    break;
                case Install.InstallingApplications:
                    InstallApp(Install.TheInstallationProcess);
                    break;
                case Install.TheInstallationProcess:
                    break;
                case Install.TheInstallationIsComplete:
                    break;
                case Install.Uninstall:
                    break;
                case Install.RemovalCompleted:
                    break;
                case Install.Update:
                    break;
                case Install.UpdateFinal:
                    break;
                case Install.RequestUpdates:
                    break;
                case Install.CurentVersion:
                    InstallApp(Install.RemovalProcess);
                    break;
                default:
                    break;
            }
            OnPropertyChanged("ButtonOneIsEnabled");
        }
        /// <summary>
        /// Accepts a path only if its first three characters, upper-cased, equal the root of a
        /// ready fixed drive. For example "d:\Apps" gives "D:\", which matches when drive D is
        /// fixed and ready; a UNC path or one shorter than three characters returns false. Only the
        /// drive is checked, not whether the folder exists. Any exception, from validation or drive
        /// enumeration, also yields false.
        /// </summary>
        private bool CheckPath(string path)
        {
            if (path.Length >= 3)
                try
                {
                    string rootName = path.Substring(0, 3).ToUpper();

                    // Runs before the drive scan, so malformed input is rejected without
                    // enumerating drives.
                    if (!IsFilePathValid(path))
                        return false;

                    DriveInfo[] drivers = DriveInfo.GetDrives();
                    foreach (DriveInfo drive in drivers)
                    {
                        if (rootName == drive.RootDirectory.Name && drive.IsReady && drive.DriveType == DriveType.Fixed)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            return false;
        }
        /// <summary>
        /// Rejects blank input, paths that Path rejects with ArgumentException, and paths with no
        /// last segment. "C:\DraraZo\" and "C:\" give an empty file name and fail, while
        /// "C:\DraraZo" passes.
        /// </summary>
        public bool IsFilePathValid(string a_path)
        {
            // A null path throws here; CheckPath only calls this with strings of at least three
            // characters and catches any exception.
            if (a_path.Trim() == string.Empty)
            {
                return false;
            }

            string root, name;

            try
            {
                root = Path.GetPathRoot(a_path);
                name = Path.GetFileName(a_path);
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (name.Trim() == string.Empty)
            {
                return false;
            }
            else if (root.IndexOfAny(Path.GetInvalidPathChars()) >=0)
            {
                return false;
            }
            else if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Records the new state first, then sets every element the screen needs. Some cases leave
        /// flags unset (RemovalCompleted and UpdateFinal skip ButtonTheeVisibility; RequestUpdates,
        /// OldVersion and Error skip StackPanelFourVisibility and texts), so those keep whatever
        /// the previous screen set.
        /// </summary>
        public void InstallApp(Install install)
        {           
            CurrentState = install;
            switch (install)
            {
                case Install.Welcom:
                    
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;

                    // If the license was not accepted, Next is re-enabled here, because entering
                    // the license screen disabled it through LicenseCheck.
                    if (!LicenseCheckLock)
                        ButtonOneIsEnabled = true;

                    ListBoxVisibility = true;

                    TextBlockOne = Resource.Welcom;
                    TextBlockTwo = Resource.AboutWelcomP1;

                    ButtonOneName = Resource.Next;
                    ButtonTwoName = Resource.Cancel;
                    ButtonThreeName = Resource.Overview;
                    // The four wizard pages set CurrentStep 0 to 3; a changed value makes the
                    // setter call InstallApp again with the step cast to Install.
                    CurrentStep = 0;
                    break;
                case Install.LicenseAgreement:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = false;
                    StackPanelTwoVisibility = true;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;

                    // With no prior acceptance this sets LicenseCheck to false, which also sets
                    // ButtonOneIsEnabled to false, so Next stays disabled until the checkbox is
                    // ticked. If the license was accepted earlier, the lock keeps both as they
                    // are.
                    if (!LicenseCheckLock)
                        LicenseCheck = false;
                    ListBoxVisibility = true;

                    ButtonOneName = Resource.Next;
                    ButtonTwoName = Resource.Back;

                    CurrentStep = 1;
                    break;
                case Install.SelectInstallation:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = true;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = true;

                    TextBlockOne = Resource.SelectingTheFolderForInstallation;
                    TextBlockTwo = Resource.ChooseTheInstallationDirectoryOfTheApplication;

                    ButtonOneName = Resource.Next;
                    ButtonTwoName = Resource.Back;
                    CurrentStep = 2;
                    break;
                case Install.Install:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = true;

                    ButtonOneName = Resource.Install;
                    ButtonTwoName = Resource.Back;

                    TextBlockOne = Resource.InstallDraraZo;
                    // Shows the folder that passed CheckPath, on a separate line under the label.
                    TextBlockTwo = Resource.TheInstallationFolder + "\n" + CommandArgs;

                    CurrentStep = 3;
                    break;
                case Install.TheInstallationProcess:

                    // The forward button is hidden while installation runs; only the second
                    // button, labelled Cancel, remains.
                    ButtonOneVisibility = false;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = true;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = false;

                    TextBlockOne = Resource.InstallingDraraZo;
                    TextBlockTwo = String.Empty;
                    // Message holds the progress text shown during the process screens, starting
                    // with a preparation text.
                    Message = Resource.PreparingToInstall;
                    ButtonTwoName = Resource.Cancel;
                    break;
                case Install.TheInstallationIsComplete:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = true;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = true;
                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = false;

                    TextBlockOne = Resource.InstallDraraZoCompP1 + "\n" + Resource.InstallDraraZoCompP2;
                    TextBlockTwo = String.Empty;

                    // The same checkbox text and the fourth button both use the start-application
                    // resource on the completion screen.
                    WhatToDoCheckBoxText = Resource.StartTheApplication;

                    ButtonOneName = Resource.Close;
                    ButtonFourName = Resource.StartTheApplication;
                    break;
                case Install.Uninstall:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = false;
                    // Shows the remove-all-data checkbox; its label is set through
                    // WhatToDoCheckBoxText although WhatToDoVisibility stays false.
                    RemoveAllDataCheckBoxVisibility = true;
                    ListBoxVisibility = false;

                    TextBlockOne = Resource.UnInstallDraraZo;
                    TextBlockTwo = String.Empty;

                    WhatToDoCheckBoxText = Resource.DeleteAllApplicationData;

                    ButtonOneName = Resource.Uninstall;
                    break;
                case Install.RemovalProcess:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = true;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = false;

                    TextBlockOne = Resource.UnInstallingDraraZo;
                    TextBlockTwo = String.Empty;
                    Message = Resource.PreparationForRemoval;
                    // On the removal screen the first button is relabelled Cancel while the second
                    // stays hidden.
                    ButtonOneName = Resource.Cancel;
                    break;
                case Install.RemovalCompleted:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonFourVisibility = false;

                    ButtonOneName = Resource.Close;

                    TextBlockOne = Resource.UnInstallDraraZoCompP1 + "\n" + Resource.UnInstallDraraZoCompP2;
                    TextBlockTwo = String.Empty;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;
                    ListBoxVisibility = false;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    break;
                case Install.Update:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;
                    ListBoxVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;

                    TextBlockOne = Resource.UpdateDraraZo;
                    // The texts place the installed version ({0}) and the new one ({1}); a null version
                    // gives an empty place.
                    TextBlockTwo = string.Format(Resource.UpVersionP4 + " " + Resource.UpVersionP5, OldVersion, CurVersion);

                    ButtonOneName = Resource.Update;
                    break;
                case Install.UpdateProcess:

                    ButtonOneVisibility = false;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = true;

                    WhatToDoVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    ListBoxVisibility = false;

                    TextBlockOne = Resource.UpdateDraraZo;
                    TextBlockTwo = String.Empty;
                    Message = Resource.PreparingToInstall;
                    ButtonTwoName = Resource.Cancel;
                    break;
                case Install.UpdateFinal:

                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonFourVisibility = true;

                    ButtonOneName = Resource.Close;

                    TextBlockOne = Resource.UpdateDraraZoCompP1 + "\n" + Resource.UpdateDraraZoCompP2;
                    TextBlockTwo = String.Empty;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;
                    ListBoxVisibility = false;

                    RemoveAllDataCheckBoxVisibility = false;

                    ButtonFourName = Resource.StartTheApplication;

                    break;
                case Install.RequestUpdates:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonFourVisibility = false;

                    ButtonOneName = Resource.RequestUpdates;

                    StackPanelOneVisibility = false;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    ListBoxVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    break;
                case Install.OldVersion:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonFourVisibility = false;

                    ButtonOneName = Resource.Close;

                    // OldVersion fills the {0} place in the first text; CurVersion is appended by
                    // concatenation, so a null version leaves only the text and the full stop.
                    TextBlockOne = string.Format(Resource.UpVersionP1, OldVersion) + " " + Resource.UpVersionP2;
                    TextBlockTwo = Resource.UpVersionP3 + " " + CurVersion + ".";

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    ListBoxVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    break;
                case Install.CurentVersion:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = true;
                    ButtonTheeVisibility = false;
                    ButtonFourVisibility = false;

                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;

                    WhatToDoVisibility = false;
                    // Offers uninstall from the current-version screen: the second button reads
                    // Uninstall and the remove-all-data checkbox is shown.
                    RemoveAllDataCheckBoxVisibility = true;
                    ListBoxVisibility = false;

                    ButtonTwoName = Resource.Uninstall;
                    ButtonOneName = Resource.Close;
                    
                    TextBlockOne = Resource.CurVersion;
                    TextBlockTwo = Resource.CurVersion1 + " " + CurVersion;


                    WhatToDoCheckBoxText = Resource.DeleteAllApplicationData;


                    break;
                // The error screen sets only buttons and panels; the texts stay as the previous
                // screen left them.
                case Install.Error:
                    ButtonOneVisibility = true;
                    ButtonTwoVisibility = false;
                    ButtonFourVisibility = false;

                    ButtonOneName = Resource.Close;
                    StackPanelOneVisibility = true;
                    StackPanelTwoVisibility = false;
                    StackPanelThreeVisibility = false;
                    StackPanelFourVisibility = false;
                    ListBoxVisibility = false;
                    RemoveAllDataCheckBoxVisibility = false;
                    break;
                default:
                    break;
            }
        }

        public Command ButtonCancel { get; private set; }

        public Command ButtonNext { get; private set; }

        public string LicenseDocument
        {
            get { return _licenseDocument; }
            set
            {
                _licenseDocument = value;
                RaisePropertyChanged("LicenseDocument");
            }
        }
        /// <summary>
        /// The state is changed and announced only when it differs, so re-entering the same screen
        /// raises no CurrentState notification.
        /// </summary>
        private Install _currentState;
        public Install CurrentState
        {
            get { return _currentState; }
            set
            {
                if (_currentState != value)
                {
                    _currentState = value;
                    RaisePropertyChanged("CurrentState");
                }
            }
        }


        private int _currentStep;
        public int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                if (_currentStep != value)
                {
                    // _currentStep is stored before InstallApp runs, so when that call sets the
                    // same step again the equality check ends the re-entry. A step set from a
                    // binding also drives the screen change.
                    _currentStep = value;
                    RaisePropertyChanged("CurrentStep");
                    InstallApp((Install)value);
                }
            }
        }

        private int _progressBarValue;
        /// <summary>
        /// No equality check: every assignment raises a notification, even when the value is
        /// unchanged.
        /// </summary>
        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                _progressBarValue = value;
                RaisePropertyChanged("ProgressBarValue");
            }
        }

        

        public string ButtonOneName
        {
            get { return _buttonOneName; }
            set
            {
                _buttonOneName = value;
                RaisePropertyChanged("ButtonOneName");
            }
        }

        public string TextBlockOne
        {
            get { return _textBlockOne; }
            set
            {
                _textBlockOne = value;
                RaisePropertyChanged("TextBlockOne");
            }
        }

        public string TextBlockTwo
        {
            get { return _textBlockTwo; }
            set
            {
                _textBlockTwo = value;
                RaisePropertyChanged("TextBlockTwo");
            }
        }

        public string ButtonTwoName
        {
            get { return _buttonTwoName; }
            set
            {
                _buttonTwoName = value;
                RaisePropertyChanged("ButtonTwoName");
            }
        }

        public string ButtonThreeName
        {
            get { return _buttonThreeName; }
            set
            {
                _buttonThreeName = value;
                RaisePropertyChanged("ButtonThreeName");
            }
        }

        public string ButtonFourName
        {
            get { return _buttonFourName; }
            set
            {
                _buttonFourName = value;
                RaisePropertyChanged("ButtonFourName");
            }
        }
       
        public string WhatToDoCheckBoxText
        {
            get { return _whatToDoCheckBoxText; }
            set
            {
                _whatToDoCheckBoxText = value;
                RaisePropertyChanged("WhatToDoCheckBoxText");
            }
        }

        public bool ButtonOneVisibility
        {
            get { return _buttonOneVisibility; }
            set
            {
                _buttonOneVisibility = value;
                RaisePropertyChanged("ButtonOneVisibility");
            }
        }

        public bool ButtonOneIsEnabled
        {
            get
            {
                // On the license screen an accepted license enables the button regardless of the
                // stored flag; on every other screen the stored flag decides.
                if (_licenseCheck && CurrentState == Install.LicenseAgreement)
                {
                    return true;
                }
                else
                {
                    return _buttonOneIsEnabled;
                }
            }
            set
            {
                _buttonOneIsEnabled = value;
                RaisePropertyChanged("ButtonOneIsEnabled");
            }
        }

        public bool ButtonTwoVisibility
        {
            get { return _buttonTwoVisibility; }
            set
            {
                _buttonTwoVisibility = value;
                RaisePropertyChanged("ButtonTwoVisibility");
            }
        }

        public bool ButtonTheeVisibility
        {
            get { return _buttonThreeVisibility; }
            set
            {
                _buttonThreeVisibility = value;
                RaisePropertyChanged("ButtonTheeVisibility");
            }
        }

        public bool ButtonFourVisibility
        {
            get { return _buttonFourVisibility; }
            set
            {
                _buttonFourVisibility = value;
                RaisePropertyChanged("ButtonFourVisibility");
            }
        }

       
       
        public bool StackPanelOneVisibility
        {
            get { return _stackPanelOneVisibility; }
            set
            {
                _stackPanelOneVisibility = value;
                RaisePropertyChanged("StackPanelOneVisibility");
            }
        }

        public bool RemoveAllDataCheckBoxVisibility
        {
            get { return _removeAllDataCheckBoxVisibility; }
            set
            {
                _removeAllDataCheckBoxVisibility = value;
                RaisePropertyChanged("RemoveAllDataCheckBoxVisibility");
            }
        }

        public bool ListBoxVisibility
        {
            get { return _listBoxVisibility; }
            set
            {
                _listBoxVisibility = value;
                RaisePropertyChanged("ListBoxVisibility");
            }
        }

        public bool StackPanelTwoVisibility
        {
            get { return _stackPanelTwoVisibility; }
            set
            {
                _stackPanelTwoVisibility = value;
                RaisePropertyChanged("StackPanelTwoVisibility");
            }
        }

        public bool StackPanelThreeVisibility
        {
            get { return _stackPanelThreeVisibility; }
            set
            {
                _stackPanelThreeVisibility = value;
                RaisePropertyChanged("StackPanelThreeVisibility");
            }
        }

        public bool StackPanelFourVisibility
        {
            get { return _stackPanelFourVisibility; }
            set
            {
                _stackPanelFourVisibility = value;
                RaisePropertyChanged("StackPanelFourVisibility");
            }
        }

        
        public bool WhatToDoCheck
        {
            get { return _whatToDoCheck; }
            set
            {
                _whatToDoCheck = value;
                RaisePropertyChanged("WhatToDoCheck");
            }
        }

        public bool WhatToDoVisibility
        {
            get { return _whatToDoVisibility; }
            set
            {
                _whatToDoVisibility = value;
                RaisePropertyChanged("WhatToDoVisibility");
            }
        }

        /// <summary>
        /// Ticking or clearing the license checkbox sets the button flag and the lock to the same
        /// value, then re-announces ButtonOneIsEnabled because its getter also reads the license
        /// state.
        /// </summary>
        public bool LicenseCheck
        {
            get { return _licenseCheck; }
            set
            {
                _licenseCheck = value;
                ButtonOneIsEnabled = value;
                LicenseCheckLock = value;
                RaisePropertyChanged("LicenseCheck");
                OnPropertyChanged("ButtonOneIsEnabled");
            }
        }

        /// <summary>
        /// Raises no notification; it is read only by InstallApp and written only through
        /// LicenseCheck.
        /// </summary>
        public bool LicenseCheckLock
        {
            get {
                return _licenseCheckLock; }
            set { _licenseCheckLock = value; }
        }



        private bool _isDraraZoInstalled;
        public bool IsDraraZoInstalled
        {
            get { return _isDraraZoInstalled; }
            set
            {
                _isDraraZoInstalled = value;
                RaisePropertyChanged("IsDraraZoInstalled");
            }
        }

        bool IsZZLauncherInstalled = false;
        public bool IsZzLauncherInstalled
        {
            get { return IsZZLauncherInstalled; }
            set
            {
                IsZZLauncherInstalled = value;
                RaisePropertyChanged("IsZzLauncherInstalled");
            }
        }

        #region OldCustomProp
        /// <summary>
        /// When AppPath runs, this folder has passed CheckPath, so it has no trailing separator and
        /// "\DraraZo.exe" can be appended directly.
        /// </summary>
        public string CommandArgs
        {
            get { return _commandArgs; }
            set
            {
                _commandArgs = value;
                RaisePropertyChanged("CommandArgs");
                // Also re-announces CanUninstall and CanInstall; a binding that re-reads them runs
                // their getters, which can switch the screen.
                OnPropertiesChanged("CommandArgs", "CanUninstall", "CanInstall");
            }
        }

        /// <summary>
        /// Reading this property has a side effect: when WiX is present and the product is not
        /// installed it shows the welcome screen before returning true.
        /// </summary>
        public bool CanInstall
        {
            get
            {
                if (_hasWix && !_isInstalled)
                {
                    InstallApp(Install.Welcom);
                }

                return _hasWix && !_isInstalled;
            }
        }

        /// <summary>
        /// Reading this property switches to the uninstall screen whenever the product is
        /// installed.
        /// </summary>
        public bool CanUninstall
        {
            get 
            {
                if (_isInstalled)
                {
                    InstallApp(Install.Uninstall);
                }

                return _isInstalled;
            }
        }

        public bool IsInstalled
        {
            get
            {
                return _isInstalled;
            }
            set
            {
                _isInstalled = value;
                // Announcing CanInstall and CanUninstall lets bindings re-read them, and those
                // getters then pick the welcome or uninstall screen.
                OnPropertiesChanged("IsInstalled", "CanInstall", "CanUninstall");
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set 
            {
                _isBusy = value;
                OnPropertiesChanged("IsBusy");
            }
        }

        public bool HasWix
        {
            get
            {
                return _hasWix;
            }
            set 
            {
                _hasWix = value;
                // ShowWixMissing depends on this flag, so it is announced here as well.
                OnPropertiesChanged("HasWix", "CanInstall", "ShowWixMissing");
            }        
        }

        /// <summary>
        /// True only when WiX is absent and the product is not installed.
        /// </summary>
        public bool ShowWixMissing
        {
            get 
            {
                return !_hasWix && !_isInstalled;
            }

        }

        public string Message
        {
            get 
            {
                return _message;
            }
            set 
            {
                _message = value;
                OnPropertiesChanged("Message");
            }
        }

        public string DefaultAppCulture
        {
            get
            {
                return _defaultUICulture;
            }
            set
            {
                _defaultUICulture = value;
                OnPropertiesChanged("DefaultAppCulture");
            }
        }

        private int _defaultUICultureIndex;
        /// <summary>
        /// Maps index 0, 1 and 2 to en-US, ru-RU and uk-UA. Any other index is stored but leaves
        /// DefaultAppCulture unchanged, for example 5 keeps the previous culture.
        /// </summary>
        public int DefaultUICultureIndex
        {
            get
            {
                return _defaultUICultureIndex;
            }
            set
            {
                _defaultUICultureIndex = value;

                switch (_defaultUICultureIndex)
                {
                    case 0:
                        DefaultAppCulture = "en-US";
                        break;
                    case 1:
                        DefaultAppCulture = "ru-RU";
                        break;
                    case 2:
                        DefaultAppCulture = "uk-UA";
                        break;
                    default:
                        break;
                }

                OnPropertiesChanged("DefaultUICultureIndex");
            }
        }

        /// <summary>
        /// Stores the current DefaultAppCulture under the application's key in HKCU; CreateSubKey
        /// opens the key or creates it. Registry errors are swallowed, so a failed write leaves no
        /// trace.
        /// </summary>
        public void ChangeStartupLanguage(string culture)
        {
            try
            {
                RegistryKey baseKey = Registry.CurrentUser;
                using (RegistryKey newKey = baseKey.CreateSubKey(@"Software\LannoLia\ZZ Photo"))
                {
                    newKey.SetValue("DefaultUICulture", DefaultAppCulture);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Under HKCU, stores the exe path as the key's default value and the folder as "Path". For
        /// example: "C:\Program Files (x86)\DraraZo\DraraZo.exe" and "C:\Program Files
        /// (x86)\DraraZo". Registry errors are swallowed.
        /// </summary>
        private void AppPath()
        {
            try
            {
                RegistryKey baseKey = Registry.CurrentUser;
                using (RegistryKey newKey = baseKey.CreateSubKey(@"Software\LannoLia\ZZ Photo\App Path"))
                {
                    newKey.SetValue("", CommandArgs + "\\DraraZo.exe");
                    newKey.SetValue("Path", CommandArgs);
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Reads the culture stored by ChangeStartupLanguage. A missing key returns an empty
        /// string; a missing value makes GetValue return null, ToString then throws, and the catch
        /// also returns an empty string.
        /// </summary>
        public static string GetLanguage()
        {
            try
            {
                RegistryKey baseKey = Registry.CurrentUser;
                // Opened with write access, although only a read follows; the using block disposes
                // the key after the read.
                baseKey = baseKey.OpenSubKey(@"Software\LannoLia\ZZ Photo\", true);

                if (baseKey != null)
                    using (baseKey)
                        return baseKey.GetValue("DefaultUICulture").ToString();

                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion
    }
}
