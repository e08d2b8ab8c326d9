/*
 * Checks which logins the model lists: on a login server, six SQL logins and then MgtS-Service; on
 * any other server, MgtS-Service alone.
 */
using System.Linq;
using Xunit;

namespace DBUserPasswordManager.Tests
{
    public class PasswordManagerModelTests
    {
        [Fact]
        public void AccountList_LoginServerListsTheSixLoginsThenMgtsService_ElsewhereMgtsServiceAlone()
        {
            PasswordManagerModel model = new PasswordManagerModel();

            // Assert.Equal compares the sequences element by element, so the expected order is
            // part of the test.
            Assert.Equal(new[] { "logbuch_query", "logbuch_w", "db9000_query", "db9000_w", "Mgts-SSRS-Viewer", "smartclient", "MgtS-Service" },
                model.GetLoginNameList(true).Select(l => l.LoginName));
            Assert.Equal(new[] { "MgtS-Service" }, model.GetLoginNameList(false).Select(l => l.LoginName));
        }
    }
}
