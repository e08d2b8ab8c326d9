// Stand-in for ChangePasswordLib's SQLManager, an outside library: changes SQL login passwords
// through System.Data.SqlClient and the report server's through rsconfig; a deployment uses the
// real library.
using System;
using System.Data.SqlClient;
using System.Diagnostics;

namespace ChangePasswordLib
{
    public class SQLManager
    {
        private const string ALTER_LOGIN =
            "DECLARE @sql nvarchar(max) = N'ALTER LOGIN ' + QUOTENAME(@login) + N' WITH PASSWORD = N''' + REPLACE(@password, N'''', N'''''') + N''''; " +
            "EXEC sp_executesql @sql;";

        private const string ALTER_LOGIN_IF_EXISTS =
            "IF EXISTS (SELECT 1 FROM sys.server_principals WHERE name = @login) BEGIN " + ALTER_LOGIN + " END";

        private const string RENEW_LINKED_LOGINS =
            "DECLARE @server sysname, @local sysname; " +
            "DECLARE links CURSOR LOCAL FAST_FORWARD FOR " +
            "SELECT s.name, p.name FROM sys.linked_logins l JOIN sys.servers s ON s.server_id = l.server_id " +
            "LEFT JOIN sys.server_principals p ON p.principal_id = l.local_principal_id WHERE l.remote_name = @login; " +
            "OPEN links; FETCH NEXT FROM links INTO @server, @local; " +
            "WHILE @@FETCH_STATUS = 0 BEGIN " +
            "EXEC sp_addlinkedsrvlogin @rmtsrvname = @server, @useself = N'FALSE', @locallogin = @local, @rmtuser = @login, @rmtpassword = @password; " +
            "FETCH NEXT FROM links INTO @server, @local; END " +
            "CLOSE links; DEALLOCATE links;";

        public string ChangeLoginPassowrd(string instanceName, string loginName, string newPassword)
        {
            return Execute(ALTER_LOGIN, instanceName, loginName, newPassword, null, null);
        }

        public string ChangeLoginPassowrd(string instanceName, string loginName, string newPassword, string adminLogin, string adminPassword)
        {
            return Execute(ALTER_LOGIN, instanceName, loginName, newPassword, adminLogin, adminPassword);
        }

        public string ChangeLoginPassowrdForReportServer(string instanceName, string loginName, string newPassword)
        {
            return Execute(ALTER_LOGIN_IF_EXISTS, instanceName, loginName, newPassword, null, null);
        }

        public string ChangeLoginPassowrdForReportServer(string instanceName, string loginName, string newPassword, string adminLogin, string adminPassword)
        {
            return Execute(ALTER_LOGIN_IF_EXISTS, instanceName, loginName, newPassword, adminLogin, adminPassword);
        }

        public string ChangeLinkedServerPassowrd(string instanceName, string loginName, string newPassword)
        {
            return Execute(RENEW_LINKED_LOGINS, instanceName, loginName, newPassword, null, null);
        }

        public string ChangeLinkedServerPassowrd(string instanceName, string loginName, string newPassword, string adminLogin, string adminPassword)
        {
            return Execute(RENEW_LINKED_LOGINS, instanceName, loginName, newPassword, adminLogin, adminPassword);
        }

        /// <summary>
        /// Sets logbuch_query with the new password as the reporting server's unattended execution account.
        /// </summary>
        /// <returns>string.Empty, or the tool's output when it fails</returns>
        public string ChangeReportServerPassowrd(string newPassword)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("rsconfig.exe", "-e -u logbuch_query -p \"" + newPassword.Replace("\"", "\\\"") + "\"");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode == 0 ? string.Empty : output;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs the batch in master on the instance, with Windows authentication when no admin login is given.
        /// </summary>
        private string Execute(string sql, string instanceName, string loginName, string newPassword, string adminLogin, string adminPassword)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = instanceName;
                builder.InitialCatalog = "master";
                if (adminLogin == null)
                {
                    builder.IntegratedSecurity = true;
                }
                else
                {
                    builder.UserID = adminLogin;
                    builder.Password = adminPassword;
                }
                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@login", loginName);
                    command.Parameters.AddWithValue("@password", newPassword);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
