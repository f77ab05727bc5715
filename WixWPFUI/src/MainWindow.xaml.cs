/*
 * Runs the setup window of a WiX Burn bootstrapper application. Engine callbacks and button
 * handlers pass Install states to InstallData.InstallApp, and InstallData is the InstallerInfo
 * object set as the window's DataContext. Detection ends in OnDetectComplete, which compares an
 * installed version read from the engine with this assembly's product version to pick the first
 * screen. A button calls Engine.Plan with an install or uninstall action and sets FinishState;
 * OnPlanComplete then calls Apply, and the progress callbacks fill the progress bar and, at
 * completion, hand FinishState to InstallData unless OnError has set IsError. A cancel the user
 * confirms is stored in WixResult, and AnswerCancel returns it to the engine from the cache,
 * progress and MSI message callbacks.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Windows.Shell;

using WixWPF;
using System.Text.RegularExpressions;
using StartupEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.StartupEventArgs;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace WixWPFUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : BaseBAWindow
    {

        #region PrivateFields

        /// <summary>
        /// Lock that Button_Click holds for the whole of its state switch, including while any
        /// confirmation message box is open. It is created in the constructor, and no other member
        /// here takes it.
        /// </summary>
        private object thisLock;

        #endregion PrivateFields

        #region Methods
        /// <summary>
        /// Calls the base handler first and then AnswerCancel. Once the user has confirmed a
        /// cancel, cache acquisition is answered with Cancel as well, not only execution.
        /// </summary>
        public override void OnCacheAcquireBegin(WPFBootstrapperEventArgs<CacheAcquireBeginEventArgs> args)
        {
            base.OnCacheAcquireBegin(args);
            AnswerCancel(args.Arguments);
        }

        #region Constructors

        /// <summary>
        /// InitializeComponent has to run before the DataContext is set, because it builds the
        /// elements whose bindings read InstallData.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Loaded += this.OnWindowLoaded;
            thisLock = new Object();

            // FinishState is the state handed to InstallData when apply reaches 100% or completes.
            // Its default here is the install-complete screen, and the Update and Uninstall
            // buttons overwrite it before their plan starts.
            _finishState = Install.TheInstallationIsComplete;
            // set the DataContext
            this.InstallData = new InstallerInfo();
           
        }

        #endregion Constructors

    
        #endregion Methods
        #region EventHandlers

        /// <summary>
        /// Handles the main action button, and InstallData.CurrentState decides what the press
        /// means: start an install, an update or an uninstall plan; cancel a running removal; or
        /// close the window on a final screen. States without a case do nothing.
        /// </summary>
        void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // IsBusy stays true after a press that passes the guard below. In this window it is
            // set back to false only in the guard's else branch, in the other click handlers' else
            // branches, and at the end of OnDetectComplete.
            InstallData.IsBusy = true;
            var button = sender as Button;
            // The handler runs only when the sender is a Button with content and an engine is
            // available. Otherwise it clears IsBusy again and returns without acting.
            if (button != null && button.Content != null && this.Bootstrapper != null && base.Bootstrapper.Engine != null)
            {
               
                switch (InstallData.CurrentState)
                {
                        
                    case Install.Install:
                        // The path picked in OnButtonFolderClick is stored in
                        // InstallData.CommandArgs. Here it is written into the engine's
                        // "CommandArgs" string variable before planning, so the plan and apply
                        // that follow can see it.
                        base.Bootstrapper.Engine.StringVariables["CommandArgs"] = InstallData.CommandArgs;
                        // Plan only starts the engine's planning. OnPlanComplete then calls Apply,
                        // and FinishState, which is set right after, is read later by OnProgress
                        // and OnExecuteComplete once the apply reaches its end.
                        base.Bootstrapper.Engine.Plan(LaunchAction.Install);
                        FinishState = Install.TheInstallationIsComplete;
                        break;
                    case Install.Update:
                        base.Bootstrapper.Engine.Plan(LaunchAction.Install);
						 // Unlike the Install case, the Update case moves InstallData to
						 // UpdateProcess right away. It does not write CommandArgs into the
						 // engine.
						 InstallData.InstallApp(Install.UpdateProcess);
                        FinishState = Install.UpdateFinal;
                        break;
                    case Install.TheInstallationIsComplete:
                        // Calls ChangeStartupLanguage with the literal "languege" before closing.
                        // ButtonStart_OnClick does the same on both final screens.
                        InstallData.ChangeStartupLanguage("languege");
                       
                        this.Close();
                         break;
                    case Install.UpdateFinal:
                        this.Close();
                        break;
                    case Install.Uninstall:
                        // Starts an uninstall plan. When it finishes, FinishState makes the
                        // progress handlers show RemovalCompleted.
                        base.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
                        FinishState = Install.RemovalCompleted;
                        break;
                    case Install.RemovalProcess:
                        // Button one is the Cancel of the removal.
                        ConfirmCancel();
                        break;
                    case Install.RemovalCompleted:
                        // The application data folder is removed only when WhatToDoCheck is set. A
                        // failed delete shows a message box, and the window closes afterwards in
                        // both cases.
                        if (InstallData.WhatToDoCheck) RemoveTheApplicationData();
                        this.Close();
                        break;

                    case Install.OldVersion:
                        this.Close();
                        break;
                    case Install.CurentVersion:
                        this.Close();
                        break;
                    case Install.Error:
                        this.Close();
                        break;
                }
            }
            else
            {
                InstallData.IsBusy = false;
                return;
            }
        }

        /// <summary>
        /// Opens the link's target through Process.Start with the URI text, so the shell's default
        /// handler for that scheme opens it. A link with no NavigateUri is ignored.
        /// </summary>
        void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null && link.NavigateUri != null)
            {
                System.Diagnostics.Process.Start(link.NavigateUri.ToString());
            }
        }

        /// <summary>
        /// Cancel means different things by state. On Welcom it asks for confirmation, while the
        /// installation or the update runs it asks whether to cancel it, and on CurentVersion it
        /// starts an uninstall instead of leaving.
        /// </summary>
        void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // Same guard as OnButtonClick. A press in a state without a case below leaves IsBusy
            // true.
            InstallData.IsBusy = true;

            var button = sender as Button;
            if (button != null && button.Content != null && this.Bootstrapper != null && base.Bootstrapper.Engine != null)
            {


                switch (InstallData.CurrentState)
                {

                    // On the welcome screen, No keeps the setup open with WixResult set to
                    // Continue. Yes sets Cancel, asks the engine for an uninstall plan through
                    // TryDelete, and closes the window.
                    case Install.Welcom:
                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                            WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {

                            WixResult = Result.Continue;
                        }
                        else
                        {
                            WixResult = Result.Cancel;
                            // TryDelete swallows any exception from Plan, so the Close call that
                            // follows still runs.
                            TryDelete();
                            this.Close();
                        }
                        break;
                    case Install.TheInstallationProcess:
                    case Install.UpdateProcess:
                        ConfirmCancel();
                        break;
                    case Install.TheInstallationIsComplete:
                        this.Close();
                        break;
                    // On the screen for an identical installed version, Cancel starts an uninstall
                    // plan. RemovalCompleted becomes the finish state, as with the Uninstall
                    // button.
                    case Install.CurentVersion:
                        base.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
                        FinishState = Install.RemovalCompleted;
                        break;
                    case Install.Error:
                        TryDelete();
                        this.Close();
                        break;


                }

            }
            else
            {
                InstallData.IsBusy = false;
                return;
            }

        }

        /// <summary>
        /// Requests an uninstall plan. Any exception from the engine call is caught and dropped, so
        /// that callers can close the window straight after.
        /// </summary>
        private void TryDelete()
        {
            try
            {
                base.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Lets the user pick the install folder with a Windows Forms folder dialog. Only an OK
        /// result changes InstallData.CommandArgs, so Cancel keeps the earlier value.
        /// </summary>
        void OnButtonFolderClick(object sender, RoutedEventArgs e)
        {

            var folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the machine's Program Files folder, and the user may create a
            // new folder from it.
            folderDlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            folderDlg.ShowNewFolderButton = true;
            // Show the FolderBrowserDialog.  
            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                InstallData.CommandArgs = folderDlg.SelectedPath;
            }
        }

        #endregion EventHandlers

        /// <summary>
        /// This override and the ones after it with empty bodies do not call the base
        /// implementation, so those engine events get no handling in this window.
        /// </summary>
        public override void OnStartup(WPFBootstrapperEventArgs<StartupEventArgs> args)
        {
           
        }
        public override void OnApplyBegin(WPFBootstrapperEventArgs<ApplyBeginEventArgs> args)
        {
          
        }

        public override void OnDetectUpdateBegin(WPFBootstrapperEventArgs<DetectUpdateBeginEventArgs> args)
        {
            
        }
        public override void OnResolveSource(WPFBootstrapperEventArgs<ResolveSourceEventArgs> args)
        {
          
        }

        public override void OnPlanPackageBegin(WPFBootstrapperEventArgs<PlanPackageBeginEventArgs> args)
        {
           
        }

        public override void OnPlanBegin(WPFBootstrapperEventArgs<PlanBeginEventArgs> args)
        {
            
        }
        public override void OnPlanPackageComplete(WPFBootstrapperEventArgs<PlanPackageCompleteEventArgs> args)
        {
           
        }
        public override void OnPlanRelatedBundle(WPFBootstrapperEventArgs<PlanRelatedBundleEventArgs> args)
        {
          
        }

        public override void OnDetectUpdateComplete(WPFBootstrapperEventArgs<DetectUpdateCompleteEventArgs> args)
        {
           
        }

        public override void OnDetectForwardCompatibleBundle(WPFBootstrapperEventArgs<DetectForwardCompatibleBundleEventArgs> args)
        {
           
        }

        /// <summary>
        /// Attached to Loaded in the constructor but has no body, so loading the window triggers
        /// nothing extra.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
           
        }
        
        #region Structs
        /// <summary>
        /// When the wrapper passes IsValid and the engine's suggested result is None, this sets the
        /// wrapper's Cancel flag. In every other case the args are left untouched.
        /// </summary>
        public override void OnApplyComplete(WPFBootstrapperEventArgs<ApplyCompleteEventArgs> args)
        {
            if (IsValid(args))
            {
                if (Result.None.Equals(args.Arguments.Result))
                {
                    args.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Copies the engine's execute percentage straight into the bound progress value, then
        /// answers Cancel if the user has confirmed one.
        /// </summary>
        public override void OnExecuteProgress(WPFBootstrapperEventArgs<ExecuteProgressEventArgs> args)
        {
            InstallData.ProgressBarValue = args.Arguments.ProgressPercentage;
            AnswerCancel(args.Arguments);
        }

        /// <summary>
        /// Once the user has confirmed a cancel, the engine's progress callbacks answer Cancel, and
        /// the engine stops the apply and rolls it back.
        /// </summary>
        private void AnswerCancel(ResultEventArgs args)
        {
            // Only Cancel is passed on. Continue, Suspend and the default value leave the engine's
            // own result unchanged.
            if (WixResult == Result.Cancel)
            {
                args.Result = Result.Cancel;
            }
        }

        /// <summary>
        /// Asks, as the close button does, whether to stop the installation; a yes is answered to
        /// the engine at its next progress callback.
        /// </summary>
        private void ConfirmCancel()
        {
            // With Yes and No as the only buttons, No gives Continue and Yes gives Cancel. The
            // stored value takes effect at the next callback that calls AnswerCancel.
            WixResult = System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No ? Result.Continue : Result.Cancel;
        }
        #endregion Structs

        /// <summary>
        /// The engine's Installed flag only ever sets IsZzLauncherInstalled to true here, never to
        /// false. OnDetectComplete later uses that flag to choose between the Uninstall and Welcome
        /// screens.
        /// </summary>
        public override void OnDetectBegin(WPFBootstrapperEventArgs<DetectBeginEventArgs> args)
        {
            if (args.Arguments.Installed)
            {
                InstallData.IsZzLauncherInstalled = true;
            }
            
        }

        public override void OnDetectPackageBegin(WPFBootstrapperEventArgs<DetectPackageBeginEventArgs> args)
        {


        }

        /// <summary>
        /// Chooses the first screen from the detected versions. OldVersion is read only when the
        /// engine defines DraraZoOLD. CurVersion comes from this UI assembly's own product version,
        /// not from the DraraZoCUR variable, whose presence only decides whether it is set at all.
        /// Both checks guard on NumericVariables but read VersionVariables.
        /// </summary>
        public override void OnDetectComplete(WPFBootstrapperEventArgs<DetectCompleteEventArgs> args)
        {
            if (Bootstrapper != null && base.Bootstrapper.Engine != null && base.Bootstrapper.Engine.NumericVariables != null)
            {
                if (base.Bootstrapper.Engine.VersionVariables.Contains("DraraZoOLD"))
                {
                    InstallData.OldVersion = base.Bootstrapper.Engine.VersionVariables["DraraZoOLD"];
                }

            }

            if (Bootstrapper != null && base.Bootstrapper.Engine != null && base.Bootstrapper.Engine.NumericVariables != null)
            {
                if (base.Bootstrapper.Engine.VersionVariables.Contains("DraraZoCUR"))
                {
                    InstallData.CurVersion = new Version(System.Windows.Forms.Application.ProductVersion);
                }

            }
           

            if (InstallData.OldVersion == new Version(0, 0, 0, 0)) {
                InstallData.IsDraraZoInstalled = false; } else { InstallData.IsDraraZoInstalled = true; }

            if (InstallData.IsDraraZoInstalled)
            {
                if (InstallData.CurVersion == InstallData.OldVersion)
                {
                    InstallData.InstallApp(Install.CurentVersion);
                }
                else if (InstallData.CurVersion > InstallData.OldVersion)
                {
                    InstallData.InstallApp(Install.Update);
                }
                else if (InstallData.CurVersion < InstallData.OldVersion)
                {
                    InstallData.InstallApp(Install.OldVersion);
                }
            }
            else
            {

                // When no older version was found but the engine reported the bundle installed in
                // OnDetectBegin, the first screen is Uninstall. Otherwise it is the welcome
                // screen.
                if (InstallData.IsZzLauncherInstalled)
                {
                    InstallData.InstallApp(Install.Uninstall);

                }
                else
                {
                    InstallData.InstallApp(Install.Welcom);
                }





            }
            // Detection is the point where IsBusy is cleared after the first screen has been
            // chosen. The button handlers leave it set once they act.
            InstallData.IsBusy = false;

        }


        public override void OnDetectPackageComplete(WPFBootstrapperEventArgs<DetectPackageCompleteEventArgs> args)
        {
            // Present or Superseded both count as installed, but OnDetectComplete later recomputes
            // IsDraraZoInstalled from OldVersion and replaces this value.
            if (args.Arguments.PackageId == "DraraZo")
            {
                if (args.Arguments.State == PackageState.Present || args.Arguments.State == PackageState.Superseded)
                {
                    InstallData.IsDraraZoInstalled = true;
                }

            }
        }



        #region Methods

        /// <summary>
        /// Turns each MSI message into a line in InstallData.Message. The patterns are tried in a
        /// fixed order, and the first one whose captured remainder has any non-whitespace text ends
        /// the search.
        /// </summary>
        public override void OnExecuteMsiMessage(WPFBootstrapperEventArgs<ExecuteMsiMessageEventArgs> args)
        {
            // The cancel answer is given before the IsValid check, so a confirmed cancel reaches
            // the engine even when the message itself is not handled.
            AnswerCancel(args.Arguments);
            if (IsValid(args))
            {
                try
                {
                    // A message with "1:" anywhere in it returns early and leaves
                    // InstallData.Message as it was. For example, "Error 1: x" stops here, and the
                    // later patterns are never tried.
                    string Pattern = "1:(.+)";
                    Regex Regex = new Regex(Pattern);
                    // Regex.Match searches the whole message. When nothing matches,
                    // Groups[1].Value is an empty string, so the whitespace check falls through to
                    // the next pattern. A null message makes Match throw, and the catch below
                    // absorbs it.
                    Match Match = Regex.Match(args.Arguments.Message);
                    string Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {

                        return;
                    }
                    // The dot after each action name matches any single character. For
                    // "FindRelatedProducts. Searching for related applications" the capture is "
                    // Searching for related applications", with its leading space kept.
                    Pattern = "FindRelatedProducts.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "MigrateFeatureStates.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "InstallValidate.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "AppSearch.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "LaunchConditions.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "CostInitialize.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "FileCost.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "GenerateScript.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RemoveExistingProducts.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "ProcessComponents.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "UnpublishFeatures.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "StopServices.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "DeleteServices.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RemoveRegistryValues.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RemoveShortcuts.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "CreateShortcuts.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RemoveFiles.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "CreateFolders.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "InstallFiles.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "WriteRegistryValues.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "InstallServices.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "StartServices.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RegisterUser.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RegisterProduct.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "PublishFeatures.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "PublishProduct.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "ProcessComponents.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "UnpublishFeatures.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    // Matching is case-sensitive, so "Copying file:" is caught here, while
                    // messages with a capitalised "File:" fall through to the later "File:"
                    // pattern.
                    Pattern = "Copying file:(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    Pattern = "RollbackCleanup.(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    // For this pattern the captured text is dropped, and a fixed line is shown
                    // instead.
                    Pattern = "Found application:(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = "Found application...";
                        return;
                    }

                    // The captured path is shown with "Copying file:" added in front. For example,
                    // "File: a.dll" becomes "Copying file: a.dll".
                    Pattern = "File:(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = "Copying file:"+ Message;
                        return;
                    }

                    Pattern = "Folder:(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }

                    // The fallback needs "Action ", then exactly nine non-space characters, then
                    // some text. For "Action 12:34:56: Costing" the nine characters are
                    // "12:34:56:" and the capture is " Costing".
                    Pattern = @"Action \S{9}(.+)";
                    Regex = new Regex(Pattern);
                    Match = Regex.Match(args.Arguments.Message);
                    Message = Match.Groups[1].Value;
                    if (!string.IsNullOrWhiteSpace(Message))
                    {
                        InstallData.Message = Message;
                        return;
                    }






                }
                catch (Exception)
                {
                    
                }

            }

        }
		
        /// <summary>
        /// Answers a pending cancel first, then updates the bar. Only a reported value of exactly
        /// 100 hands FinishState to InstallData, so a run that ends below 100 relies on
        /// OnExecuteComplete instead.
        /// </summary>
        public override void OnProgress(WPFBootstrapperEventArgs<ProgressEventArgs> args)
        {
            AnswerCancel(args.Arguments);
            InstallData.ProgressBarValue = args.Arguments.ProgressPercentage;
            // IsError blocks the finish screen so that it cannot replace the Error screen that
            // OnError has already shown.
            if (args.Arguments.ProgressPercentage == 100)
            {
                if (!IsError) InstallData.InstallApp(FinishState);

            }
        }

        /// <summary>
        /// Applies the same finish state as OnProgress at 100%, so both callbacks may pass the same
        /// state one after the other.
        /// </summary>
        public override void OnExecuteComplete(WPFBootstrapperEventArgs<ExecuteCompleteEventArgs> args)
        {
            if (!IsError) InstallData.InstallApp(FinishState);
        }
		
		public override void OnPlanComplete(WPFBootstrapperEventArgs<PlanCompleteEventArgs> args)
        {
            // A negative plan status is an HRESULT failure, and then Apply is not called.
            // IntPtr.Zero passes no parent window handle to the engine.
            if (IsValid(args) && args.Arguments.Status >= 0 && this.Bootstrapper != null && base.Bootstrapper.Engine != null)
            {
                base.Bootstrapper.Engine.Apply(IntPtr.Zero);
            }
        }

        #endregion Methods

        public override void OnElevate(WPFBootstrapperEventArgs<ElevateEventArgs> args)
        {
          
        }
        public override void OnDetectRelatedBundle(WPFBootstrapperEventArgs<DetectRelatedBundleEventArgs> args)
        {
        }

        /// <summary>
        /// Records the failure, fills the two error texts, and moves to the Error screen. It then
        /// asks for an uninstall plan, which OnPlanComplete applies like any other plan that
        /// succeeds.
        /// </summary>
        public override void OnError(WPFBootstrapperEventArgs<ErrorEventArgs> args)
        {
            // IsError is never cleared in this window. Once set, OnProgress and OnExecuteComplete
            // never show a finish screen again.
            IsError = true;
            InstallData.TextBlockOne = WixWPFUI.Resources.Resource.ErrorM;
            // Puts the engine's error code and message into their places in the localized texts,
            // on two lines.
            InstallData.TextBlockTwo = string.Format(WixWPFUI.Resources.Resource.ErrorCode + "\n" + WixWPFUI.Resources.Resource.AboutError, args.Arguments.ErrorMessage, args.Arguments.ErrorCode);
            InstallData.InstallApp(Install.Error);
            try
            {
                // Any exception from requesting the uninstall plan is swallowed, so the Error
                // screen stays in place.
                base.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Reads the DataContext through an as cast, so it returns null when the DataContext holds
        /// anything other than an InstallerInfo. The handlers here dereference it without a check.
        /// </summary>
        public InstallerInfo InstallData
        {
            get { return this.DataContext as InstallerInfo; }
            set { this.DataContext = value; }
        }



        /// <summary>
        /// Set only by OnError. Read before the finish state is applied.
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; }
        }


        /// <summary>
        /// Carries the user's cancel decision from the UI handlers to AnswerCancel in the engine
        /// callbacks. It starts at the default value of Result.
        /// </summary>
        public Result WixResult
        {
            get { return _wixResult; }
            set { _wixResult = value; }
        }

        public Result _wixResult;
        private Install _finishState;
        private bool _isError;

        public Install FinishState
        {
            get { return _finishState; }
            set { _finishState = value; }
        }
        

        
        /// <summary>
        /// A second close handler with its own rules. It asks for confirmation up to and during the
        /// running installation; on the other listed screens it closes the window without asking.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {


            // Suspend is set before the switch. In a state without a case, such as UpdateProcess,
            // it stays Suspend, and AnswerCancel does not pass that value on.
            WixResult = Result.Suspend;
            
            

            // The lock is released in the finally block, even when Close or the message box
            // throws.
            System.Threading.Monitor.Enter(this.thisLock);
            try
            {
                switch (InstallData.CurrentState)
                {
                    // The first five cases show the same confirmation. No stores Continue; Yes
                    // stores Cancel and closes the window straight away.
                    case Install.Welcom:

                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                             WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {

                            WixResult = Result.Continue;
                        }
                        else
                        {
                            WixResult = Result.Cancel;
							
                            this.Close();
                        }
                        break;
                    case Install.LicenseAgreement:

                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                             WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {

                            WixResult = Result.Continue;
                        }
                        else
                        {
                            WixResult = Result.Cancel;
							
                            this.Close();
                        }
                        break;
                    case Install.SelectInstallation:

                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                            WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {

                            WixResult = Result.Continue;
                        }
                        else
                        {
                           WixResult = Result.Cancel;
							
                            this.Close();
                        }
                        break;
                    case Install.Install:

                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                            WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {

                            WixResult = Result.Continue;
                        }
                        else
                        {
                            WixResult = Result.Cancel;
							
                            this.Close();
                        }
                        break;
                    case Install.TheInstallationProcess:
                        if (System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.InstallationIsCompletedPart1 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart2 + "\n" + WixWPFUI.Resources.Resource.InstallationIsCompletedPart3,
                            WixWPFUI.Resources.Resource.ExitTheInstallationProgram, MessageBoxButton.YesNo, MessageBoxImage.Warning)==MessageBoxResult.No)
                        {
                            
                            WixResult = Result.Continue;
                        }
                        else
                        {
                            WixResult = Result.Cancel;
							
                            this.Close();
                        }
                        break;
                    // Every case from here down closes the window with no prompt, and WixResult
                    // stays Suspend.
                    case Install.TheInstallationIsComplete:
						
                        this.Close();
                        break;
                    case Install.Uninstall:
                        this.Close();
                        break;
                    case Install.RemovalProcess:
						
                        this.Close();
                        break;
                    case Install.RemovalCompleted:
						
                        this.Close();
                        break;
                    case Install.Update:
						
                        this.Close();
                        break;
                    case Install.UpdateFinal:
						
                        this.Close();
                        break;
                    case Install.RequestUpdates:
						
                       this.Close();
                       break;
                    case Install.CurentVersion:
						
                        this.Close();
                        break;



                    case Install.OldVersion:

						
                        this.Close();
                        break;
                    case Install.Error:
						
                        this.Close();
                        break;

                }


            }
            finally
            {
                System.Threading.Monitor.Exit(this.thisLock);
            }

        }
			


 /// <summary>
 /// On the two final screens, this sets the startup language, launches the installed application if
 /// its registered path exists, and closes the window. Other states do nothing and leave IsBusy
 /// true.
 /// </summary>
 void ButtonStart_OnClick(object sender, RoutedEventArgs e )
 {
            InstallData.IsBusy = true;
            var button = sender as Button;
            if (button != null && button.Content != null && this.Bootstrapper != null && base.Bootstrapper.Engine != null)
            {
              switch (InstallData.CurrentState)
                {
                    
                    
                    case Install.TheInstallationIsComplete:
						InstallData.ChangeStartupLanguage("languege");

						RunApplication();

                        this.Close();
                        break;
                   
                    case Install.UpdateFinal:
						InstallData.ChangeStartupLanguage("languege");

						RunApplication();

                        this.Close();
                        break;
                }
            }
            else
            {
                InstallData.IsBusy = false;
                return;
            }

 }

        /// <summary>
        /// DragMove is called from the left-button press, where it requires the button to be down.
        /// Pressing on any part of the window whose element doesn't mark the press handled lets the
        /// user drag the window.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }


        /// <summary>
        /// Launches the installed program from the path registered under "App Path". A missing or
        /// empty path, or a file that doesn't exist, does nothing. Any exception is swallowed so
        /// the caller can still close the window.
        /// </summary>
        private void RunApplication()
        {
            try
            {
                string applicationPath = GetApplicationPath("App Path");
                if (!string.IsNullOrWhiteSpace(applicationPath))
                {
                    if (System.IO.File.Exists(applicationPath))
                    { 
                        Process.Start(applicationPath);
                        return;

                    }

                }

            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Returns the default value of a per-user registry key made of a fixed path plus ExeName.
        /// For example, "App Path" opens the subkey ending in "\App Path". The key is opened for
        /// writing, and an empty string is returned when the key is missing.
        /// </summary>
        public static string GetApplicationPath(string ExeName)
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                key = key.OpenSubKey(@"Software\LannoLia\ZZ Photo\" + ExeName, true);
                // A key without a default value makes GetValue return null, so ToString throws.
                // The catch below then returns "", the same result as a missing key.
                if (key != null)
                    using (key)
                        return key.GetValue("").ToString();

                return "";

            }
            catch (Exception ex)
            {
                return "";

            }


        }

        /// <summary>
        /// Deletes the DraraZoData folder under the public Documents folder, together with
        /// everything in it. Any failure, including the folder not existing, shows a generic
        /// message box.
        /// </summary>
        private void RemoveTheApplicationData()
        {
            try
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\DraraZoData", true);
            }
            catch
            {
                System.Windows.MessageBox.Show(WixWPFUI.Resources.Resource.SomethingWentWrong);
            }
        }


       


    }
}
