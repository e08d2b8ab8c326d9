/*
 * Builds the list of database logins offered for password changes, each pairing a login name with
 * a display label. When the flag is true, six server-side logins are added first and the service
 * login is appended last; when false, the list holds only that service login. A new list is built
 * on every call.
 */
using System.Collections.Generic;

namespace DBUserPasswordManager
{
    public class PasswordManagerModel
    {
        /// <summary>
        /// Display login name(comboindex based Login Name)
        /// </summary>
        /// <param name="IsLoginServer">Login server or not</param>
        /// <returns>List of login name</returns>
        public List<UserLoginName> GetLoginNameList(bool IsLoginServer)
        {
            List<UserLoginName> loginNameList = new List<UserLoginName>();
            if (IsLoginServer)
            {
                loginNameList.Add(new UserLoginName { LoginName = "logbuch_query", LoginNameInfo = "Event log query : logbuch_query" });
                loginNameList.Add(new UserLoginName { LoginName = "logbuch_w", LoginNameInfo = "Event log writer : logbuch_w" });
                loginNameList.Add(new UserLoginName { LoginName = "db9000_query", LoginNameInfo = "Security engine query : db9000_query" });
                loginNameList.Add(new UserLoginName { LoginName = "db9000_w", LoginNameInfo = "Security engine writer : db9000_w" });
                loginNameList.Add(new UserLoginName { LoginName = "Mgts-SSRS-Viewer", LoginNameInfo = "SSRS viewer : Mgts-SSRS-Viewer" });
                loginNameList.Add(new UserLoginName { LoginName = "smartclient", LoginNameInfo = "Smart client user : smartclient" });
            }

            // Added in both branches and always last, so the list has seven entries when the flag
            // is true and one when it is false.
            loginNameList.Add(new UserLoginName { LoginName = "MgtS-Service", LoginNameInfo = "Mgts-Service : MgtS-Service" });
            
            return loginNameList;
        }
    }
}
