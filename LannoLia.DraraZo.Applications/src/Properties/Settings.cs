using System.Configuration;
using System.Globalization;

namespace LannoLia.DraraZo.Applications.Properties
{
    /// <summary>
    /// The client's settings: the user's language, import size filter, start wizard and achievements,
    /// the service's address, and the mail account
    /// that error reports are sent through (its values come from the program's config file).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("en-US")]
        public CultureInfo Language
        {
            get { return (CultureInfo)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// Which pictures the client's imports take.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("All")]
        public Common.CrawlerService.ImageSizeFilter ImageSizeFilter
        {
            get { return (Common.CrawlerService.ImageSizeFilter)this["ImageSizeFilter"]; }
            set { this["ImageSizeFilter"] = value; }
        }

        /// <summary>
        /// The start wizard is shown when the client starts.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowMasterAtStartUp
        {
            get { return (bool)this["ShowMasterAtStartUp"]; }
            set { this["ShowMasterAtStartUp"] = value; }
        }

        /// <summary>
        /// The achievements reached, by the names of their texts, comma-separated; each is shown
        /// once.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Achievements
        {
            get { return (string)this["Achievements"]; }
            set { this["Achievements"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("net.tcp://localhost:8733/ZZTools")]
        public string ServiceAddress
        {
            get { return (string)this["ServiceAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SmtpHost
        {
            get { return (string)this["SmtpHost"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("587")]
        public int SmtpPort
        {
            get { return (int)this["SmtpPort"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SmtpUserName
        {
            get { return (string)this["SmtpUserName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SmtpPassword
        {
            get { return (string)this["SmtpPassword"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string ErrorReportFrom
        {
            get { return (string)this["ErrorReportFrom"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string ErrorReportTo
        {
            get { return (string)this["ErrorReportTo"]; }
        }
    }

    /// <summary>
    /// The Applications layer keeps no texts of its own; the client's are the Presentation's
    /// resources.
    /// </summary>
    public class Resources
    {
    }
}
