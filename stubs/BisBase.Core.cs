// Stand-in for the platform's BisBase.Core library (culture, logging, registry and DB user file
// helpers); a deployment uses the real library.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using log4net;
using log4net.Config;
using log4net.Repository;
using Microsoft.Win32;

namespace BisBase.Core
{
    public static class BisCultureHelpers
    {
        /// <summary>
        /// Sets the thread's UI culture to the culture of the installed Windows UI.
        /// </summary>
        public static void SetCurrentThreadUICulture()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
        }
    }

    public static class Logger
    {
        /// <summary>
        /// A logger named after the calling class; log4net is configured on the first call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetLogger()
        {
            ILoggerRepository repository = LogManager.GetRepository(typeof(Logger).Assembly);
            if (!repository.Configured)
            {
                BasicConfigurator.Configure(repository);
            }
            Type caller = new StackFrame(1, false).GetMethod().DeclaringType;
            return LogManager.GetLogger(typeof(Logger).Assembly, caller);
        }
    }

    public static class RegistryHelper
    {
        internal const string PlatformKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Security Systems\Platform";

        /// <summary>
        /// DBInstanceName: the platform's SQL instance, HOST\INSTANCE; empty when absent.
        /// </summary>
        public static string GetDBInstanceNameFromRegistry()
        {
            return ReadString("DBInstanceName");
        }

        /// <summary>
        /// ReportServerInstanceName: the report server's SQL instance, HOST\INSTANCE; empty when absent.
        /// </summary>
        public static string GetReportSereverInstanceNameFromRegistry()
        {
            return ReadString("ReportServerInstanceName");
        }

        /// <summary>
        /// IsLoginServer: DWORD, 1 on a login server; absent means no.
        /// </summary>
        public static bool CheckIsLoginServerFromRegistry()
        {
            return Convert.ToInt32(Registry.GetValue(PlatformKey, "IsLoginServer", 0)) == 1;
        }

        internal static string ReadString(string valueName)
        {
            return Convert.ToString(Registry.GetValue(PlatformKey, valueName, string.Empty));
        }
    }

    public static class BISReportsRegistryHelper
    {
        /// <summary>
        /// ReportingServicesServerName: the machine of the reporting server; empty when absent.
        /// </summary>
        public static string ReportingServicesServerName
        {
            get { return RegistryHelper.ReadString("ReportingServicesServerName"); }
        }
    }

    public static class BISDBUserHelper
    {
        /// <summary>
        /// Encrypts the password with AES, the key and IV hashed from the two crypto keys, and stores
        /// it base64 in the element userKey of DBUserInfo.xml under the common application data folder.
        /// </summary>
        /// <returns>string.Empty, or the error's message when throwOnError is false</returns>
        public static string WriteDBUserInfoIntoFile(string userKey, string password, string[] cryptoKeys, bool throwOnError)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Security Systems", "Platform");
                string file = Path.Combine(folder, "DBUserInfo.xml");
                Directory.CreateDirectory(folder);
                XmlDocument doc = new XmlDocument();
                if (File.Exists(file))
                {
                    doc.Load(file);
                }
                else
                {
                    doc.AppendChild(doc.CreateElement("DBUserInfo"));
                }
                XmlElement node = doc.DocumentElement[userKey] ?? (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(userKey));
                using (Aes aes = Aes.Create())
                using (SHA256 sha256 = SHA256.Create())
                using (MD5 md5 = MD5.Create())
                {
                    aes.Key = sha256.ComputeHash(Encoding.UTF8.GetBytes(cryptoKeys[0]));
                    aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(cryptoKeys[1]));
                    byte[] plain = Encoding.UTF8.GetBytes(password);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        node.InnerText = Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                    }
                }
                doc.Save(file);
                return string.Empty;
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw;
                }
                return ex.Message;
            }
        }
    }
}
