/*
 * Points the local SQL Server Reporting Services instance at a report-server database through its
 * WMI configuration provider. GetWmiInstance builds the WMI namespace path from a version number
 * and an instance name read from the registry. It then picks the configuration-setting instance
 * whose InstanceName matches. SetDatabaseConnection fills that object's method parameters, invokes
 * it and throws on a non-zero HRESULT. No state is kept between calls, so each call connects
 * again.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using log4net;
using Microsoft.Win32;


namespace DBUserPasswordManager.Manager
{
    public class ReportServerManager
    {

        private ManagementObject GetWmiInstance()
        {
            ManagementObject wmiObject = null;
           
            // The version is also a path segment; when the registry value is absent the default 0
            // applies, which sends the name lookup down the older-version branch.
            int ssrsVersion = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Security Systems\Platform", "SSRSNameSpaceVersion", 0));
            string dbInstanceName = GetDbInstanceName(ssrsVersion);

            // For version 14 on a host named HOST this gives
            // \\HOST\root\Microsoft\SqlServer\ReportServer\RS_SSRS\v14\Admin.
            string path = string.Format(@"\\{0}\root\Microsoft\SqlServer\ReportServer\RS_{1}\v{2}\Admin", Environment.MachineName, dbInstanceName, ssrsVersion);
            ConnectionOptions options = new ConnectionOptions();
            options.Authentication = AuthenticationLevel.Default;
            ObjectGetOptions getOptions = new ObjectGetOptions();
            getOptions.Timeout = new TimeSpan(0, 0, 30);
            ManagementScope scope = new ManagementScope(path, options);
            scope.Connect();
            ManagementPath mgmtPath = new ManagementPath("MSReportServer_ConfigurationSetting");
            ManagementClass wmi = new ManagementClass(scope, mgmtPath, getOptions);
            // Get loads the class definition from the scope connected above, using the 30-second
            // timeout set in getOptions.
            wmi.Get();



            // The class and the instance collection are disposed here, but the matched instance is
            // returned, so the caller owns and disposes it.
            using (wmi)
            using (ManagementObjectCollection wmiObjectColl = wmi.GetInstances())
            {
                foreach (ManagementObject obj in wmiObjectColl)
                {
                    // The comparison ignores case, and the first matching instance is used.
                    if (string.Compare(Convert.ToString(obj.GetPropertyValue("InstanceName")), dbInstanceName, true) == 0)
                    {
                        wmiObject = obj;
                        break;
                    }
                }
            }
            if (wmiObject == null)
            {
                throw new Exception("Reporting service wmi object not found");
            }
            return wmiObject;
        }
        private string GetDbInstanceName(int ssrsVersion)
        {
            string dbInstanceName = string.Empty;
            // Version 14 and above use the fixed instance name SSRS.
            if (ssrsVersion >= 14)
            {
                dbInstanceName = "SSRS";
            }
            else
            {

                dbInstanceName = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Security Systems\Platform", "ReportingServicesInstanceName", "SSRS");
                // SSRS is also the default returned when the value is missing, so equality is
                // treated as not configured.
                if (dbInstanceName == "SSRS")
                    throw new Exception("No value found for registry key ReportingServicesInstanceName");
            }
            return dbInstanceName;
        }
        public void SetDatabaseConnection(string Server, string DatabaseName, int CredentialsType, string UserName, string Password)
        {
            
            using (ManagementObject wmiObject = GetWmiInstance())
            {
                ManagementBaseObject methodParmeter = wmiObject.GetMethodParameters("SetDatabaseConnection");
                methodParmeter.SetPropertyValue("Server", Server);
                methodParmeter.SetPropertyValue("DatabaseName", DatabaseName);
                methodParmeter.SetPropertyValue("CredentialsType", CredentialsType);
                methodParmeter.SetPropertyValue("UserName", UserName);
                methodParmeter.SetPropertyValue("Password", Password);
                // Passing null uses default invocation options; the returned object carries the
                // method's HRESULT.
                ManagementBaseObject outParameter = wmiObject.InvokeMethod("SetDatabaseConnection", methodParmeter, null);
                // A non-zero HRESULT means the reporting service rejected the new settings.
                int hresult = Convert.ToInt32(outParameter.GetPropertyValue("HRESULT"));
                if (hresult != 0)
                    throw new Exception("Reporting service SetDatabaseConnection failed with HRESULT " + hresult);
            }
        }
        
    }
}
