namespace WixWPFUI.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WixWPFUI.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную An error occurred while trying to install. Technology support {0}.
        /// </summary>
        public static string AboutError {
            get {
                return ResourceManager.GetString("AboutError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную This installation wizard will display the terms of the agreement, check and establish the installed version of DraraZo and ZZAdmin to the computer, install or update the software..
        /// </summary>
        public static string AboutWelcomP1 {
            get {
                return ResourceManager.GetString("AboutWelcomP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Before you start, close all running DraraZo and ZZAdmin.
        /// </summary>
        public static string AboutWelcomP2 {
            get {
                return ResourceManager.GetString("AboutWelcomP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Select the installation directory.
        /// </summary>
        public static string ChooseTheInstallationDirectoryOfTheApplication {
            get {
                return ResourceManager.GetString("ChooseTheInstallationDirectoryOfTheApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную You have installed the current version of DraraZo.
        /// </summary>
        public static string CurVersion {
            get {
                return ResourceManager.GetString("CurVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную You have installed the current version of DraraZo.
        /// </summary>
        public static string CurVersion1 {
            get {
                return ResourceManager.GetString("CurVersion1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Delete all DraraZo database information.
        /// </summary>
        public static string DeleteAllApplicationData {
            get {
                return ResourceManager.GetString("DeleteAllApplicationData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Error code {1}.
        /// </summary>
        public static string ErrorCode {
            get {
                return ResourceManager.GetString("ErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Error.
        /// </summary>
        public static string ErrorM {
            get {
                return ResourceManager.GetString("ErrorM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Exit DraraZo installation program.
        /// </summary>
        public static string ExitTheInstallationProgram {
            get {
                return ResourceManager.GetString("ExitTheInstallationProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Install.
        /// </summary>
        public static string Install {
            get {
                return ResourceManager.GetString("Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную installation completed
        ///{0}The installation of DraraZo has completed successfully..
        /// </summary>
        public static string InstallationIsCompletedPart1 {
            get {
                return ResourceManager.GetString("InstallationIsCompletedPart1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную installation completed.
        /// </summary>
        public static string InstallationIsCompletedPart2 {
            get {
                return ResourceManager.GetString("InstallationIsCompletedPart2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную The installation of DraraZo has completed successfully.
        /// </summary>
        public static string InstallationIsCompletedPart3 {
            get {
                return ResourceManager.GetString("InstallationIsCompletedPart3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Installing DraraZo.
        /// </summary>
        public static string InstallingDraraZo {
            get {
                return ResourceManager.GetString("InstallingDraraZo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Install DraraZo.
        /// </summary>
        public static string InstallDraraZo {
            get {
                return ResourceManager.GetString("InstallDraraZo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Install DraraZo installation package.
        /// </summary>
        public static string InstallDraraZoCompP1 {
            get {
                return ResourceManager.GetString("InstallDraraZoCompP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Install DraraZo only for the current user.
        /// </summary>
        public static string InstallDraraZoCompP2 {
            get {
                return ResourceManager.GetString("InstallDraraZoCompP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную License.
        /// </summary>
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную License agreement.
        /// </summary>
        public static string LicenseAgreement {
            get {
                return ResourceManager.GetString("LicenseAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Check for license.
        /// </summary>
        public static string LicenseCheck {
            get {
                return ResourceManager.GetString("LicenseCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Next.
        /// </summary>
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Overview.
        /// </summary>
        public static string Overview {
            get {
                return ResourceManager.GetString("Overview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную The selected directory does not exist..
        /// </summary>
        public static string PathDoesNotExist {
            get {
                return ResourceManager.GetString("PathDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Preparation for removal DraraZo.
        /// </summary>
        public static string PreparationForRemoval {
            get {
                return ResourceManager.GetString("PreparationForRemoval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Preparing to install.
        /// </summary>
        public static string PreparingToInstall {
            get {
                return ResourceManager.GetString("PreparingToInstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Request on update.
        /// </summary>
        public static string RequestUpdates {
            get {
                return ResourceManager.GetString("RequestUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Selecting the folder for installation.
        /// </summary>
        public static string SelectingTheFolderForInstallation {
            get {
                return ResourceManager.GetString("SelectingTheFolderForInstallation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Something went wrong..
        /// </summary>
        public static string SomethingWentWrong {
            get {
                return ResourceManager.GetString("SomethingWentWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Start the application after installation.
        /// </summary>
        public static string StartTheApplication {
            get {
                return ResourceManager.GetString("StartTheApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Installation folder.
        /// </summary>
        public static string TheInstallationFolder {
            get {
                return ResourceManager.GetString("TheInstallationFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Uninstall.
        /// </summary>
        public static string Uninstall {
            get {
                return ResourceManager.GetString("Uninstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Uninstalling DraraZo.
        /// </summary>
        public static string UnInstallingDraraZo {
            get {
                return ResourceManager.GetString("UnInstallingDraraZo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Uninstall DraraZo.
        /// </summary>
        public static string UnInstallDraraZo {
            get {
                return ResourceManager.GetString("UnInstallDraraZo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Uninstall DraraZo installation package.
        /// </summary>
        public static string UnInstallDraraZoCompP1 {
            get {
                return ResourceManager.GetString("UnInstallDraraZoCompP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Uninstall DraraZo only for the current user.
        /// </summary>
        public static string UnInstallDraraZoCompP2 {
            get {
                return ResourceManager.GetString("UnInstallDraraZoCompP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Update.
        /// </summary>
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Updating DraraZo.
        /// </summary>
        public static string UpdateDraraZo {
            get {
                return ResourceManager.GetString("UpdateDraraZo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Update DraraZo.
        /// </summary>
        public static string UpdateDraraZoCompP1 {
            get {
                return ResourceManager.GetString("UpdateDraraZoCompP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Update incompatible versions.
        /// </summary>
        public static string UpdateDraraZoCompP2 {
            get {
                return ResourceManager.GetString("UpdateDraraZoCompP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную You have DraraZo version {0} installed on your computer. A new app wizard basically involves the preparation of new packages, which are incompatible with packages {0}. To perform the operation, remove the installed packages {0} Access the operation installer available at the address:.
        /// </summary>
        public static string UpVersionP1 {
            get {
                return ResourceManager.GetString("UpVersionP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Request updates.
        /// </summary>
        public static string UpVersionP2 {
            get {
                return ResourceManager.GetString("UpVersionP2", resourceCulture);
            }
        }
        
        public static string UpVersionP3 {
            get {
                return ResourceManager.GetString("UpVersionP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную {0}.
        /// </summary>
        public static string UpVersionP4 {
            get {
                return ResourceManager.GetString("UpVersionP4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную {1}.
        /// </summary>
        public static string UpVersionP5 {
            get {
                return ResourceManager.GetString("UpVersionP5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Setup Wizard DraraZo.
        /// </summary>
        public static string Welcom {
            get {
                return ResourceManager.GetString("Welcom", resourceCulture);
            }
        }
    }
}
