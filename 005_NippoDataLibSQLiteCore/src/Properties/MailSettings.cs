/*
 * Holds the user's mail sending settings in the .NET user settings store, one typed property per
 * value with its default, each read and written through ApplicationSettingsBase's indexer.
 */
using System.Configuration;

namespace NippoDataLib.SQLite.Core.Properties
{
    /// <summary>
    /// The user's mail settings, kept in the user's settings file.
    /// </summary>
    internal sealed class MailSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so access from several threads is
        /// synchronized.
        /// </summary>
        public static MailSettings Default { get; } = (MailSettings)Synchronized(new MailSettings());

        /// <summary>
        /// Defaults to True for a user with no stored value.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsDirectSend
        {
            get { return (bool)this["IsDirectSend"]; }
            set { this["IsDirectSend"] = value; }
        }

        /// <summary>
        /// Defaults to the empty string, so an unset server reads as "" rather than null.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SMTPServer
        {
            get { return (string)this["SMTPServer"]; }
            set { this["SMTPServer"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("25")]
        public int PortNo
        {
            // The default 25 is parsed from the attribute's string; the cast to int relies on the
            // stored value having the property's int type.
            get { return (int)this["PortNo"]; }
            set { this["PortNo"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MailAccountName
        {
            get { return (string)this["MailAccountName"]; }
            set { this["MailAccountName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SenderName
        {
            get { return (string)this["SenderName"]; }
            set { this["SenderName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SenderAddress
        {
            get { return (string)this["SenderAddress"]; }
            set { this["SenderAddress"] = value; }
        }
    }
}
