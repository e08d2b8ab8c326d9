/*
 * Checks that SetDatabaseConnection fails with a message naming ReportingServicesInstanceName when
 * the machine lacks the platform's registry values.
 */
using System;
using DBUserPasswordManager.Manager;
using Xunit;

namespace DBUserPasswordManager.Tests
{
    public class ReportServerManagerTests
    {
        [Fact]
        public void SetDatabaseConnection_WithoutThePlatformsRegistryValues_FailsOnTheMissingInstanceName()
        {
            ReportServerManager manager = new ReportServerManager();

            // Assert.Throws<Exception> passes only when the thrown exception is exactly
            // System.Exception, not a type derived from it.
            Exception ex = Assert.Throws<Exception>(() => manager.SetDatabaseConnection(@"DBHOST\BIS", "ReportServer$BIS", 1, "logbuch_w", "secret"));

            Assert.Equal("No value found for registry key ReportingServicesInstanceName", ex.Message);
        }
    }
}
