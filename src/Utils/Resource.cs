using System;
using System.Collections.Generic;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;

namespace MinoTia.Security.ResourceSecurityProperties.Utils
{
    /// <summary>
    /// Represents a resource
    /// </summary>
    public class Resource
    {
        #region Declarations

        private string root;
        private string extension;
        private string type;
        private List<Role> roleList;
        private Dictionary<Role, List<string>> addedPermissions = new Dictionary<Role, List<string>>();
        private Dictionary<Role, List<string>> deletedPermissions = new Dictionary<Role, List<string>>();

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the root.
        /// </summary>
        /// <value>The root.</value>
        public string Root
        {
            get { return this.root; }
            set { this.root = value; }
        }

        /// <summary>
        /// Gets or sets the extension.
        /// </summary>
        /// <value>The extension.</value>
        public string Extension
        {
            get { return this.extension; }
            set { this.extension = value; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Gets or sets the role list.
        /// </summary>
        /// <value>List with the roles.</value>
        public List<Role> RoleList
        {
            get { return this.roleList; }
            set { this.roleList = value; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Adds the permission.
        /// </summary>
        /// <param name="r">The role</param>
        /// <param name="permission">The permission.</param>
        public void AddPermission(Role r, string permission)
        {
            if(!r.Permissions.Contains(permission))
                r.Permissions.Add(permission);

            if(!this.RoleList.Contains(r))
                this.RoleList.Add(r);

            // Pending additions are grouped per role; a permission is recorded at most once per
            // role, even if added repeatedly.
            if(!this.addedPermissions.ContainsKey(r))
                this.addedPermissions.Add(r,new List<string>(new string[]{permission}));
            else if(!this.addedPermissions[r].Contains(permission))
                this.addedPermissions[r].Add(permission);

            //If the permition is in the list of permition to delete, it will be remove
            if (this.deletedPermissions.ContainsKey(r) && deletedPermissions[r].Contains(permission))
            {
                this.deletedPermissions[r].Remove(permission);

                //If this role does not have permission to be removed, we delete this role in the list
                if (this.deletedPermissions[r].Count == 0)
                    this.deletedPermissions.Remove(r);
            }
        }

        /// <summary>
        /// Deletes the permission.
        /// </summary>
        /// <param name="r">The role</param>
        /// <param name="permission">The permission.</param>
        public void DeletePermission(Role r, string permission)
        {
            // The permission is removed from the role at once, while the request to withdraw it is
            // only queued below.
            if (r.Permissions.Contains(permission))
                r.Permissions.Remove(permission);

            //If the role has no more permissions on this resource, it will be removed
            if(r.Permissions.Count == 0)
                this.RoleList.Remove(r);

            // Pending deletions are grouped per role; a permission is recorded at most once per
            // role.
            if(!this.deletedPermissions.ContainsKey(r))
                this.deletedPermissions.Add(r,new List<string>(new string[] {permission}));
            else if(!this.deletedPermissions[r].Contains(permission))
                this.deletedPermissions[r].Add(permission);

            //If the permition is in the list of permition to insert, it will be remove
            if (this.addedPermissions.ContainsKey(r) && this.addedPermissions[r].Contains(permission))
            {
                this.addedPermissions[r].Remove(permission);

                //If there are not permition to be added, we delete this role in the list
                if (this.addedPermissions[r].Count == 0)
                    this.addedPermissions.Remove(r);
            }
        }

        /// <summary>
        /// Gets whether this resource has been modified or not.
        /// </summary>
        /// <value>
        ///   <br>true: this resource has been modified.</br>
        ///   <br>false: this resource has not been modified.</br>
        /// </value>
        public bool IsModified
        {
            // Modified only while some add or delete is still pending; changes that cancel each
            // other leave this false.
            get { return this.addedPermissions.Count>0 || this.deletedPermissions.Count>0; }
        }

        #endregion

        #region Permissions functions

        /// <summary>
        /// Gets the permission , role and resource data lists to insert from a resource.
        /// </summary>
        /// <returns>List of 3 strings lists to be used in order to add in the webservice call. First the id, then role and after, permission.</returns>
        public List<List<string>> PermissionsToInsert
        {
            get
            {
                List<string> IdList = new List<string>();
                List<string> roleList = new List<string>();
                List<string> permissionList = new List<string>();
                // The three lists are parallel: index i of each describes one grant, so they
                // always have equal length.
                foreach (Role r in this.addedPermissions.Keys)
                {
                    foreach (string p in this.addedPermissions[r])
                    {
                        // Insert ids join root, extension and type with "|", e.g. root "a",
                        // extension "b", type "c" gives "a|b|c".
                        IdList.Add(this.root + "|" + this.extension + "|" + this.type);
                        roleList.Add(r.Id);
                        permissionList.Add(p);
                    }
                }
                return new List<List<string>>(new List<string>[] { IdList, roleList, permissionList });
            }
        }

        /// <summary>
        /// Gets the permission , role and resource data lists to delete from a resource.
        /// </summary>
        /// <returns>List of 3 strings lists to be used in order to delete in the webservice call. First the id, then role and after, permission.</returns>
        public List<List<string>> PermissionsToDelete
        {
            get
            {
                List<string> IdList = new List<string>();
                List<string> roleList = new List<string>();
                List<string> permissionList = new List<string>();
                foreach (Role r in this.deletedPermissions.Keys)
                {
                    foreach (string p in this.deletedPermissions[r])
                    {
                        // Delete ids join only root and extension, e.g. "a|b", so they differ in
                        // form from insert ids.
                        IdList.Add(this.root + "|" + this.extension);
                        roleList.Add(r.Id);
                        permissionList.Add(p);
                    }
                }
                return new List<List<string>>(new List<string>[] { IdList, roleList, permissionList });
            }
        }

        /// <summary>
        /// Creates the permission list from a list of resource in order to be used to insert it in PAP.
        /// </summary>
        /// <param name="resourceList">The resource list.</param>
        /// <returns>List of 3 strings lists to be used in order to add in the webservice call. First the id, then role and after, permission. </returns>
        public static List<List<string>> CreatePermissionListInsert(List<Resource> resourceList)
        {
            List<string> IdList = new List<string>();
            List<string> roleList = new List<string>();
            List<string> permissionList = new List<string>();
            // Each resource's rows are appended in the same order to all three lists, keeping
            // index alignment across resources; an empty resource list yields three empty lists.
            foreach (Resource r in resourceList)
            {
                List<List<string>> tempList = r.PermissionsToInsert;
                IdList.AddRange(tempList[0]);
                roleList.AddRange(tempList[1]);
                permissionList.AddRange(tempList[2]);
            }

            return new List<List<string>>(new List<string>[] { IdList, roleList, permissionList });
        }

        /// <summary>
        /// Creates the permission list from a list of resource in order to be used to delete it in PAP.
        /// </summary>
        /// <param name="resourceList">The resource list.</param>
        /// <returns>object array of 3 strings lists to be used in order to delete in the webservice call. First the id, then role and after, permission. </returns>
        public static object[] CreatePermissionListDelete(List<Resource> resourceList)
        {
            List<string> IdList = new List<string>();
            List<string> roleList = new List<string>();
            List<string> permissionList = new List<string>();
            foreach (Resource r in resourceList)
            {
                List<List<string>> tempList = r.PermissionsToDelete;
                IdList.AddRange(tempList[0]);
                roleList.AddRange(tempList[1]);
                permissionList.AddRange(tempList[2]);
            }

            // Returned as an object array rather than a nested list, holding the same three
            // parallel lists in the same order.
            return new   object[] { IdList, roleList, permissionList };
        }
        #endregion
    }
}
