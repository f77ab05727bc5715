using System.Windows;

namespace WixWPFUI
{

    /// <summary>
    /// Wizard steps; values are implicit from zero, so inserting or reordering members renumbers
    /// every later step.
    /// </summary>
    public enum Install
    {
        Welcom,
        LicenseAgreement,//Соглашение с лицензией
        SelectInstallation,//Выбор установки
        Install,
        InstallingApplications,
        TheInstallationProcess,//Установка программы
        TheInstallationIsComplete,
        Uninstall,
        RemovalProcess,
        RemovalCompleted,
        Update,//Обновление
        UpdateProcess,
        UpdateFinal,
        RequestUpdates,//Отправка запроса на обновление
        OldVersion,
        CurentVersion,
        Error,
    }

    public interface IManager
    {
        /// <summary>
        /// Hook for starting installation.
        /// </summary>
        void INSTALL();
    }
}
