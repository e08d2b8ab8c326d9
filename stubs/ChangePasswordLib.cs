// Stand-in for ChangePasswordLib, an outside library: Windows account passwords, the run-as
// accounts of COM applications and services, LSA secrets and the restart of Windows, through the
// framework's own APIs; a deployment uses the real library.
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ChangePasswordLib
{
    public class WindowsManager
    {
        public string UpdateLocalWNTPassword(string userName, string newPassword)
        {
            return SetPassword(new DirectoryEntry("WinNT://" + Environment.MachineName + "/" + userName + ",user"), newPassword);
        }

        public string UpdateRemoteWNTPassword(string systemName, string adminUser, string adminPassword, string userName, string newPassword)
        {
            return SetPassword(new DirectoryEntry("WinNT://" + systemName + "/" + userName + ",user", adminUser, adminPassword), newPassword);
        }

        private string SetPassword(DirectoryEntry user, string newPassword)
        {
            try
            {
                using (user)
                {
                    user.Invoke("SetPassword", newPassword);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).Message;
            }
        }
    }

    public class COMApp
    {
        public string Name { get; set; }
        public string AppID { get; set; }
    }

    public class COMFinder
    {
        /// <summary>
        /// The AppIDs under HKEY_CLASSES_ROOT\AppID whose RunAs is the account (case ignored).
        /// </summary>
        /// <returns>key the AppID, value a COMApp named by the key's default value</returns>
        public Hashtable FindRunAsAppIDs(string account)
        {
            Hashtable apps = new Hashtable();
            using (RegistryKey appIDs = Registry.ClassesRoot.OpenSubKey("AppID"))
            {
                foreach (string appID in appIDs.GetSubKeyNames())
                {
                    using (RegistryKey key = appIDs.OpenSubKey(appID))
                    {
                        if (key != null && string.Equals(Convert.ToString(key.GetValue("RunAs")), account, StringComparison.OrdinalIgnoreCase))
                        {
                            apps[appID] = new COMApp { AppID = appID, Name = Convert.ToString(key.GetValue(string.Empty)) };
                        }
                    }
                }
            }
            return apps;
        }
    }

    public class ServiceFinder
    {
        /// <summary>
        /// The services under HKLM\SYSTEM\CurrentControlSet\Services that log on as the account (case ignored).
        /// </summary>
        /// <returns>key the display name, value the service name</returns>
        public Hashtable FindRunAsServices(string account)
        {
            Hashtable services = new Hashtable();
            using (RegistryKey all = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                foreach (string name in all.GetSubKeyNames())
                {
                    using (RegistryKey key = all.OpenSubKey(name))
                    {
                        if (key != null && string.Equals(Convert.ToString(key.GetValue("ObjectName")), account, StringComparison.OrdinalIgnoreCase))
                        {
                            services[Convert.ToString(key.GetValue("DisplayName", name))] = name;
                        }
                    }
                }
            }
            return services;
        }
    }

    /// <summary>
    /// A handle on the local LSA policy (advapi32), closed on Dispose.
    /// </summary>
    public class LSAPolicy : IDisposable
    {
        public enum LSA_AccessPolicy
        {
            POLICY_CREATE_SECRET = 0x00000020
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [DllImport("advapi32.dll")]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaStorePrivateData(IntPtr policyHandle, ref LSA_UNICODE_STRING keyName, ref LSA_UNICODE_STRING privateData);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        private IntPtr _handle;

        public LSAPolicy(LSA_AccessPolicy access)
        {
            LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
            attributes.Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES));
            Check(LsaOpenPolicy(IntPtr.Zero, ref attributes, (int)access, out _handle));
        }

        public void StorePrivateData(string key, string data)
        {
            LSA_UNICODE_STRING keyName = ToLsaString(key);
            LSA_UNICODE_STRING privateData = ToLsaString(data);
            try
            {
                Check(LsaStorePrivateData(_handle, ref keyName, ref privateData));
            }
            finally
            {
                Marshal.FreeHGlobal(keyName.Buffer);
                Marshal.FreeHGlobal(privateData.Buffer);
            }
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                LsaClose(_handle);
                _handle = IntPtr.Zero;
            }
        }

        private static LSA_UNICODE_STRING ToLsaString(string value)
        {
            LSA_UNICODE_STRING lsaString = new LSA_UNICODE_STRING();
            lsaString.Buffer = Marshal.StringToHGlobalUni(value);
            lsaString.Length = (ushort)(value.Length * sizeof(char));
            lsaString.MaximumLength = (ushort)((value.Length + 1) * sizeof(char));
            return lsaString;
        }

        private static void Check(uint status)
        {
            if (status != 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(status));
            }
        }
    }

    public static class ServiceTool
    {
        /// <summary>
        /// Sets the service's log-on account and password through WMI's Win32_Service.Change.
        /// </summary>
        public static void SetServicePassword(string serviceName, string account, string password)
        {
            using (ManagementObject service = new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
            {
                ManagementBaseObject parameters = service.GetMethodParameters("Change");
                parameters["StartName"] = account;
                parameters["StartPassword"] = password;
                uint result = Convert.ToUInt32(service.InvokeMethod("Change", parameters, null)["ReturnValue"]);
                if (result != 0)
                {
                    throw new Exception(string.Format("Win32_Service.Change for {0} returned {1}", serviceName, result));
                }
            }
        }
    }

    public static class Reboot
    {
        /// <summary>
        /// Restarts Windows at once, with the reason as the shutdown comment.
        /// </summary>
        public static void DoExitWindows(string reason)
        {
            Process.Start("shutdown", "/r /t 0 /c \"" + reason + "\"");
        }
    }
}
