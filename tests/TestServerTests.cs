using System;
using System.Collections.Generic;
using System.Linq;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Forms;
using SqlServerStandIn;
using Xunit;

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    /// <summary>Starts the SQL Server stand-in at the port that the AUTHZ connection string names.</summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly TdsServer server = new TdsServer();

        public SqlServerFixture()
        {
            // Start runs in the constructor, so the server is up before any test in the class
            // creates a TestServer.
            server.Start(14331);
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    public class TestServerTests : IClassFixture<SqlServerFixture>
    {
        private const string Role = "11111111-1111-1111-1111-111111111111";
        private const string Read = "22222222-2222-2222-2222-222222222222";
        private const string Write = "33333333-3333-3333-3333-333333333333";

        private static List<string> List(TestServer server, string resource)
        {
            // Joins each pair as role GUID, slash, operation GUID, so Role with Read gives
            // "11111111-…/22222222-…" and a whole grant set compares in one Assert.Equal.
            return server.GetConnectedRolesAndOperations(resource).Select(ro => ro.RoleGuid + "/" + ro.OperationGuid).ToList();
        }

        [Fact]
        public void GrantsAreListedBackUntilRevokedOrCleared()
        {
            TestServer server = new TestServer();
            server.InsertPermissionForResourceAndOperation("Reports|Q1", Role, Read);
            server.InsertPermissionForResourceAndOperation("Reports|Q1", Role, Write);
            server.InsertPermissionForResourceAndOperation("Reports|Q2", Role, Read);

            // Sequence equality also checks order, so Read must come before Write, and the
            // Reports|Q2 grant must not appear here.
            Assert.Equal(new[] { Role + "/" + Read, Role + "/" + Write }, List(server, "Reports|Q1"));

            server.DeletePermissionForResourceAndOperation("Reports|Q1", Role, Read);
            Assert.Equal(new[] { Role + "/" + Write }, List(server, "Reports|Q1"));

            server.ClearPermissionsForResource("Reports|Q1");
            Assert.Empty(List(server, "Reports|Q1"));
            Assert.Equal(new[] { Role + "/" + Read }, List(server, "Reports|Q2"));
            server.ClearPermissionsForResource("Reports|Q2");
        }

        [Fact]
        public void ClearWithoutExtensionShowsTheErrorAndKeepsTheRows()
        {
            TestServer server = new TestServer();
            server.InsertPermissionForResourceAndOperation("Reports|Q3", Role, Read);

            // Clears with the bare name Reports, which lacks the |Q3 part; the assertion after it
            // expects the Reports|Q3 grant to remain.
            new Ui().OnMessageBox(delegate { }, "OK").Run(() => server.ClearPermissionsForResource("Reports"));

            Assert.Equal(new[] { Role + "/" + Read }, List(server, "Reports|Q3"));
            // Removes the grant so it doesn't stay on the shared server.
            server.ClearPermissionsForResource("Reports|Q3");
        }
    }
}
