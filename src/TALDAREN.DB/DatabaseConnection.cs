/*
 * Holds the settings for reaching a database plus an optional file server and SMTP server, and
 * reports each change through INotifyPropertyChanged so bound views can refresh. Every property
 * pairs a private field with a setter that stores the value and raises PropertyChanged only when
 * it differs from the stored one. The four port setters first clamp the value into 1 to 49151, and
 * LicenseServer falls back to a built-in default while its field is null. The constructor fills
 * the fields with defaults for a local MySQL setup and a directory-based file server.
 */
using System.ComponentModel;

namespace TALDAREN.DB
{
    public class DatabaseConnection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Both feature switches start enabled, and the constructor leaves them untouched.
        /// </summary>
        private bool useFileServer = true;
        private bool useSMTPServer = true;

        /// <summary>
        /// Writes the backing fields directly, so no change events fire. SMTPEncryption alone goes
        /// through its property, but no handler can be attached yet, so nothing observes it. User,
        /// password, database file, FTP credentials, SMTP server, SMTP credentials and email
        /// address stay null.
        /// </summary>
        public DatabaseConnection()
        {
            name = "Local TALDAREN";
            server = "localhost";
            database = "taldaren";
            databaseType = DatabaseType.MySQLServer;
            licenseServer = taldarenLicenseServer;

            // File server
            fileServerType = FileServerType.Directory;
            ftpPort = 21;
            ftpServer = "localhost";
            webServiceUri = "localhost";
            webServicePort = 8080;
            // 3306 is the default MySQL port, which matches the DatabaseType chosen above; the FTP
            // and SMTP defaults of 21 and 25 are the standard ports for those protocols.
            port = 3306;
            smtpPort = 25;
            SMTPEncryption = MailEncryptionProtocol.None;
            directoryPath = @"C:\FTP";
        }

        /// <summary>
        /// Database settings; only the port is range-checked, and the other values are stored as
        /// given, including null.
        /// </summary>
        private string name;
        private string licenseServer;
        private string database;
        private string server;
        private string databaseFile;
        private int port;
        private DatabaseType databaseType;
        private string user;
        private string password;

        private FileServerType fileServerType;
        private string ftpServer;
        private int ftpPort;
        private string ftpUser;
        private string ftpPassword;
        private string webServiceUri;
        private int webServicePort;
        private string directoryPath;

        /// <summary>
        /// SMTP settings; only the port is range-checked, while the strings and the encryption
        /// choice are stored as given.
        /// </summary>
        private string smtpServer;
        private int smtpPort;
        private string smtpUser;
        private string smtpPassword;
        private MailEncryptionProtocol smtpEncryption;
        private string emailAddress;

        /// <summary>
        /// Default license server, used by the constructor and returned by LicenseServer while its
        /// field is null.
        /// </summary>
        private const string taldarenLicenseServer = "http://license.example/";

        public string Name
        {
            get
            {
                return name;
            }

            // The string != operator compares by value, so assigning an equal string raises no
            // event; every setter in this class uses the same guard.
            set
            {
                if (name != value)
                {
                    name = value;

                    // The string passed must match the property name exactly, or bindings
                    // listening for it miss the change; renaming a property means updating its
                    // string too.
                    OnPropertyChanged("Name");
                }
            }
        }

        public string LicenseServer
        {
            get
            {
                // Setting the property to null raises a change and makes reads return the built-in
                // default again, so this getter never returns null.
                return licenseServer ?? taldarenLicenseServer;
            }

            set
            {
                if (licenseServer != value)
                {
                    licenseServer = value;

                    OnPropertyChanged("LicenseServer");
                }
            }
        }

        public DatabaseType DatabaseType
        {
            get
            {
                return databaseType;
            }

            set
            {
                if (databaseType != value)
                {
                    databaseType = value;

                    OnPropertyChanged("DatabaseType");
                }
            }
        }

        public string Server
        {
            get
            {
                return server;
            }

            set
            {
                if (server != value)
                {
                    server = value;

                    OnPropertyChanged("Server");
                }
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                // Clamping happens before the change check. Setting 0 stores 1, setting 65535
                // stores 49151, and setting 70000 while the port is already 49151 raises no event.
                if (value < 1) value = 1;

                if (value > 49151) value = 49151;

                if (port != value)
                {
                    port = value;

                    OnPropertyChanged("Port");
                }
            }
        }

        public string Database
        {
            get
            {
                return database;
            }

            set
            {
                if (database != value)
                {
                    database = value;

                    OnPropertyChanged("Database");
                }
            }
        }

        public string User
        {
            get
            {
                return user;
            }

            set
            {
                if (user != value)
                {
                    user = value;

                    OnPropertyChanged("User");
                }
            }
        }

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                if (password != value)
                {
                    password = value;

                    OnPropertyChanged("Password");
                }
            }
        }

        public string DatabaseFile
        {
            get
            {
                return databaseFile;
            }

            set
            {
                if (databaseFile != value)
                {
                    databaseFile = value;

                    OnPropertyChanged("DatabaseFile");
                }
            }
        }

        /// <summary>
        /// Only stores the switch; nothing in this class clears or ignores the file server fields
        /// when it is false.
        /// </summary>
        public bool UseFileServer
        {
            get
            {
                return useFileServer;
            }

            set
            {
                if (useFileServer != value)
                {
                    useFileServer = value;

                    OnPropertyChanged("UseFileServer");
                }
            }
        }

        public FileServerType FileServerType
        {
            get
            {
                return fileServerType;
            }

            set
            {
                if (fileServerType != value)
                {
                    fileServerType = value;

                    OnPropertyChanged("FileServerType");
                }
            }
        }

        public string FTPServer
        {
            get
            {
                return ftpServer;
            }

            set
            {
                if (ftpServer != value)
                {
                    ftpServer = value;

                    OnPropertyChanged("FTPServer");
                }
            }
        }

        public int FTPPort
        {
            get
            {
                return ftpPort;
            }

            set
            {
                // Uses the same 1 to 49151 clamp as Port, so FTPPort never holds 0 or a negative
                // value.
                if (value < 1) value = 1;

                if (value > 49151) value = 49151;

                if (ftpPort != value)
                {
                    ftpPort = value;

                    OnPropertyChanged("FTPPort");
                }
            }
        }

        public string FTPUser
        {
            get
            {
                return ftpUser;
            }

            set
            {
                if (ftpUser != value)
                {
                    ftpUser = value;

                    OnPropertyChanged("FTPUser");
                }
            }
        }

        public string FTPPassword
        {
            get
            {
                return ftpPassword;
            }

            set
            {
                if (ftpPassword != value)
                {
                    ftpPassword = value;

                    OnPropertyChanged("FTPPassword");
                }
            }
        }

        /// <summary>
        /// Stored as a plain string; nothing here parses it into a Uri, so any text is accepted.
        /// </summary>
        public string WebServiceUri
        {
            get
            {
                return webServiceUri;
            }

            set
            {
                if (webServiceUri != value)
                {
                    webServiceUri = value;

                    OnPropertyChanged("WebServiceUri");
                }
            }
        }

        public int WebServicePort
        {
            get
            {
                return webServicePort;
            }

            set
            {
                // Clamped like the other ports; the constructor's 8080 lies inside the range.
                if (value < 1) value = 1;

                if (value > 49151) value = 49151;

                if (webServicePort != value)
                {
                    webServicePort = value;

                    OnPropertyChanged("WebServicePort");
                }
            }
        }

        public string DirectoryPath
        {
            get
            {
                return directoryPath;
            }

            set
            {
                if (directoryPath != value)
                {
                    directoryPath = value;

                    OnPropertyChanged("DirectoryPath");
                }
            }
        }

        public bool UseSMTPServer
        {
            get
            {
                return useSMTPServer;
            }

            set
            {
                if (useSMTPServer != value)
                {
                    useSMTPServer = value;

                    OnPropertyChanged("UseSMTPServer");
                }
            }
        }

        public string SMTPServer
        {
            get
            {
                return smtpServer;
            }

            set
            {
                if (smtpServer != value)
                {
                    smtpServer = value;

                    OnPropertyChanged("SMTPServer");
                }
            }
        }

        public int SMTPPort
        {
            get
            {
                return smtpPort;
            }

            set
            {
                // Clamped like the other ports: 587 passes unchanged, while -1 becomes 1.
                if (value < 1) value = 1;

                if (value > 49151) value = 49151;

                if (smtpPort != value)
                {
                    smtpPort = value;

                    OnPropertyChanged("SMTPPort");
                }
            }
        }

        public string SMTPUser
        {
            get
            {
                return smtpUser;
            }

            set
            {
                if (smtpUser != value)
                {
                    smtpUser = value;

                    OnPropertyChanged("SMTPUser");
                }
            }
        }

        public string SMTPPassword
        {
            get
            {
                return smtpPassword;
            }

            set
            {
                if (smtpPassword != value)
                {
                    smtpPassword = value;

                    OnPropertyChanged("SMTPPassword");
                }
            }
        }

        public MailEncryptionProtocol SMTPEncryption
        {
            get
            {
                return smtpEncryption;
            }

            set
            {
                if (smtpEncryption != value)
                {
                    smtpEncryption = value;

                    OnPropertyChanged("SMTPEncryption");
                }
            }
        }

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }

            set
            {
                if (emailAddress != value)
                {
                    emailAddress = value;

                    OnPropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when no handler is attached. Handlers run
        /// synchronously on the calling thread, after the setter has already updated the field.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
