/*
 * Checks how Resource tracks pending changes and turns them into bulk lists. AddPermission and
 * DeletePermission each queue an operation into parallel lists, and each cancels a pending entry
 * of the other kind. The static CreatePermissionListInsert and CreatePermissionListDelete flatten
 * the pending changes of several resources into three parallel lists, one row per change.
 */
using System.Collections.Generic;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Utils;
using Xunit;

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// Extension "e" and Type "t" are fixed, so the bulk ids read "root|e|t" for inserts and
        /// "root|e" for deletes.
        /// </summary>
        private static Resource NewResource(string root)
        {
            return new Resource { Root = root, Extension = "e", Type = "t", RoleList = new List<Role>() };
        }

        [Fact]
        public void APendingRevokeReplacesAPendingGrantAndTheOtherWayRound()
        {
            Resource resource = NewResource("r");
            Role role = new Role("role", "CORP\\jdoe", "");
            Assert.False(resource.IsModified);

            // Adding and then deleting the same operation leaves only a pending delete. The
            // operation also leaves role.Permissions.
            resource.AddPermission(role, "read");
            resource.DeletePermission(role, "read");
            Assert.Empty(resource.PermissionsToInsert[0]);
            Assert.Equal(new[] { "read" }, resource.PermissionsToDelete[2]);
            Assert.Empty(role.Permissions);

            // Adding it again moves it back from the delete lists to the insert lists and marks
            // the resource modified. The role appears once in RoleList.
            resource.AddPermission(role, "read");
            Assert.True(resource.IsModified);
            Assert.Empty(resource.PermissionsToDelete[0]);
            Assert.Equal(new[] { "read" }, resource.PermissionsToInsert[2]);
            Assert.Equal(new[] { "read" }, role.Permissions);
            Assert.Equal(new[] { role }, resource.RoleList);
        }

        [Fact]
        public void BulkListsAreParallelWithThreePartInsertAndTwoPartDeleteIds()
        {
            Resource first = NewResource("a"), second = NewResource("b");
            Role role = new Role("role", "CORP\\jdoe", "");
            first.AddPermission(role, "read");
            // The duplicate grant yields one insert row, so row 0 is a|e|t, role, read and row 1
            // is b|e|t, role, write.
            first.AddPermission(role, "read");
            second.AddPermission(role, "write");
            // Revoking an operation that this role never held still queues a delete row.
            second.DeletePermission(new Role("other", "CORP\\asmith", ""), "read");

            List<List<string>> insert = Resource.CreatePermissionListInsert(new List<Resource> { first, second });
            object[] delete = Resource.CreatePermissionListDelete(new List<Resource> { first, second });

            Assert.Equal(new[] { "a|e|t", "b|e|t" }, insert[0]);
            Assert.Equal(new[] { "role", "role" }, insert[1]);
            Assert.Equal(new[] { "read", "write" }, insert[2]);
            // The delete lists come back as object[] whose elements are List<string>, hence the
            // casts.
            Assert.Equal(new[] { "b|e" }, (List<string>)delete[0]);
            Assert.Equal(new[] { "other" }, (List<string>)delete[1]);
            Assert.Equal(new[] { "read" }, (List<string>)delete[2]);
        }
    }
}
