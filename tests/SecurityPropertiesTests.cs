/*
 * Tests the calls a host makes on SecurityProperties without opening the dialog: removing,
 * copying, setting an owner and clearing permissions. Each test starts from the reset store, where
 * Editors holds Read on Templates|T1. Many tests first add a second role through the
 * administrative client, then make one call and compare the sorted grant rows.
 */
using System.Collections.Generic;
using System.Linq;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using Xunit;

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    /// <summary>The calls that a host makes on SecurityProperties without the dialog.</summary>
    public class SecurityPropertiesTests : StoreTests
    {
        private static List<string> ListOf(params string[] items)
        {
            // The list overloads take List<string> arguments, which ListOf builds from its
            // parameters.
            return new List<string>(items);
        }

        /// <summary>A second role, "CORP\asmith", holding Read and Publish on Templates|T1 after the seed's Editors.</summary>
        private static string AddSecondRole()
        {
            using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
            {
                // AddRole returns the new role's id. The inserts address the resource as
                // "root|extension|type".
                string role = client.AddRole("CORP\\asmith", "Anna Smith");
                client.InsertPermissionForResourceAndOperation("Templates|T1|RLUS_Template", role, Read);
                client.InsertPermissionForResourceAndOperation("Templates|T1|RLUS_Template", role, Publish);
                return role;
            }
        }

        [Fact]
        public void RemovePermissionsRevokesEveryGrantOfEachListedResource()
        {
            AddSecondRole();
            // The O1 grants exist to show that RemovePermissions leaves other resources alone.
            // SetOwner grants Read and Write, every Organization operation.
            new SecurityProperties().SetOwner("Organization", "Orgs", "O1", "CORP\\Editors");

            // Every grant of both roles on Templates|T1 goes, so only the two Orgs rows remain.
            new SecurityProperties().RemovePermissions(ListOf("RLUS_Template"), ListOf("Templates"), ListOf("T1"));

            Assert.Equal(new[] { "Orgs|O1|CORP\\Editors|Read", "Orgs|O1|CORP\\Editors|Write" }, Grants());
        }

        [Fact]
        public void CopyPermissionsToListCopiesEveryRolePerOperationAndOnlyOperationsOfTheChildType()
        {
            AddSecondRole();

            // The three lists are parallel: index i gives child i's type, root and extension.
            // Organization has Read and Write but no Publish, so O1 gets only Read from each role.
            // T2, of the parent's type, gets Read and Publish, and T1 is unchanged.
            new SecurityProperties().CopyPermissions("RLUS_Template", "Templates", "T1", ListOf("Organization", "RLUS_Template"), ListOf("Orgs", "Templates"), ListOf("O1", "T2"));

            Assert.Equal(new[]
            {
                "Orgs|O1|CORP\\Editors|Read", "Orgs|O1|CORP\\asmith|Read",
                "Templates|T1|CORP\\Editors|Read", "Templates|T1|CORP\\asmith|Publish", "Templates|T1|CORP\\asmith|Read",
                "Templates|T2|CORP\\Editors|Read", "Templates|T2|CORP\\asmith|Publish", "Templates|T2|CORP\\asmith|Read",
            }, Grants());
        }

        [Fact]
        public void CopyPermissionsToOneChildCopiesEveryRoleOfEachOperationOfTheChildType()
        {
            AddSecondRole();

            // This overload takes one child. Publish is dropped here for the same reason.
            new SecurityProperties().CopyPermissions("RLUS_Template", "Templates", "T1", "Organization", "Orgs", "O1");

            Assert.Equal(new[] { "Orgs|O1|CORP\\Editors|Read", "Orgs|O1|CORP\\asmith|Read" }, Grants().FindAll(g => g.StartsWith("Orgs")));
        }

        [Fact]
        public void SetOwnerGrantsEveryOperationToAnExistingRoleOrToANewRoleAssignedToTheUser()
        {
            SecurityProperties securityProperties = new SecurityProperties();
            // Counting roles first shows that an owner matching an existing role name adds no
            // role.
            int roles = Store().Elements("role").Count();

            securityProperties.SetOwner("Organization", "Orgs", "O1", "CORP\\Editors");
            Assert.Equal(roles, Store().Elements("role").Count());

            securityProperties.SetOwner("Organization", "Orgs", "O2", "jdoe@corp.example");
            Assert.Equal(new[] { "5b7e9d21-3c4f-4a6b-8e1d-2f3a4b5c6d71" }, Store().Elements("role").Single(r => (string)r.Attribute("name") == "CORP\\jdoe").Elements("member").Select(m => (string)m.Attribute("id")));

            Assert.Equal(new[]
            {
                "Orgs|O1|CORP\\Editors|Read", "Orgs|O1|CORP\\Editors|Write",
                "Orgs|O2|CORP\\jdoe|Read", "Orgs|O2|CORP\\jdoe|Write",
            }, Grants().FindAll(g => g.StartsWith("Orgs")));
        }

        [Fact]
        public void ClearPermissionsForResourceRemovesOnlyThatResourcesGrants()
        {
            // The bare name "operator" appears as WKS01\operator in the rows.
            new SecurityProperties().SetOwner("Organization", "Orgs", "O1", "operator");

            // The call names only root and extension. It removes the Templates|T1 grant and keeps
            // O1's.
            new SecurityProperties().ClearPermissionsForResource("Templates", "T1");

            Assert.Equal(new[] { "Orgs|O1|WKS01\\operator|Read", "Orgs|O1|WKS01\\operator|Write" }, Grants());
        }
    }
}
