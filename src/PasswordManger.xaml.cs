/*
 * Code-behind for the password window: it sets the UI culture, makes a new view model the
 * DataContext and fills label and button text from resource strings. Password boxes push typed
 * text into the view model through their change events, and the view model's PropertyChanged
 * events push values back into the boxes. When the view model sets DialogVisible, the window shows
 * an OK/Cancel box listing the services and writes the answer back at once. Mouse handlers drag
 * the window by a pressed point.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BisBase.Core;


namespace DBUserPasswordManager
{
    public partial class PasswordManger : Window
    {
        #region Variables
       
        /// <summary>
        /// -1 means no drag start is recorded, and MouseMove ignores movement while it is negative.
        /// </summary>
        private double oldX = -1;
        /// <summary>
        /// Only read while oldX is non-negative, so it is not reset on release.
        /// </summary>
        private double oldY;
        private bool mousePressed;
      
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PasswordManger()
        {
            InitializeComponent();
            // Runs before the GetString calls below so they resolve in the culture this sets.
            InitializePasswordManager();
            PasswordManagerViewModel viewModel = new PasswordManagerViewModel();
            // Without this handler, values and dialog requests set inside the view model would
            // never reach the controls.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            DataContext = viewModel;
            lblTitle.Text = PwdMgrRes.ResourceManager.GetString("Title");
            lblSelUser.Content = PwdMgrRes.ResourceManager.GetString("UserSelect");
            lblTypPwd.Content = PwdMgrRes.ResourceManager.GetString("TypePassword");
            lblReTypPwd.Content = PwdMgrRes.ResourceManager.GetString("ReTypePassword");
            lblConSQLAs.Content = PwdMgrRes.ResourceManager.GetString("ConnectSQLAs");
            lblSQLAuth.Content = PwdMgrRes.ResourceManager.GetString("SQLAuth");
            lblWinAuth.Content = PwdMgrRes.ResourceManager.GetString("WinAuth");
            lblLogin.Content = PwdMgrRes.ResourceManager.GetString("Login");
            lblPwd.Content = PwdMgrRes.ResourceManager.GetString("Password");
            btnSave.Content = PwdMgrRes.ResourceManager.GetString("SetPwd");
            lblDesc.Text = PwdMgrRes.ResourceManager.GetString("Desc");
            btnNext.Content = PwdMgrRes.ResourceManager.GetString("Next") + " >";
            btnInfoBack.Content = "< " + PwdMgrRes.ResourceManager.GetString("Back");
            btnExit.Content = "X " + PwdMgrRes.ResourceManager.GetString("Exit");
            btnBack.Content = "< " + PwdMgrRes.ResourceManager.GetString("Back");
            lblConSQLWinAs.Content = PwdMgrRes.ResourceManager.GetString("ConnectSQLWinAs");
            btnReboot.Content = PwdMgrRes.ResourceManager.GetString("Reboot");
            Title = PwdMgrRes.ResourceManager.GetString("Title");
        }
        /// <summary>
        /// This method will use to set current culture for UI.
        /// </summary>
        private void InitializePasswordManager()
        {
            BisCultureHelpers.SetCurrentThreadUICulture();
        }
        #endregion

        #region Button Click Event
        //Exit button 
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
           Close();
        }
        #endregion
        #region View Model
        /// <summary>
        /// Valid only after the constructor assigns DataContext; if DataContext is replaced with
        /// another type this cast throws.
        /// </summary>
        private PasswordManagerViewModel ViewModel
        {
            get { return (PasswordManagerViewModel)DataContext; }
        }

        // A PasswordBox's text can't be bound, so it is handed on here and taken back below.
        private void pwdTypPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.NewPassword = pwdTypPwd.Password;
        }

        private void pwdReTypPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.ConfirmNewPassword = pwdReTypPwd.Password;
        }

        private void pwdSQLAccountPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.AdminLoginPassword = pwdSQLAccountPwd.Password;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NewPassword":
                    TakePassword(pwdTypPwd, ViewModel.NewPassword);
                    break;
                case "ConfirmNewPassword":
                    TakePassword(pwdReTypPwd, ViewModel.ConfirmNewPassword);
                    break;
                case "AdminLoginPassword":
                    TakePassword(pwdSQLAccountPwd, ViewModel.AdminLoginPassword);
                    break;
                case "DialogVisible":
                    // The view model reads DialogCommit right after setting DialogVisible, so the
                    // answer is given here, before that setter returns.
                    if (ViewModel.DialogVisible)
                    {
                        // One line per service in the form Type : Component : Action, joined with
                        // line breaks.
                        string services = string.Join(Environment.NewLine, ViewModel.BISServiceCollection.Select(s => s.Type + " : " + s.Component + " : " + s.Action));
                        // OK gives true; Cancel or closing the box gives false.
                        ViewModel.DialogCommit = MessageBox.Show(this, services, Title, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
                    }
                    break;
            }
        }

        /// <summary>
        /// The box is only written when the text differs, which ends the round trip: typing "a"
        /// sets NewPassword to "a", the raised change finds the box already holding "a", and no
        /// further PasswordChanged follows.
        /// </summary>
        private static void TakePassword(PasswordBox passwordBox, string password)
        {
            if (passwordBox.Password != password)
            {
                passwordBox.Password = password;
            }
        }
        #endregion
        #region Mouse Events
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mousePressed = true;
            // Capture keeps MouseMove and MouseUp arriving at this window even when the pointer
            // leaves it during a fast drag.
            this.CaptureMouse();

            // Position relative to the window, kept as the grab point that later moves are
            // measured from.
            oldX = e.GetPosition(this).X;
            oldY = e.GetPosition(this).Y;
        }
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mousePressed = false;
            this.ReleaseMouseCapture();
            // Resetting the marker stops MouseMove from moving the window until the next press.
            oldX = -1;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (mousePressed && oldX >= 0)
            {
                // Shifts the window by how far the pointer strayed from the grab point: Left 100,
                // grab X 20, pointer now at X 35 gives Left 115, which puts the grab point back
                // under the pointer.
                Left = Left - oldX + e.GetPosition(this).X;
                Top = Top - oldY + e.GetPosition(this).Y;
            }
        }
        #endregion
    }
}
