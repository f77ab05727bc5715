/*
 * Drives the client's view models against the View class, which records whether it is shown and
 * re-enables its parent when hidden. The tests check which dialog the shell holds, whether the
 * main page is disabled behind it, how an achievement percent follows media counts sent through
 * the service callback, and what a repeated zip export leaves on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using Xunit;

namespace DraraZo.Tests.Client
{
    /// <summary>
    /// The client's dialogs and windows as their view models show them over the main page.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void TheMenuShowsTheDialogsTheirViewModelsSetUpAndTheyCloseAgain()
        {
            var mainPage = new View();
            // The main page is the only view passed to the constructor; the shell, the preferences
            // and the activation dialog are set through properties below.
            var main = new MainViewModel(mainPage, null, null, null, null, null, null, null, null, null, null, null);
            // The main page is the shell's second view; it is the page the test expects to be
            // disabled while a dialog is open.
            main.Shell = new ShellViewModel(new View(), mainPage, new View());
            var preferences = new PreferencesViewModel(new View());
            main.Preferences = preferences;
            var activationView = new View();
            main.ActivationDialog = activationView;
            // This view model is built on the same view that main holds as its activation dialog,
            // so its commands act on what main opened.
            var activation = new ActivationDialogViewModel(activationView);

            main.ShowDialogCommand.Execute("Preferences");
            Assert.Same(preferences.View, main.Shell.Dialog);
            Assert.Same(preferences, ((View)preferences.View).DataContext);
            // A shown dialog disables the page behind it; View.Hide is what enables it again.
            Assert.False(mainPage.IsEnabled);

            main.ShowDialogCommand.Execute("Activation");
            activation.ActivateCommand.Execute("AAAAA-BBBBB-CCCCC-DDDDD");
            Assert.True(activation.IsRefused);
            // Closing goes through View.Close, which re-enables the view's parent, so the page is
            // enabled again only if showing the dialog made the main page that parent.
            activation.CloseCommand.Execute(null);
            Assert.True(mainPage.IsEnabled);
        }

        [Fact]
        public void ThePrivateShareIsOfAllTheMediaPrivateOnesIncluded()
        {
            // The settings object is process-wide, so clearing it here also affects anything else
            // that reads it afterwards.
            LannoLia.DraraZo.Applications.Properties.Settings.Default.Achievements = string.Empty;
            var achievements = new AchievementViewModel(new View());
            var callback = new ZZToolsCallback { Main = new MainViewModel(new View(), null, null, null, null, null, null, null, null, null, null, null), Achievements = achievements };

            callback.SendMediaItemElementsCountToClient(1, 0);
            // The share needs only how many media are private; no private page is shown here.
            callback.MediaPriavteCollectionToClient(Guid.NewGuid(), new List<MediaItemElement> { null });

            // With the counts 1 and 0 and one private media item, the private-photos achievement
            // is expected at 50 percent.
            Assert.Equal("Achievements_PrivatePhotos_percent", achievements.Achievement);
            Assert.Equal(50, achievements.Percent);
        }

        [Fact]
        public void ExportingTwiceIntoOneFolderPacksTheLastSelection()
        {
            // A fresh folder name on each run keeps one run from reading another's output.
            string folder = Path.Combine(Path.GetTempPath(), "DraraZoExport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string first = Path.Combine(folder, "first.jpg"), second = Path.Combine(folder, "second.jpg");
            File.WriteAllText(first, "first");
            File.WriteAllText(second, "second");
            var export = new MediaExportViewModel(new View(), null) { IsZip = true };

            // Both exports write to the same Out folder and the same DraraZo.zip name; the test
            // expects the second export to replace the first's entries, not add to them.
            export.Export(new List<string> { first }, Path.Combine(folder, "Out"));
            export.Export(new List<string> { second }, Path.Combine(folder, "Out"));

            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(folder, "Out", "DraraZo.zip")))
            {
                Assert.Equal(new[] { "second.jpg" }, zip.Entries.Select(entry => entry.Name));
            }
            Assert.Equal(100, export.Progress);
            Directory.Delete(folder, true);
        }
    }
}
