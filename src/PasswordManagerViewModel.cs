/*
 * Lets a WPF window change the password of a selected SQL login or Windows account, then carries
 * the new password to the places that store it. On construction it reads the registry to learn
 * whether this machine is a login server and whether the database and reporting server hosts are
 * other machines. Those flags decide the login list, which credential fields are shown and which
 * update route runs. The save command validates input, asks for confirmation for MgtS-Service, and
 * runs worker_DoWork on a BackgroundWorker. That work changes the password, pushes it into COM
 * RunAs identities and services, a web.config or a password file, and may restart a service.
 * Errors travel in FinalErrorMessage, which many later steps check and worker_RunWorkerCompleted
 * turns into the result screen.
 */
using BisBase.Core;
using ChangePasswordLib;
using DBUserPasswordManager.Manager;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Microsoft.Web.Administration;

namespace DBUserPasswordManager
{
    /// <summary>
    /// Every bound property is backed by a NotifyProperty field, and most setters only pass the
    /// value through. The setters of NewPassword, ConfirmNewPassword, IsConnectUsingWNT,
    /// SelectedUserLoginName and ShowPassword also change other properties, so assigning any of
    /// them has side effects on the form.
    /// </summary>
    public class PasswordManagerViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Supplies the login names offered in the list; it is queried once, in Initialize, with
        /// the login-server flag.
        /// </summary>
        private PasswordManagerModel _pmModel = new PasswordManagerModel();
        /// <summary>
        /// COM applications that needs to be updated after password change of mgts-service user
        /// </summary>
        private Hashtable _comApplications = new Hashtable();
        /// <summary>
        /// Service applications that needs to be updated after password change of mgts-service user
        /// </summary>
        private Hashtable _services = new Hashtable();

        /// <summary>
        /// Each wrapper is created in Initialize with this view model and the name of the public
        /// property that reads it. The fields are null until Initialize runs.
        /// </summary>
        private NotifyProperty<string> _newPassword;
        private NotifyProperty<string> _confirmNewPassword;
        private NotifyProperty<string> _adminLoginName;
        private NotifyProperty<string> _adminLoginPassword;
        private NotifyProperty<bool> _isConnectUsingWNT;
        private NotifyProperty<string> _errorMessage;
        private NotifyProperty<string> _finalErrorMessage;
        private NotifyProperty<string> _finalInfo;

        //UserLoginNameList
        private NotifyProperty<List<UserLoginName>> _userLoginNameList;
        private NotifyProperty<string> _selectedUserLoginName;

        //Visibility of controls inside ChangePasswordView
        private NotifyProperty<Visibility> _sqlAdminAccount;
        private NotifyProperty<Visibility> _sqlConnectType;
        private NotifyProperty<Visibility> _sqlWinConnectType;

        //Visibility of DialogView
        private NotifyProperty<bool> _DialogVisible;
        private NotifyProperty<bool> _DialogCommit;
        private NotifyProperty<bool> _enableForm;
        private NotifyProperty<int> _progressValue;

        //Visibility of all the views inside InfoView
        private NotifyProperty<Visibility> _loginScreenVisibilty;
        private NotifyProperty<Visibility> _changePwdScreenVisibilty;
        private NotifyProperty<Visibility> _infoScreenVisibilty;

        //Show/Hide password toggle
        private NotifyProperty<Visibility> _showPasswordVisibility;
        private NotifyProperty<Visibility> _hidePasswordVisibiliity;
        private NotifyProperty<bool> _showPassword;

        private NotifyProperty<ObservableCollection<BISService>> _BISServices;

        private NotifyProperty<bool> _isLoginServer;

        //Dynamic values from actions
        private NotifyProperty<string> _accountType;
        private NotifyProperty<string> _accountLocation;
        private NotifyProperty<Visibility> _rebootVisibiliity;
        private NotifyProperty<string> _finalHintMessage;

        //Local variables
        private bool _isRemoteSSRSSQL = false;
        /// <summary>
        /// Together with the field above, records whether the reporting server host and the
        /// database instance host differ from this machine's name. Both stay false unless
        /// CheckForRemoteSQL runs, which Initialize does only on a login server; IsRemoteSQL is
        /// their OR.
        /// </summary>
        private bool _isRemoteELSQL = false;

        /// <summary>
        /// Matches the environment variable element under any location section of the web.config,
        /// picked by its name attribute. UpdatePasswordInScWebconfigFile writes the encrypted
        /// password into that element's value attribute.
        /// </summary>
        private const string SC_SECRET_XPATH = "//configuration/location/system.webServer/aspNetCore/environmentVariables/environmentVariable[@name='SMARTCLIENT_SHELL_DB_PASSWORD']";
        /// <summary>
        /// {0} is filled with the selected login name. The message is set both when the web.config
        /// update returns false and when it throws.
        /// </summary>
        private const string SC_ERROR_Format = "Error while updating the smart client web.config file. Smart client will not work with new password for the user {0}";

        /// <summary>
        /// Shared by all instances; the worker steps log each completed change and every caught
        /// exception here.
        /// </summary>
        internal static readonly ILog logger = Logger.GetLogger();

        // Placeholder entropy; replace with the deployment's value
        private static readonly byte[] SHELL_DB_PASSWORD_ENTROPY = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Set by the SelectedUserLoginName setter while it clears the password fields. This makes
        /// the NewPassword and ConfirmNewPassword setters skip their mismatch checks, so a
        /// half-cleared pair raises no error.
        /// </summary>
        private bool _isReset = false;

        #endregion Variables

        /// <summary>
        /// Construction runs the registry lookups and the login list query synchronously on the
        /// calling thread.
        /// </summary>
        public PasswordManagerViewModel()
        {
            this.Initialize();
        }

        /// <summary>
        /// Sets the initialize values on each controls of ChangePassword window
        /// </summary>
        private void Initialize()
        {
            // Part of these starting values is overwritten at the end of Initialize, because
            // assigning SelectedUserLoginName recomputes the visibility and account-type
            // properties.
            _newPassword = new NotifyProperty<string>(this, "NewPassword", string.Empty);
            _confirmNewPassword = new NotifyProperty<string>(this, "ConfirmNewPassword", string.Empty);
            _adminLoginName = new NotifyProperty<string>(this, "AdminLoginName", default(string));
            _adminLoginPassword = new NotifyProperty<string>(this, "AdminLoginPassword", default(string));
            _isConnectUsingWNT = new NotifyProperty<bool>(this, "IsConnectUsingWNT", true);
            _userLoginNameList = new NotifyProperty<List<UserLoginName>>(this, "UserLoginNameList", default(List<UserLoginName>));
            _selectedUserLoginName = new NotifyProperty<string>(this, "SelectedUserLoginName", default(string));
            _errorMessage = new NotifyProperty<string>(this, "ErrorMessage", string.Empty);
            _finalErrorMessage = new NotifyProperty<string>(this, "FinalErrorMessage", string.Empty);
            _finalInfo = new NotifyProperty<string>(this, "FinalInfo", string.Empty);
            _sqlAdminAccount = new NotifyProperty<Visibility>(this, "SQLAdminAccount", Visibility.Hidden);
            _sqlConnectType = new NotifyProperty<Visibility>(this, "SQLConnectType", Visibility.Visible);
            _sqlWinConnectType = new NotifyProperty<Visibility>(this, "SQLWinConnectType", Visibility.Hidden);
            _DialogVisible = new NotifyProperty<bool>(this, "DialogVisible", false);
            _DialogCommit = new NotifyProperty<bool>(this, "DialogCommit", false);
            _enableForm = new NotifyProperty<bool>(this, "EnableForm", true);
            _progressValue = new NotifyProperty<int>(this, "ProgressValue", 0);
            _loginScreenVisibilty = new NotifyProperty<Visibility>(this, "LoginScreenVisibilty", Visibility.Visible);
            _changePwdScreenVisibilty = new NotifyProperty<Visibility>(this, "ChangePwdScreenVisibilty", Visibility.Collapsed);
            _infoScreenVisibilty = new NotifyProperty<Visibility>(this, "InfoScreenVisibilty", Visibility.Collapsed);
            _showPassword = new NotifyProperty<bool>(this, "ShowPassword", false);
            _showPasswordVisibility = new NotifyProperty<Visibility>(this, "ShowPasswordVisibility", Visibility.Collapsed);
            _hidePasswordVisibiliity = new NotifyProperty<Visibility>(this, "HidePasswordVisibility", Visibility.Visible);
            _BISServices = new NotifyProperty<ObservableCollection<BISService>>(this, "BISServiceCollection", default(ObservableCollection<BISService>));
            _isLoginServer = new NotifyProperty<bool>(this, "IsLoginServer", true);
            _accountType = new NotifyProperty<string>(this, "AccountType", string.Empty);
            _accountLocation = new NotifyProperty<string>(this, "AccountLocation", string.Empty);
            _rebootVisibiliity = new NotifyProperty<Visibility>(this, "RebootVisibility", Visibility.Hidden);
            _finalHintMessage = new NotifyProperty<string>(this, "FinalHintMessage", string.Empty);

            // Order matters. IsLoginServer must be known before the remote check and the login
            // list. The remote flags must be set before SelectedUserLoginName is assigned, because
            // its setter reads IsRemoteSQL to decide which credential fields to show.
            CheckForLoginServer();
            if (IsLoginServer)
            {
                CheckForRemoteSQL();
            }
            UserLoginNameList = _pmModel.GetLoginNameList(IsLoginServer);
            // The default login depends on the machine role, and assigning it runs the setter's
            // clearing and visibility logic. For example, on a non-login server MgtS-Service is a
            // Windows account, so the SQL connection choice stays hidden.
            SelectedUserLoginName = IsLoginServer ? "logbuch_query" : "MgtS-Service";
            // The setter above already calls SetHintMessage with the same inputs, so this call
            // repeats it.
            SetHintMessage();
        }

        #region Properties

        public string NewPassword
        {
            get
            {
                return _newPassword.Value;
            }
            set
            {
                _newPassword.SetValue(value);
                // The check runs only once the confirmation has text: a differing pair sets the
                // mismatch message and an equal pair clears it. With an empty confirmation,
                // ErrorMessage is left as it was.
                if (!_isReset && !string.IsNullOrEmpty(_confirmNewPassword.Value))
                {
                    if (_confirmNewPassword.Value != _newPassword.Value)
                    {
                        ErrorMessage = PwdMgrRes.ResourceManager.GetString("PwdSame");
                        return;//returning because if the first condition fails then no point of continuing
                    }
                    else if (_confirmNewPassword.Value == _newPassword.Value)
                    {
                        ErrorMessage = string.Empty;
                    }
                }


            }
        }

        public string ConfirmNewPassword
        {
            get
            {
                return _confirmNewPassword.Value;
            }
            set
            {
                _confirmNewPassword.SetValue(value);
                // ErrorMessage is cleared first, so only the checks below can bring the mismatch
                // text back. When the lengths differ, a confirmation that is still a prefix of the
                // new password counts as typing in progress. With new "abc1", "ab" gives no error
                // while "ax" gives the mismatch text, and "abc2", with equal length, gives it too.
                ErrorMessage = string.Empty;
                if (!_isReset && _confirmNewPassword.Value != _newPassword.Value)
                {

                    if (_confirmNewPassword.Value.Length == _newPassword.Value.Length)
                    {
                        if (_confirmNewPassword.Value != _newPassword.Value)
                        {
                            ErrorMessage = PwdMgrRes.ResourceManager.GetString("PwdSame");
                        }
                        else if (_confirmNewPassword.Value == _newPassword.Value)
                        {
                            ErrorMessage = string.Empty;
                        }
                    }
                    else if (!_newPassword.Value.StartsWith(_confirmNewPassword.Value))
                    {
                        ErrorMessage = PwdMgrRes.ResourceManager.GetString("PwdSame");
                    }
                }
            }
        }

        public string AdminLoginName
        {
            get
            {
                return _adminLoginName.Value;
            }
            set
            {
                _adminLoginName.SetValue(value);
            }
        }

        public string AdminLoginPassword
        {
            get
            {
                return _adminLoginPassword.Value;
            }
            set
            {
                _adminLoginPassword.SetValue(value);
            }
        }

        public bool IsConnectUsingWNT
        {
            get
            {
                return _isConnectUsingWNT.Value;
            }
            set
            {
                _isConnectUsingWNT.SetValue(value);
                // The admin login fields appear only when SQL authentication is chosen. The
                // Windows-authentication route calls SQLManager without admin credentials.
                if (!_isConnectUsingWNT.Value) _sqlAdminAccount.SetValue(Visibility.Visible);
                else _sqlAdminAccount.SetValue(Visibility.Hidden);
            }
        }

        public List<UserLoginName> UserLoginNameList
        {
            get
            {
                return _userLoginNameList.Value;
            }
            set
            {
                _userLoginNameList.SetValue(value);
            }
        }

        public string SelectedUserLoginName
        {
            get
            {
                return _selectedUserLoginName.Value;
            }
            set
            {
                _selectedUserLoginName.SetValue(value);
                // The two Windows accounts are matched exactly and case-sensitively, as
                // "Mgts-SSRS-Viewer" and "MgtS-Service"; every other name is handled as a SQL
                // login. For Windows accounts the admin fields appear only on a remote deployment,
                // and for Mgts-SSRS-Viewer only when the reporting server itself is remote. For
                // example, a remote database with a local reporting server shows them for
                // MgtS-Service but hides them for Mgts-SSRS-Viewer.
                if (_selectedUserLoginName.Value == "Mgts-SSRS-Viewer" || _selectedUserLoginName.Value == "MgtS-Service")
                {
                    SQLConnectType = Visibility.Hidden;
                    SQLAdminAccount = Visibility.Hidden;
                    if (IsRemoteSQL)
                    {
                        SQLWinConnectType = Visibility.Visible;
                        SQLAdminAccount = Visibility.Visible;
                    }
                    if (_selectedUserLoginName.Value == "Mgts-SSRS-Viewer" && !_isRemoteSSRSSQL)
                    {
                        SQLWinConnectType = Visibility.Hidden;
                        SQLAdminAccount = Visibility.Hidden;
                    }
                    AccountType = PwdMgrRes.ResourceManager.GetString("AcntTypWin");
                }
                else
                {
                    SQLConnectType = Visibility.Visible;
                    SQLWinConnectType = Visibility.Hidden;
                    // SQL logins show the connection-type choice, and need the admin fields only
                    // when SQL authentication is selected.
                    SQLAdminAccount = IsConnectUsingWNT ? Visibility.Hidden : Visibility.Visible;
                    AccountType = PwdMgrRes.ResourceManager.GetString("AcntTypSQL");
                }
                SetHintMessage();
                // Changing the login clears all credentials, and _isReset suppresses the mismatch
                // checks while that happens. In the chained assignment, ConfirmNewPassword is set
                // first and NewPassword second; ConfirmNewPassword's setter also clears
                // ErrorMessage.
                _isReset = true;
                AdminLoginName = AdminLoginPassword = string.Empty;
                NewPassword = ConfirmNewPassword = string.Empty;
                _isReset = false;
            }

        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage.Value;
            }
            set
            {
                _errorMessage.SetValue(value);
            }
        }

        public string FinalErrorMessage
        {
            get
            {
                return _finalErrorMessage.Value;
            }
            set
            {
                _finalErrorMessage.SetValue(value);
            }
        }

        public string FinalInfo
        {
            get
            {
                return _finalInfo.Value;
            }
            set
            {
                _finalInfo.SetValue(value);
            }
        }

        public Visibility SQLAdminAccount
        {
            get
            {
                return _sqlAdminAccount.Value;
            }
            set
            {
                _sqlAdminAccount.SetValue(value);
            }
        }

        public Visibility SQLConnectType
        {
            get
            {
                return _sqlConnectType.Value;
            }
            set
            {
                _sqlConnectType.SetValue(value);
            }
        }

        public Visibility SQLWinConnectType
        {
            get
            {
                return _sqlWinConnectType.Value;
            }
            set
            {
                _sqlWinConnectType.SetValue(value);
            }
        }

        public bool DialogVisible
        {
            get
            {
                return _DialogVisible.Value;
            }
            set
            {
                // Only an actual change is passed to the wrapper. CheckMgtsServiceServices sets
                // this true and then false around its read of DialogCommit.
                if (_DialogVisible.Value != value)
                {
                    _DialogVisible.SetValue(value);
                }
            }
        }

        public bool DialogCommit
        {
            get
            {
                return _DialogCommit.Value;
            }
            set
            {
                if (_DialogCommit.Value != value)
                {
                    _DialogCommit.SetValue(value);
                }
            }
        }

        public bool EnableForm
        {
            get
            {
                return _enableForm.Value;
            }

            set
            {
                if (_enableForm.Value != value)
                {
                    _enableForm.SetValue(value);
                }
            }
        }

        public int ProgressValue
        {
            get
            {
                return _progressValue.Value;
            }

            set
            {
                if (_progressValue.Value != value)
                {
                    _progressValue.SetValue(value);
                }
            }
        }

        public Visibility LoginScreenVisibilty
        {
            get
            {
                return _loginScreenVisibilty.Value;
            }

            set
            {
                _loginScreenVisibilty.SetValue(value);
            }
        }

        public Visibility ChangePwdScreenVisibilty
        {
            get
            {
                return _changePwdScreenVisibilty.Value;
            }

            set
            {
                _changePwdScreenVisibilty.SetValue(value);
            }
        }

        public Visibility InfoScreenVisibilty
        {
            get
            {
                return _infoScreenVisibilty.Value;
            }

            set
            {
                _infoScreenVisibilty.SetValue(value);
            }
        }

        public bool ShowPassword
        {
            get
            {
                return _showPassword.Value;
            }
            set
            {
                _showPassword.SetValue(value);
                //visibilty(for show hide password button in controlview.xaml file) setup should be done here instead of in xaml, because the button click will not fire relayspource command (as the two buttons are overlapping
                //http://stackoverflow.com/questions/10072817/variables-not-getting-updated-in-wpf-model
                if (_showPassword.Value)
                {
                    // Exactly one of the two overlapping buttons is visible at a time: true shows
                    // ShowPasswordVisibility and collapses HidePasswordVisibility, and false does
                    // the reverse.
                    this.ShowPasswordVisibility = Visibility.Visible;
                    this.HidePasswordVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.ShowPasswordVisibility = Visibility.Collapsed;
                    this.HidePasswordVisibility = Visibility.Visible;
                }
            }
        }

        public Visibility ShowPasswordVisibility
        {
            get
            {
                return _showPasswordVisibility.Value;
            }
            set
            {
                _showPasswordVisibility.SetValue(value);
            }
        }

        public Visibility HidePasswordVisibility
        {
            get
            {
                return _hidePasswordVisibiliity.Value;
            }
            set
            {
                _hidePasswordVisibiliity.SetValue(value);
            }
        }

        public ObservableCollection<BISService> BISServiceCollection
        {
            get
            {
                return _BISServices.Value;
            }
            set
            {
                _BISServices.SetValue(value);
            }
        }

        public bool IsLoginServer
        {
            get
            {
                return _isLoginServer.Value;
            }
            set
            {
                _isLoginServer.SetValue(value);
            }
        }

        public bool IsRemoteSQL
        {
            get
            {
                // True when either the database host or the reporting server host is another
                // machine. On a non-login server both flags stay false, so this is false there.
                return _isRemoteELSQL || _isRemoteSSRSSQL;
            }
        }

        public string AccountType
        {
            get
            {
                return _accountType.Value;
            }
            set
            {
                _accountType.SetValue(value);
            }
        }

        public string AccountLocation
        {
            get
            {
                return _accountLocation.Value;
            }
            set
            {
                _accountLocation.SetValue(value);
            }
        }

        public Visibility RebootVisibility
        {
            get
            {
                return _rebootVisibiliity.Value;
            }
            set
            {
                _rebootVisibiliity.SetValue(value);
            }
        }

        public string FinalHintMessage
        {
            get
            {
                return _finalHintMessage.Value;
            }
            set
            {
                _finalHintMessage.SetValue(value);
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Method attached to 'ChangePassword' button in the view
        /// </summary>
        public ICommand btnSave_Click
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand. This one runs
                // UpdatePassword on the calling thread, which hands the slow work to a
                // BackgroundWorker.
                return new DelegateCommand(this.UpdatePassword);
            }
        }

        public ICommand btnInfoBack_Click
        {
            get
            {
                // btnInfoBack and btnNext both switch to the change-password screen; only btnBack
                // returns to the first screen.
                return new DelegateCommand(() =>
                {
                    LoginScreenVisibilty = Visibility.Collapsed;
                    ChangePwdScreenVisibilty = Visibility.Visible;
                    InfoScreenVisibilty = Visibility.Collapsed;
                });
            }
        }


        public ICommand btnBack_Click
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LoginScreenVisibilty = Visibility.Visible;
                    ChangePwdScreenVisibilty = Visibility.Collapsed;
                    InfoScreenVisibilty = Visibility.Collapsed;
                });
            }
        }

        public ICommand btnNext_Click
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LoginScreenVisibilty = Visibility.Collapsed;
                    ChangePwdScreenVisibilty = Visibility.Visible;
                    InfoScreenVisibilty = Visibility.Collapsed;
                });
            }
        }

        public ICommand btnReboot_Click
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The button for this command is made visible by UpdateWindowsPassword after a
                    // successful MgtS-Service change. The string is the reason passed to
                    // DoExitWindows.
                    ChangePasswordLib.Reboot.DoExitWindows("MgtS-Service password change");
                });
            }
        }

        #endregion Commands


        #region Methods

        public void UpdatePassword()
        {
            try
            {
                // Clearing both messages here matters for two reasons. IsValidInput appends to
                // ErrorMessage, and the worker steps test FinalErrorMessage for emptiness to
                // decide whether to go on. A declined MgtS-Service confirmation re-enables the
                // form and returns with nothing changed.
                this.ErrorMessage = string.Empty;
                this.FinalErrorMessage = string.Empty;
                if (IsValidInput())
                {
                    this.EnableForm = false;
                    //Check if the MgtsService's windows service and com applications are currently not running
                    if (SelectedUserLoginName == "MgtS-Service" && !CheckMgtsServiceServices())
                    {
                        this.EnableForm = true;
                        return;
                    }

                    // A new worker is created for each save. DoWork runs on a pool thread.
                    // ProgressChanged and RunWorkerCompleted are raised through the
                    // synchronization context captured by RunWorkerAsync, which is the UI thread's
                    // when the command runs there, so the completion handler can switch screens.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                    worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                if (ErrorMessage != string.Empty)
                {
                    logger.Error("Additional error info " + ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Function validates user input, updates password, restarts service if it's logbuch and exit the window on success
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                // Progress goes 5, 40, 80 and 100 around three phases: the password change, the
                // propagation and the restart. Every exception is caught below, so failures reach
                // the completion handler only through FinalErrorMessage, never through e.Error.
                worker.ReportProgress(05);

                String asUserName = System.Environment.UserName;

                //If password for windows user needs to be updated then call appropriate function
                if (SelectedUserLoginName == "Mgts-SSRS-Viewer" || SelectedUserLoginName == "MgtS-Service")
                    UpdateWindowsPassword();
                else //If there is a SQL login then update password for SQL login
                {
                    UpdateSQLPassword();
                    logger.Info(string.Format("SQL login password updated for '{0}' " + (IsConnectUsingWNT ? " " : " through SQL Admin  " + AdminLoginName + " ") + "by windows user '{1}'", SelectedUserLoginName, asUserName));
                }
                worker.ReportProgress(40);

                // Propagation depends on the login. MgtS-Service pushes the password into the COM
                // applications and services found by CheckMgtsServiceServices, smartclient writes
                // it into the web.config, and every other login has it written to the password
                // file. The MgtS-Service branch is reached only after UpdateWindowsPassword
                // succeeded, since that method throws otherwise.
                if (SelectedUserLoginName == "MgtS-Service")
                {
                    ApplyOnMgtsServices();
                }
                //EXAM-461 - Change password tool should update the smart client's web.config programmatically.
                else if (SelectedUserLoginName == "smartclient")
                {
                    // The && short-circuits, so the web.config is touched only when the SQL change
                    // reported no error. A false return becomes the formatted message.
                    if (this.FinalErrorMessage == string.Empty && !UpdatePasswordInScWebconfigFile())
                    {
                        this.FinalErrorMessage = string.Format(SC_ERROR_Format, SelectedUserLoginName);
                    }
                }
                else if (this.FinalErrorMessage == string.Empty)
                {
                    //All other logins should have it's password hashed and stored in a special file in a define location(win32 specific but still supports 64 bit)
                    this.FinalErrorMessage = BISDBUserHelper.WriteDBUserInfoIntoFile(GetXmlKey(this.SelectedUserLoginName), this.NewPassword, new string[] { Bis.SecureInfo.Declares.BIS_CRYPTO_DBUSER_PWHASH(), Bis.SecureInfo.Declares.BIS_CRYPTO_DBUSER_VIKEY() }, false);
                    logger.Info("Password saved in file for " + this.SelectedUserLoginName);
                }
                worker.ReportProgress(80);
                //on success refresh all service which uses the password for password change of logbuch_w
                if (SelectedUserLoginName == "logbuch_w")
                {
                    // This runs even when an earlier step set FinalErrorMessage. RestartService
                    // appends its own error to that message instead of replacing it.
                    this.RestartService();
                }
                worker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // A message already set by a failing step is kept, because the Windows helpers set
                // FinalErrorMessage before throwing their own generic text. Only when no message
                // was set does the exception text become it.
                if (FinalErrorMessage != string.Empty)
                {
                    logger.Error("Additional error info " + FinalErrorMessage);
                }
                else
                {
                    FinalErrorMessage = ex.Message;
                }
            }
        }

        /// <summary>
        /// Updates password for smart client in web.config 
        /// </summary>
        private bool UpdatePasswordInScWebconfigFile()
        {
            try
            {
                // Returns false, with a log entry, when the IIS application, its web.config or the
                // target element is missing. On an exception it sets FinalErrorMessage and
                // rethrows, and the DoWork catch then keeps that message.
                bool result = false;
                var path = GetPhysicalPathOfIISApp("/sc/api");
                if (string.IsNullOrEmpty(path))
                {
                    logger.Error("Smart client application path is not found, cannot update the ConnectionString's password.");
                }
                else
                {
                    // The folder is the physical path of the first virtual directory of the
                    // "/sc/api" application.
                    var webConfigFile = path + @"//web.config";
                    if (File.Exists(webConfigFile))
                    {
                        //EXAM-1460 : Power Shell execution was failing due to session expiry. So load config as XML document. Using xPath will allow searching location section as well.
                        var webConfig = new XmlDocument();
                        // The file is loaded and saved as an XmlDocument with PreserveWhitespace
                        // left false, so insignificant whitespace in it may be reformatted on
                        // save.
                        webConfig.Load(webConfigFile);

                        var node = webConfig.SelectSingleNode(SC_SECRET_XPATH) as XmlElement;
                        if (node != null)
                        {
                            // Encrypt the string with Password Manager entropy and return the string
                            var encryptedString = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(NewPassword), SHELL_DB_PASSWORD_ENTROPY, DataProtectionScope.LocalMachine));
                            node.SetAttribute("value", encryptedString);

                            webConfig.Save(webConfigFile);
                            result = true;
                        }
                        else
                        {
                            logger.Error("Environment variable not found in the smart client web config file, cannot update the ConnectionString's password.");
                        }
                    }
                    else
                    {
                        logger.Error("Smart client's web config file not found, cannot update the ConnectionString's password.");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                this.FinalErrorMessage = string.Format(SC_ERROR_Format, SelectedUserLoginName);
                throw ex;
            }
        }

        /// <summary>
        /// Scans every application of every IIS site for an exact, case-sensitive path match. The
        /// loops do not stop at a match, so when several sites host the same application path the
        /// last one enumerated wins; no match returns an empty string. The ServerManager is
        /// disposed by the using block.
        /// </summary>
        private static string GetPhysicalPathOfIISApp(string appPath)
        {
            string result = string.Empty;
            using (ServerManager srvman = new ServerManager())
            {
                foreach (Site site in srvman.Sites)
                {
                    foreach (Microsoft.Web.Administration.Application app in site.Applications)
                    {
                        if (app.Path == appPath)
                        {
                            VirtualDirectory vd = app.VirtualDirectories.FirstOrDefault();
                            if (vd != null)
                            {
                                result = vd.PhysicalPath;
                            }
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks one of three routes. Mgts-SSRS-Viewer with a local reporting server is changed
        /// locally even when the database is remote; any other case on a remote deployment takes
        /// the remote route; everything else is local. For example, MgtS-Service with a remote
        /// database takes the remote route, which changes the account on both machines.
        /// </summary>
        private void UpdateWindowsPassword()
        {
            //windows account password updates must be handled in 3 different paths
            if (_selectedUserLoginName.Value == "Mgts-SSRS-Viewer" && !_isRemoteSSRSSQL)
            {
                UpdateWindowsPasswordForLocal();
            }
            else if (IsRemoteSQL)
            {
                UpdateWindowsPasswordForRemoteSQL();
            }
            else
            {
                UpdateWindowsPasswordForLocal();
            }
            if (SelectedUserLoginName == "MgtS-Service" && FinalErrorMessage == string.Empty)
            {
                RebootVisibility = Visibility.Visible;
            }
        }

        private void UpdateWindowsPasswordForLocal()
        {
            // WindowsManager returns an error text, which this code treats as success when empty.
            // A non-empty text is stored in FinalErrorMessage and also thrown, so DoWork's catch
            // keeps it and the later steps are skipped.
            WindowsManager windowsManager = new WindowsManager();
            string asUserName = Environment.UserName;
            //Change the windows login password
            FinalErrorMessage = windowsManager.UpdateLocalWNTPassword(SelectedUserLoginName, NewPassword);
            if (FinalErrorMessage != string.Empty)
            {
                throw new Exception(FinalErrorMessage);
            }
            logger.Info(string.Format("Windows login password for '{0}' is updated by user '{1}'", SelectedUserLoginName, asUserName));
        }

        private void UpdateWindowsPasswordForRemoteSQL()
        {
            string remoteSystemName = string.Empty;
            WindowsManager windowsManager = new WindowsManager();
            string asUserName = Environment.UserName;
            //if sql server is on remote, run code on remote server
            if (_isRemoteELSQL && SelectedUserLoginName == "MgtS-Service")
            {
                // The host is the part of the database instance name before the backslash:
                // "DBHOST\INST" gives "DBHOST", and a name without a backslash is used whole. The
                // admin login and password from the form are used to reach that machine.
                remoteSystemName = RegistryHelper.GetDBInstanceNameFromRegistry().Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[0];
                //Change the windows login password on the remote server
                FinalErrorMessage = windowsManager.UpdateRemoteWNTPassword(remoteSystemName, AdminLoginName, AdminLoginPassword, SelectedUserLoginName, NewPassword);
                if (FinalErrorMessage != string.Empty)
                {
                    // FinalErrorMessage already holds the manager's text, so the user sees that
                    // text and not this generic one.
                    throw new Exception("Error in changing Remote SQL server password for user " + SelectedUserLoginName);
                }
                logger.Info(string.Format("Windows login password for '{0}' is updated by user '{1}' using windows account '{2}' in the remote SQL server '{3}'", SelectedUserLoginName, asUserName, AdminLoginName, remoteSystemName));
            }

            // Each later block also needs an empty FinalErrorMessage. For MgtS-Service with only
            // the reporting server remote, the first block is skipped, this one does not apply,
            // and only the local account is changed.
            if (_isRemoteSSRSSQL && SelectedUserLoginName == "Mgts-SSRS-Viewer" && FinalErrorMessage == string.Empty)
            {
                remoteSystemName = BISReportsRegistryHelper.ReportingServicesServerName;
                //Change the windows login password on the remote reporting server
                FinalErrorMessage = windowsManager.UpdateRemoteWNTPassword(remoteSystemName, AdminLoginName, AdminLoginPassword, SelectedUserLoginName, NewPassword);
                if (FinalErrorMessage != string.Empty)
                {
                    throw new Exception("Error in changing Remote SQL reporting server password for user " + SelectedUserLoginName);
                }
                logger.Info(string.Format("Windows login password for '{0}' is updated by user '{1}' using windows account '{2}' in the remote SQL server '{3}'", SelectedUserLoginName, asUserName, AdminLoginName, remoteSystemName));
            }

            // MgtS-Service is also changed on this machine, and only after any remote change for
            // it succeeded.
            if (SelectedUserLoginName == "MgtS-Service" && FinalErrorMessage == string.Empty)
            {
                //Change the local windows login password
                FinalErrorMessage = windowsManager.UpdateLocalWNTPassword(SelectedUserLoginName, NewPassword);
                if (FinalErrorMessage != string.Empty)
                {
                    throw new Exception("Error in changing local server password for user " + SelectedUserLoginName);
                }
                logger.Info(string.Format("Windows login password for '{0}' is updated by user '{1}'", SelectedUserLoginName, asUserName));
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs after DoWork whatever happened. On success the hint and the success text
            // are built before Reset, because Reset sets SelectedUserLoginName back to the default
            // and both read it. On failure the form keeps its input. In both cases the form is
            // re-enabled, progress returns to 0 and the result screen is shown.
            FinalHintMessage = string.Empty;
            if (FinalErrorMessage == string.Empty)
            {
                GetFinalHintMessage();
                FinalInfo = string.Format(PwdMgrRes.ResourceManager.GetString("Success"), this.SelectedUserLoginName);
                logger.Info("Password fully updated successfully for " + this.SelectedUserLoginName);
                this.Reset();
            }
            else
            {
                // Long messages are broken every 140 characters, as traced in WrapErrormessage.
                FinalErrorMessage = WrapErrormessage(FinalErrorMessage, 140);
                FinalInfo = string.Format(PwdMgrRes.ResourceManager.GetString("NotSuccess"), this.SelectedUserLoginName);
                logger.Error("Password not updated successfully for " + this.SelectedUserLoginName + Environment.NewLine + "Error : " + FinalErrorMessage);
            }
            this.EnableForm = true;
            this.ProgressValue = 0;           
          
            LoginScreenVisibilty = Visibility.Collapsed;
            ChangePwdScreenVisibilty = Visibility.Collapsed;
            InfoScreenVisibilty = Visibility.Visible;
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProgressValue = e.ProgressPercentage;
        }

        private void UpdateSQLPassword()
        {
            // Only logbuch_w and logbuch_query are also changed in the report server connections.
            // Only logbuch_w is changed in the linked servers, and only logbuch_query gets the
            // report server password call. The reporting server connection update below runs
            // whatever FinalErrorMessage holds.
            string _instanceName = RegistryHelper.GetDBInstanceNameFromRegistry();
            string _reportServerInstanceName = RegistryHelper.GetReportSereverInstanceNameFromRegistry();
            bool isChangeInReportServer = (SelectedUserLoginName == "logbuch_w" || SelectedUserLoginName == "logbuch_query");
            bool isChangeInLinkedServer = SelectedUserLoginName == "logbuch_w";
            bool isReportServerLogin = SelectedUserLoginName == "logbuch_query";
            if (IsConnectUsingWNT)
            {
                UpdateSQLPasswordByNTAuth(_instanceName, _reportServerInstanceName, isChangeInReportServer, isChangeInLinkedServer);
            }
            else
            {
                UpdateSQLPasswordBySQLAuth(_instanceName, _reportServerInstanceName, isChangeInReportServer, isChangeInLinkedServer);
            }
            UpdateDbConnectionInReportingServer(_reportServerInstanceName);
            // With bool operands, & evaluates both sides; neither side has side effects, so the
            // result equals that of &&.
            if (FinalErrorMessage == string.Empty & isReportServerLogin)
            {
                SQLManager sqlManager = new SQLManager();
                FinalErrorMessage = sqlManager.ChangeReportServerPassowrd(NewPassword);
            }
        }

        private void UpdateDbConnectionInReportingServer(string sqlInstanceName)
        {
            //for remote SQL deployment, update the db connection information in reporting server when user type is logbuch_w
            if (SelectedUserLoginName == "logbuch_w" && _isRemoteELSQL && !_isRemoteSSRSSQL)
            {
                // Applies only to logbuch_w when the database is remote and the reporting server
                // local. The parameter receives the report server instance name from
                // UpdateSQLPassword and is expected as "host\instance". For "DBHOST\INST" on
                // another machine the database name becomes "ReportServer$INST". A value with no
                // instance part makes index [1] throw, and DoWork's catch reports it.
                if (sqlInstanceName.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower() != Environment.MachineName.ToLower())
                {
                    ReportServerManager reportServerManager = new ReportServerManager();
                    string dbName = string.Format("ReportServer${0}", sqlInstanceName.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[1]);
                    reportServerManager.SetDatabaseConnection(sqlInstanceName, dbName, 1, SelectedUserLoginName, NewPassword);

                    logger.Info("Password set for " + SelectedUserLoginName + " in reporting service");
                }
            }
        }

        private void UpdateSQLPasswordBySQLAuth(string _instanceName, string _reportServerInstanceName, bool IsChangeInReportServer, bool IsChangeInLinkedServer)
        {
            // Each step runs only while the previous one returned an empty message, so the first
            // failure ends the chain and its text stays in FinalErrorMessage. The linked servers
            // are changed on the report server instance, and every call is authenticated with the
            // admin login from the form.
            SQLManager sqlManager = new SQLManager();
            //Change the sql login password
            FinalErrorMessage = sqlManager.ChangeLoginPassowrd(_instanceName, SelectedUserLoginName, NewPassword, AdminLoginName, AdminLoginPassword);
            //Set the password in stored database connections
            if (FinalErrorMessage == string.Empty & IsChangeInReportServer)
            {
                FinalErrorMessage = sqlManager.ChangeLoginPassowrdForReportServer(_reportServerInstanceName, SelectedUserLoginName, NewPassword, AdminLoginName, AdminLoginPassword);
            }
            //Set the password in mgts-linked-servers
            if (FinalErrorMessage == string.Empty & IsChangeInLinkedServer)
            {
                FinalErrorMessage = sqlManager.ChangeLinkedServerPassowrd(_reportServerInstanceName, SelectedUserLoginName, NewPassword, AdminLoginName, AdminLoginPassword);
            }
        }

        private void UpdateSQLPasswordByNTAuth(string _instanceName, string _reportServerInstanceName, bool IsChangeInReportServer, bool IsChangeInLinkedServer)
        {
            // Same chain as the SQL-authentication variant, but no admin credentials are passed to
            // the calls.
            SQLManager sqlManager = new SQLManager();
            //Change the sql login password 
            FinalErrorMessage = sqlManager.ChangeLoginPassowrd(_instanceName, SelectedUserLoginName, NewPassword);
            //Set the password in stored database connections
            if (FinalErrorMessage == string.Empty & IsChangeInReportServer)
            {
                FinalErrorMessage = sqlManager.ChangeLoginPassowrdForReportServer(_reportServerInstanceName, SelectedUserLoginName, NewPassword);

            }
            //Set the password in mgts-linked-servers
            if (FinalErrorMessage == string.Empty & IsChangeInLinkedServer)
            {
                FinalErrorMessage = sqlManager.ChangeLinkedServerPassowrd(_reportServerInstanceName, SelectedUserLoginName, NewPassword);
            }
        }

        /// <summary>
        /// Restarting the BIS EventLog Manager service, on password updation of logbuch_w
        /// </summary>
        private void RestartService()
        {
            // Only a running service is restarted; a stopped one stays stopped. WaitForStatus has
            // no timeout, so a service that hangs blocks the worker; an error is logged and
            // added to the errors reported to the user.
            using (ServiceController sc = new ServiceController("BIS EventLog Manager"))
            {
                try
                {
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // When FinalErrorMessage was empty, the result starts with a line break, e.g.
                    // "" becomes NewLine plus the restart error. The completion handler then
                    // reports the whole save as failed, although the password was already changed.
                    FinalErrorMessage = FinalErrorMessage + Environment.NewLine + "Error when restarting service BIS EventLog Manager , error message : " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Fetches the node key in the XML stored in hash former for various user login names
        /// </summary>
        private string GetXmlKey(string UserLoginName)
        {
            // Maps a login name to its element key in the password file, by exact case-sensitive
            // match. Unlisted names such as "MgtS-Service" or "smartclient" give an empty string,
            // but DoWork sends those two down other branches.
            string xmlKey = string.Empty;
            switch (UserLoginName)
            {
                case "logbuch_w":
                    xmlKey = "LogbuchWriter";
                    break;

                case "logbuch_query":
                    xmlKey = "LogbuchQuery";
                    break;

                case "db9000_w":
                    xmlKey = "Db9000Writer";
                    break;

                case "db9000_query":
                    xmlKey = "Db9000Query";
                    break;

                case "Mgts-SSRS-Viewer":
                    xmlKey = "MgtsSSRSViewer";
                    break;
            }

            return xmlKey;
        }

        private void Reset()
        {
            // Assigning SelectedUserLoginName runs its setter even when the name is unchanged,
            // which clears the credentials and recomputes visibility. The assignments below repeat
            // the clearing and also empty ErrorMessage.
            SelectedUserLoginName = IsLoginServer ? "logbuch_query" : "MgtS-Service";
            NewPassword = string.Empty;
            ConfirmNewPassword = string.Empty;
            ErrorMessage = string.Empty;
            AdminLoginName = string.Empty;
            AdminLoginPassword = string.Empty;
        }

        /// <summary>
        /// Validates the User Inputs
        /// </summary>
        private bool IsValidInput()
        {
            // Every failing rule is collected into ErrorMessage instead of stopping at the first,
            // and each later message is appended after a line break. With a filled new password
            // and an empty confirmation, the text therefore begins with a line break and the
            // mismatch text follows.
            bool isValidInput = true;
            if (string.IsNullOrEmpty(NewPassword))
            {
                isValidInput = false;
                ErrorMessage = PwdMgrRes.ResourceManager.GetString("PwdEmpty");
            }
            if (string.IsNullOrEmpty(ConfirmNewPassword))
            {
                isValidInput = false;
                ErrorMessage = ErrorMessage + Environment.NewLine + PwdMgrRes.ResourceManager.GetString("VerificationPwdEmpty");
            }
            if (NewPassword != ConfirmNewPassword)
            {
                isValidInput = false;
                ErrorMessage = ErrorMessage + Environment.NewLine + PwdMgrRes.ResourceManager.GetString("PwdSame");
            }
            //SQL admin account is required at extreme scenario
            if ((!IsConnectUsingWNT && SelectedUserLoginName != "Mgts-SSRS-Viewer" && SelectedUserLoginName != "MgtS-Service") ||
                (IsRemoteSQL && ((SelectedUserLoginName == "Mgts-SSRS-Viewer" && _isRemoteSSRSSQL) || SelectedUserLoginName == "MgtS-Service")))
            {
                if (string.IsNullOrEmpty(AdminLoginName))
                {
                    isValidInput = false;
                    ErrorMessage = ErrorMessage + Environment.NewLine + PwdMgrRes.ResourceManager.GetString("SQLLoginEmpty");
                }
                if (string.IsNullOrEmpty(AdminLoginPassword))
                {
                    isValidInput = false;
                    ErrorMessage = ErrorMessage + Environment.NewLine + PwdMgrRes.ResourceManager.GetString("SQLPwdEmpty");
                }
            }
            return isValidInput;
        }

        /// <summary>
        /// It checks if MgtsService's services are currently running or not, if it runs any service then it shows a confirmation message and accordingly 
        /// runs will terminate or modify the running services, COM is/are also included in this
        /// </summary>
        private bool CheckMgtsServiceServices()
        {
            // Finds COM applications and services set to run as the local account ".\MgtS-Service"
            // and lists them for the confirmation dialog. The two tables are kept in fields for
            // ApplyOnMgtsServices, so this must run before the worker starts. The dialog is shown
            // even when both tables are empty.
            COMFinder finder = new COMFinder();
            ServiceFinder sf = new ServiceFinder();
            BISServiceCollection = new ObservableCollection<BISService>();
            _comApplications = finder.FindRunAsAppIDs(@".\MgtS-Service");
            _services = sf.FindRunAsServices(@".\MgtS-Service");

            foreach (string iD in _comApplications.Keys)
            {
                COMApp app = (COMApp)_comApplications[iD];
                BISServiceCollection.Add(new BISService { Type = PwdMgrRes.ResourceManager.GetString("COMApp"), Component = app.Name, Action = PwdMgrRes.ResourceManager.GetString("RunAsPassword") });
            }
            foreach (string ser in _services.Keys)
            {
                BISServiceCollection.Add(new BISService { Type = PwdMgrRes.ResourceManager.GetString("Service"), Component = ser, Action = PwdMgrRes.ResourceManager.GetString("StartPassword") });
            }

            // The result is whatever DialogCommit holds right after DialogVisible becomes true.
            // The answer must therefore be given while that change is being handled, for example
            // by a view that opens a modal dialog in response.
            DialogVisible = true;
            bool result = DialogCommit;
            DialogVisible = false;
            return result;
        }

        /// <summary>
        /// After getting the updated password for MgtsService success, updates it in all the COMs and services
        /// </summary>
        private void ApplyOnMgtsServices()
        {
            string errorMsg = string.Empty;

            // The LSA policy is opened with secret-creation access and disposed at the end of the
            // using block. Failures are collected per COM application and per service, so one
            // failure does not stop the others. The "Updating" log line is written after each
            // attempt, whether or not it failed.
            using (LSAPolicy policy = new LSAPolicy(LSAPolicy.LSA_AccessPolicy.POLICY_CREATE_SECRET))
            {
                foreach (COMApp app in _comApplications.Values)
                {
                    try
                    {
                        // The password is stored as LSA private data named "SCM:" plus the AppID.
                        // Both the name and the value get an explicit trailing null character
                        // before they are passed on.
                        policy.StorePrivateData("SCM:" + app.AppID + "\0", NewPassword + "\0");
                    }
                    catch (Exception ex)
                    {
                        errorMsg = errorMsg + Environment.NewLine + string.Format("Error when updating COM {0} , error message : {1}", app.Name, ex.Message);
                    }
                    logger.Info("Updating password for COM " + app.Name);
                }
            }
            foreach (string ser in _services.Values)
            {
                try
                {
                    // Services are addressed by the table's values, while the dialog listed its
                    // keys.
                    ServiceTool.SetServicePassword(ser, @".\MgtS-Service", NewPassword);
                }
                catch (Exception ex)
                {
                    errorMsg = errorMsg + Environment.NewLine + string.Format("Error when updating service {0} , error message : {1}", ser, ex.Message);
                }
                logger.Info("Updating password for service " + ser);
            }

            // FinalErrorMessage is replaced only when at least one update failed; otherwise it
            // keeps its current value.
            if (errorMsg != string.Empty)
            {
                FinalErrorMessage = errorMsg;
            }
        }

        private void CheckForLoginServer()
        {
            // SQLConnectType is hidden on non-login servers here, and the SelectedUserLoginName
            // assignment later in Initialize sets it again.
            IsLoginServer = RegistryHelper.CheckIsLoginServerFromRegistry();
            if (!IsLoginServer)
            {
                SQLConnectType = Visibility.Hidden;
            }
        }

        /// <summary>
        /// When remote sql server deployment, we have to use database server's system/instance name to execute the code on the remote server
        /// </summary>
        private void CheckForRemoteSQL()
        {
            // Compares the host part of the database instance name and the reporting server name
            // with this machine's name, using ToLower on both sides. For example, instance
            // "SQLHOST\INST" on machine "APP01" sets _isRemoteELSQL. The comparison is exact apart
            // from case, so any other spelling of this machine, such as an alias, counts as
            // remote.
            string sqlServerSystemName = RegistryHelper.GetDBInstanceNameFromRegistry().Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[0];
            _isRemoteELSQL = sqlServerSystemName.ToLower() != Environment.MachineName.ToLower();
            _isRemoteSSRSSQL = BISReportsRegistryHelper.ReportingServicesServerName.ToLower() != Environment.MachineName.ToLower();
        }

        private void SetHintMessage()
        {
            // On a remote deployment the location reads remote, or local and remote for
            // MgtS-Service; otherwise it reads local.
            if (IsRemoteSQL)
            {
                AccountLocation = PwdMgrRes.ResourceManager.GetString("AcntLocRemote");
                if (SelectedUserLoginName == "MgtS-Service")
                {
                    AccountLocation = PwdMgrRes.ResourceManager.GetString("AcntLocLocalAndRemote");
                }
            }
            else
            {
                AccountLocation = PwdMgrRes.ResourceManager.GetString("AcntLocLocal");
            }
        }

        private string WrapErrormessage(string ErrorMessage, int WrapLength)
        {
            try
            {
                // Inserts a line break and a dash after every WrapLength characters, recursing on
                // the rest. With 140, a 300-character message becomes 140 characters, a break, 140
                // more, another break and the last 20. A 280-character message gets a single
                // break, because its 140-character remainder is not longer than the limit. The
                // parameter hides the ErrorMessage property, so only the local copy changes.
                if (ErrorMessage.Length > WrapLength)
                {
                    string Wrapstring = Environment.NewLine + "-";
                    string Part1 = ErrorMessage.Substring(0, WrapLength);
                    string Part2 = ErrorMessage.Substring(WrapLength, ErrorMessage.Length - WrapLength);
                    if (Part2.Length > WrapLength)
                    {
                        Part2 = WrapErrormessage(Part2, WrapLength);
                    }
                    ErrorMessage = Part1 + Wrapstring + Part2;
                }
            }
            catch (Exception Exc1)
            {
                logger.Error(Exc1);
            }

            return ErrorMessage;
        }

        private void GetFinalHintMessage()
        {
            //BIS manager restart message
            if (SelectedUserLoginName == "logbuch_w")
            {
                // The restart hint appears only if a process named exactly "Manager" is running on
                // this machine. MgtS-Service always gets the OS restart hint, and other logins get
                // none, since the completion handler cleared the hint first.
                int count = Process.GetProcesses().Where(p => p.ProcessName == "Manager").Count();
                if (count > 0)
                {
                    FinalHintMessage = PwdMgrRes.ResourceManager.GetString("BISMgrRestart");
                }
            }
            //OS restart message
            else if (SelectedUserLoginName == "MgtS-Service")
            {
                FinalHintMessage = PwdMgrRes.ResourceManager.GetString("OSRestart");
            }
        }

        #endregion Methods
    }
}
