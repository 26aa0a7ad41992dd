/*
 * Holds the mail sending settings as bindable properties backed by the application's MailSettings
 * store. The constructor upgrades the settings when needed, loads each value and decrypts the
 * saved password. It then subscribes to its own PropertyChanged, so every later property change
 * writes all values back and saves them. The password is kept decrypted in memory and encrypted
 * only in the store, and GetInstance gives a shared instance that is created lazily.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using Prism.Mvvm;

namespace NippoDataLib.SQLite.Core.Models
{
    public class MailConfigModel : BindableBase
    {
        public static MailConfigModel Instance { get; private set; }
        /// <summary>
        /// Creates the shared instance on the first call and returns it afterwards; the constructor
        /// is public, so other instances can exist and write to the same store.
        /// </summary>
        public static MailConfigModel GetInstance() 
        {
            if (Instance == null)
            {
                Instance = new MailConfigModel();
            }
            return Instance;
        }

        public MailConfigModel()
        {
            // Upgrade carries settings over from a previous application version, so it must run
            // before the values are read, and only on the first start of a new version.
            if (Properties.MailSettings.Default.UpgradeRequired)
            {
                Properties.MailSettings.Default.Upgrade();
                Properties.MailSettings.Default.UpgradeRequired = false;
                Properties.MailSettings.Default.Save();
            }
            IsDirectSend = Properties.MailSettings.Default.IsDirectSend;
            SMTPServer = Properties.MailSettings.Default.SMTPServer;
            PortNo = Properties.MailSettings.Default.PortNo;
            MailAccountName = Properties.MailSettings.Default.MailAccountName;
            Password = Unprotect(Properties.MailSettings.Default.Password);
            SenderName = Properties.MailSettings.Default.SenderName;
            SenderAddress = Properties.MailSettings.Default.SenderAddress;

            // Attached only after loading, so the assignments above do not save the values
            // straight back to the store.
            this.PropertyChanged += MailConfigModel_PropertyChanged;
        }

        /// <summary>
        /// Whichever property changed, all seven values are copied to the store and saved together,
        /// and the password is encrypted again each time.
        /// </summary>
        private void MailConfigModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Properties.MailSettings.Default.IsDirectSend = IsDirectSend;
            Properties.MailSettings.Default.SMTPServer = SMTPServer;
            Properties.MailSettings.Default.PortNo = PortNo;
            Properties.MailSettings.Default.MailAccountName = MailAccountName;
            Properties.MailSettings.Default.Password = Protect(Password);
            Properties.MailSettings.Default.SenderName = SenderName;
            Properties.MailSettings.Default.SenderAddress = SenderAddress;
            Properties.MailSettings.Default.Save();
        }
        /// <summary>
        /// The password is saved encrypted for the current user.
        /// </summary>
        private static string Protect(string password)
        {
            // Null or empty stays as it is; otherwise the UTF-8 bytes are encrypted with Windows
            // DPAPI in current-user scope without extra entropy and Base64-encoded, so only the
            // same Windows user can read the value back.
            return string.IsNullOrEmpty(password) ? password : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// A password saved before it was encrypted is read as it stands.
        /// </summary>
        private static string Unprotect(string saved)
        {
            try
            {
                // Text that is not Base64 fails with a format error, and Base64 that DPAPI cannot
                // decrypt fails with a cryptographic error; both fall to the catch, as does null.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(saved), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return saved;
            }
        }

        private bool _isDirectSend;
        public bool IsDirectSend
        {
            get
            {
                return _isDirectSend;
            }
            set
            {
                // Prism's SetProperty raises PropertyChanged only when the value differs, so
                // assigning the current value does not trigger a save.
                SetProperty(ref this._isDirectSend, value);
            }
        }

        private string _smtpServer;
        public string SMTPServer
        {
            get
            {
                return _smtpServer;
            }
            set
            {
                SetProperty(ref this._smtpServer, value);
            }
        }

        private int _portNo;
        public int PortNo
        {
            get
            {
                return _portNo;
            }
            set
            {
                // No range is checked; any int is stored and saved.
                SetProperty(ref this._portNo, value);
            }
        }

        private string _mailAccountName;
        public string MailAccountName
        {
            get
            {
                return _mailAccountName;
            }
            set
            {
                SetProperty(ref this._mailAccountName, value);
            }
        }

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref this._password, value);
            }
        }

        private string _senderName;
        public string SenderName
        {
            get
            {
                return _senderName;
            }
            set
            {
                SetProperty(ref this._senderName, value);
            }
        }

        private string _senderAddress;
        public string SenderAddress
        {
            get
            {
                return _senderAddress;
            }
            set
            {
                SetProperty(ref this._senderAddress, value);
            }
        }
    }
}
