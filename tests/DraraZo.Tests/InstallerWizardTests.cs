/*
 * Walks InstallerInfo through the installer screens the way MainWindow's buttons would. InstallApp
 * jumps to a state and sets the texts, visibilities and button names of that screen. Next and Back
 * then move between states, and the licence check, the folder check, the step number and the
 * language index each change what is shown. One InstallerInfo is reused across several InstallApp
 * calls, so each screen must set or clear its own parts.
 */
using System;
using System.Collections.Generic;
using WixWPFUI;
using WixWPFUI.Resources;
using Xunit;

namespace DraraZo.Tests
{
    public class InstallerWizardTests
    {
        // MainWindow's Next and Back buttons are bound to these commands.
        private static void Next(InstallerInfo info) => info.ButtonNext.Execute(null);

        /// <summary>
        /// Back runs ButtonCancel: from most screens it returns one state, but on the
        /// current-version screen it starts removal, as the end-screen test shows.
        /// </summary>
        private static void Back(InstallerInfo info) => info.ButtonCancel.Execute(null);

        [Fact]
        public void NextLeadsFromWelcomeThroughTheLicenceToTheFolder()
        {
            var info = new InstallerInfo();
            info.InstallApp(Install.Welcom);
            Assert.True(info.StackPanelOneVisibility);
            Assert.Equal(Resource.Welcom, info.TextBlockOne);

            Next(info);
            Assert.Equal(Install.LicenseAgreement, info.CurrentState);
            Assert.True(info.StackPanelTwoVisibility);
            Assert.Equal(Resource.License, info.LicenseDocument);

            info.LicenseCheck = true;
            Next(info);
            Assert.Equal(Install.SelectInstallation, info.CurrentState);
            Assert.True(info.StackPanelThreeVisibility);
            // Welcome is step 0 and the licence is step 1, so the folder screen is step 2.
            Assert.Equal(2, info.CurrentStep);

            Back(info);
            Assert.Equal(Install.LicenseAgreement, info.CurrentState);
        }

        [Fact]
        public void TheLicenceMustBeAcceptedBeforeGoingOn()
        {
            var info = new InstallerInfo();
            info.InstallApp(Install.LicenseAgreement);
            Assert.False(info.ButtonOneIsEnabled);

            var raised = new List<string>();
            info.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            info.LicenseCheck = true;
            Assert.True(info.ButtonOneIsEnabled);
            // The change must be raised for ButtonOneIsEnabled itself, otherwise a bound button
            // would not update when the box is ticked.
            Assert.Contains("ButtonOneIsEnabled", raised);

            // Accepted once, the licence stays accepted when the user goes back and forth.
            Back(info);
            Assert.True(info.ButtonOneIsEnabled);
            Next(info);
            Assert.True(info.LicenseCheck);

            info.LicenseCheck = false;
            // Unticking disables the button again, so the check is read each time and not latched.
            Assert.False(info.ButtonOneIsEnabled);
        }

        [Fact]
        public void SettingTheStepFromTheViewChangesTheScreen()
        {
            var info = new InstallerInfo();
            // Setting the step from the view makes the same screen change as InstallApp; step 3 is
            // the Install screen.
            info.CurrentStep = 3;
            Assert.Equal(Install.Install, info.CurrentState);
            // The install screen shows the chosen folder from CommandArgs on its own line under
            // the heading text.
            Assert.Equal(Resource.TheInstallationFolder + "\n" + info.CommandArgs, info.TextBlockTwo);
            Assert.Equal(Resource.Install, info.ButtonOneName);
        }

        [Fact]
        public void AFolderThatIsNotValidIsRefusedAndTheDefaultPutBack()
        {
            var info = new InstallerInfo();
            info.InstallApp(Install.SelectInstallation);
            info.CommandArgs = "   ";
            // A folder of only spaces is refused: the state stays on the folder screen and
            // CommandArgs is reset to the default path, which ends in \DraraZo.
            Next(info);
            Assert.Equal(Install.SelectInstallation, info.CurrentState);
            Assert.EndsWith("\\DraraZo", info.CommandArgs);
        }

        [Fact]
        public void EachEndScreenShowsThePartsItsStateSets()
        {
            var info = new InstallerInfo();

            info.InstallApp(Install.TheInstallationProcess);
            // During installation, button one is hidden and the fourth panel carries the progress
            // message.
            Assert.False(info.ButtonOneVisibility);
            Assert.True(info.StackPanelFourVisibility);
            Assert.Equal(Resource.PreparingToInstall, info.Message);

            info.InstallApp(Install.TheInstallationIsComplete);
            Assert.True(info.ButtonFourVisibility);
            Assert.True(info.WhatToDoVisibility);
            Assert.Equal(Resource.StartTheApplication, info.ButtonFourName);

            info.InstallApp(Install.Uninstall);
            Assert.True(info.RemoveAllDataCheckBoxVisibility);
            // WhatToDoVisibility was true on the previous screen, so the uninstall screen must
            // hide it on the reused object.
            Assert.False(info.WhatToDoVisibility);
            Assert.Equal(Resource.DeleteAllApplicationData, info.WhatToDoCheckBoxText);
            // Next on the uninstall screen starts removal.
            Next(info);
            Assert.Equal(Install.RemovalProcess, info.CurrentState);

            // The same version offers to uninstall through button two.
            info.InstallApp(Install.CurentVersion);
            Assert.Equal(Resource.Uninstall, info.ButtonTwoName);
            Back(info);
            Assert.Equal(Install.RemovalProcess, info.CurrentState);
        }

        [Fact]
        public void TheVersionPagesShowTheVersionsInTheirTexts()
        {
            // The versions are set before InstallApp, which reads them into the screen texts.
            var info = new InstallerInfo { OldVersion = new Version(1, 5, 0, 0), CurVersion = new Version(2, 0, 0, 0) };

            info.InstallApp(Install.Update);
            // The update screen joins the old and the new version with one space.
            Assert.Equal("1.5.0.0 2.0.0.0", info.TextBlockTwo);
            Assert.Equal(Resource.Update, info.ButtonOneName);
            info.InstallApp(Install.OldVersion);
            Assert.Contains("version 1.5.0.0 installed", info.TextBlockOne);
            // The old-version text is a format string whose {0} must be filled with the old
            // version.
            Assert.DoesNotContain("{0}", info.TextBlockOne);
            info.InstallApp(Install.CurentVersion);
            // The current-version screen puts the current version after CurVersion1, separated by
            // a space.
            Assert.Equal(Resource.CurVersion1 + " 2.0.0.0", info.TextBlockTwo);
        }

        [Fact]
        public void TheLanguageChoiceSetsTheCulture()
        {
            var info = new InstallerInfo();
            // Index 0 is the default English culture; indexes 1 and 2 are Russian and Ukrainian.
            Assert.Equal("en-US", info.DefaultAppCulture);
            info.DefaultUICultureIndex = 1;
            Assert.Equal("ru-RU", info.DefaultAppCulture);
            info.DefaultUICultureIndex = 2;
            Assert.Equal("uk-UA", info.DefaultAppCulture);
            // Index 7 is past the three cultures, and the culture read after it is still uk-UA.
            info.DefaultUICultureIndex = 7;
            Assert.Equal("uk-UA", info.DefaultAppCulture);
        }
    }
}
