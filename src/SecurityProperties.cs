/*
 * Opens the resource security dialog and talks directly to the policy administration service
 * through AdministrativeFunctionsClient. Resources are addressed by string keys joined with '|':
 * reads and clears use root|extension, while inserted permissions use root|extension|type. The
 * dialog's BeforeApplyPermissions event is relayed through a private handler that rebuilds the
 * arguments with this instance's Resources, so subscribers see this object as sender. Parallel
 * lists passed to the batch methods are matched by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using System.Windows.Forms;
using System.ServiceModel;
using MinoTia.Security.Authorization;
using MinoTia.Security.ResourceSecurityProperties.Properties;

namespace MinoTia.Security.ResourceSecurityProperties
{
    public class SecurityProperties
    {
        /// <summary>
        /// Opaque caller object; it is only handed back through Resources and in relayed event
        /// args.
        /// </summary>
        private object resources;                      

        /// <summary>
        /// Raised through OnBeforeApplyPermissions each time a dialog opened by Show raises its own
        /// BeforeApplyPermissions.
        /// </summary>
        public event SecurityPropertiesEventHandler BeforeApplyPermissions;

        public SecurityProperties()
        {
        }

        /// <summary>
        /// The resources object is kept as given, null included, and is not inspected here.
        /// </summary>
        public SecurityProperties(object resources)
        {
            this.resources = resources;
        }
        
        public object Resources
        {
            get
            {
                return this.resources;
            }
        }

        /// <summary>
        /// Each Show overload opens the dialog modally and relays its BeforeApplyPermissions event
        /// through this instance; an exception from the dialog reaches the caller, and the dialog
        /// is disposed once it closes.
        /// </summary>
        public void Show(string resourceType, string resourceRoot, string resourceExtension)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceType, resourceRoot, resourceExtension);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }

        public void Show(string resourceType, string resourceRoot, string resourceExtension, bool confirmInheritance)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceType, resourceRoot, resourceExtension, confirmInheritance);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }
    
        public void Show(string resourceType, List<string> resourceRoots, List<string> resourceExtensions)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceType, resourceRoots, resourceExtensions);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }

        public void Show(string resourceType, List<string> resourceRoots, List<string> resourceExtensions, bool confirmInheritance)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceType, resourceRoots, resourceExtensions, confirmInheritance);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }
        
        public void Show(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceTypes, resourceRoots, resourceExtensions);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }

        public void Show(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions, bool confirmInheritance)
        {
            MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties frmSecurityProperties = new MinoTia.Security.ResourceSecurityProperties.Forms.FrmSecurityProperties(resourceTypes, resourceRoots, resourceExtensions, confirmInheritance);
            frmSecurityProperties.BeforeApplyPermissions += new SecurityPropertiesEventHandler(this.frmSecurityProperties_BeforeApplyPermissions);
            
            try
            {
                frmSecurityProperties.ShowDialog();
            }
            finally
            {
                frmSecurityProperties.Dispose();
            }
        }

        /// <summary>
        /// Deletes, for each index i, every role-operation permission connected to
        /// resourceRoots[i]|resourceExtensions[i]. resourceTypes only sets the iteration count and
        /// is not part of the key, so the other two lists must have at least as many entries, or
        /// indexing throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemovePermissions(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions)
        {
            using (MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient administrativeFunctions = new MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient())
            {
                List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> roleOperations;
                string key;

                for (int i = 0; i < resourceTypes.Count; i++)
                {
                    // Example: root "Reports" and extension "pdf" give the key "Reports|pdf".
                    key = resourceRoots[i] + '|' + resourceExtensions[i];

                    roleOperations = administrativeFunctions.GetConnectedRolesAndOperations(key);

                    // Each pair is deleted in its own call by role and operation Guid text; an
                    // exception stops the loop and leaves earlier deletions in place.
                    foreach (MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation roleOperation in roleOperations)
                    {
                        administrativeFunctions.DeletePermissionForResourceAndOperation(key, roleOperation.RoleGuid.ToString(), roleOperation.OperationGuid.ToString());
                    }
                }
            }
        }
      
        /// <summary>
        /// Reads the parent's role-operation pairs once, then for each child i grants every
        /// operation that the child's type offers and some parent role holds. Example: parent pairs
        /// (R1, A), (R2, A), (R1, C) with child type operations A and B insert R1/A and R2/A; B has
        /// no holder on the parent and C is not offered by the child type. The three child lists
        /// are indexed in step up to childResourceTypes.Count.
        /// </summary>
        public void CopyPermissions(string parentResourceType, string parentResourceRoot, string parentResourceExtension, List<string> childResourceTypes, List<string> childResourceRoots, List<string> childResourceExtensions)
        {
            using (MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient administrativeFunctions = new MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient())
            {
                List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> roleOperations = administrativeFunctions.GetConnectedRolesAndOperations(parentResourceRoot + '|' + parentResourceExtension);

                for (int i = 0; i < childResourceTypes.Count; i++)
                {
                    // Example: root "Reports", extension "pdf" and type "Document" give
                    // "Reports|pdf|Document".
                    string key = childResourceRoots[i] + '|' + childResourceExtensions[i] + '|' + childResourceTypes[i];

                    // Only the operations of the child's resource type are candidates for copying.
                    List<MinoTia.Security.Authorization.PolicyAdministrationPoint.DefinitionBase> operations = administrativeFunctions.GetPermissionsByResourceType(childResourceTypes[i]);

                    foreach (DefinitionBase action in operations)
                    {
                        // Guid text and definition Ids are compared case-insensitively. Every role
                        // that holds the operation on the parent is copied to each child.
                        foreach (Role_Operation role_Operation in roleOperations.FindAll(ro => ro.OperationGuid.ToString().ToUpperInvariant() == action.Id.ToUpperInvariant()))
                        {
                            administrativeFunctions.InsertPermissionForResourceAndOperation(key, role_Operation.RoleGuid.ToString(), action.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-child variant. As in the list overload, FindAll copies every role that holds a
        /// matching operation.
        /// </summary>
        public void CopyPermissions(string parentResourceType, string parentResourceRoot, string parentResourceExtension, string childResourceType, string childResourceRoot, string childResourceExtension)
        {
            using (MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient administrativeFunctions = new MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient())
            {
                List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> roleOperations = administrativeFunctions.GetConnectedRolesAndOperations(parentResourceRoot + '|' + parentResourceExtension);

                // Same three-part key layout as the list overload's child key.
                string key = childResourceRoot + '|' + childResourceExtension + '|' + childResourceType;

                List<MinoTia.Security.Authorization.PolicyAdministrationPoint.DefinitionBase> operations = administrativeFunctions.GetPermissionsByResourceType(childResourceType);

                foreach (DefinitionBase action in operations)
                {
                    List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> role_Operations = roleOperations.FindAll(ro => ro.OperationGuid.ToString().ToUpperInvariant() == action.Id.ToUpperInvariant());

                    foreach (MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation role_Operation in role_Operations)
                    {
                        administrativeFunctions.InsertPermissionForResourceAndOperation(key, role_Operation.RoleGuid.ToString(), action.Id);
                    }
                }
            }
        }
      
        /// <summary>
        /// Makes a user or group the owner of one resource by granting its role every operation of
        /// resourceType. The name is reduced to a bare account name, matched case-insensitively
        /// against the service's user lists and turned into DOMAIN\Name, and its role is found or
        /// created before the grants.
        /// </summary>
        public void SetOwner(string resourceType, string resourceRoot, string resourceExtension, string userName)
        {
            string roleGuid, roleName;

            if (userName.Contains("\\"))
            {
                userName = userName.Split(new char[] { '\\' })[1];
            }

            if (userName.Contains("@"))
            {
                userName = userName.Split(new char[] { '@' })[0];
            }

            // Created outside a using block so the finally below can choose between Close and
            // Abort by channel state.
            MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient administrativeFunctions = new MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient();
            try
            {
                string localDomain, remoteDomain;
                List<UserGroup> localUsers, remoteUsers;
                administrativeFunctions.GetAllUsersAndDomain(out localDomain, out remoteDomain, out localUsers, out remoteUsers);

                UserGroup userGroup;
                // A local match is used only when a local domain is known; otherwise the remote
                // list is searched. A name in neither list throws an ArgumentException.
                userGroup = localUsers.Find(ug => ug.Name.ToLowerInvariant() == userName.ToLowerInvariant());
                if (userGroup != null && !string.IsNullOrEmpty(localDomain))
                {
                    // The role name uses the casing stored in the user list, not the casing the
                    // caller passed.
                    roleName = localDomain + "\\" + userGroup.Name;
                }
                else
                {
                    userGroup = remoteUsers.Find(ug => ug.Name.ToLowerInvariant() == userName.ToLowerInvariant());
                    if (userGroup == null)
                        throw new ArgumentException("No user or group is named '" + userName + "'.", "userName");
                    roleName = remoteDomain + "\\" + userGroup.Name;
                }

                // An existing role is reused as it is; no user assignment is made in that branch.
                Role role = administrativeFunctions.GetRoleByName(roleName);

                if (role != null)
                {
                    roleGuid = role.Id;
                }
                else
                {
                    // AddRole signals failure by returning the empty Guid's text, which is checked
                    // before the new role is used.
                    roleGuid = administrativeFunctions.AddRole(roleName, "Built-in");

                    if (roleGuid == System.Guid.Empty.ToString())
                    {
                        throw new Exception(string.Format(Properties.Resources.IDS_PAP_ADDROLE_ERROR, roleName));
                    }

                    // The new role is tied to the user or group by looking up its Id under the
                    // same DOMAIN\Name text.
                    string userId = administrativeFunctions.GetUserGroupId(roleName);
                    administrativeFunctions.AssignUser(userId, roleGuid);
                }

                // The owner role receives the full set of operations for this resource's key.
                List<MinoTia.Security.Authorization.PolicyAdministrationPoint.DefinitionBase> operations = administrativeFunctions.GetPermissionsByResourceType(resourceType);
                string key = resourceRoot + '|' + resourceExtension + '|' + resourceType;

                foreach (DefinitionBase action in operations)
                {
                    administrativeFunctions.InsertPermissionForResourceAndOperation(key, roleGuid, action.Id);
                }
            }
            finally
            {
                // Close on a faulted WCF channel throws, so a faulted client is aborted instead;
                // this also runs when the body threw.
                if (administrativeFunctions.State != CommunicationState.Faulted)
                {
                    administrativeFunctions.Close();
                }
                else
                {
                    administrativeFunctions.Abort();
                }
            }
        }

        /// <summary>
        /// True when value parses with the Guid(string) constructor; any exception, including for
        /// null or badly formatted text, yields false.
        /// </summary>
        private bool IsGuid(string value)
        {
            bool result = true;

            try
            {
                new System.Guid(value);
            }
            catch
            {
                result = false;
            }

            return result;
        }
        
        /// <summary>
        /// Raises BeforeApplyPermissions only when a handler is attached; protected so a derived
        /// class can raise it too.
        /// </summary>
        protected void OnBeforeApplyPermissions(SecurityPropertiesEventArgs e)
        {
            if (this.BeforeApplyPermissions != null)
            {
                this.BeforeApplyPermissions(this, e);
            }
        }

        /// <summary>
        /// Re-raises the dialog's event with this instance as sender and this.Resources in place of
        /// what the dialog sent. ApplyToChildren is carried over, and the three lists are the same
        /// List instances the dialog supplied, so a handler's changes to them are shared.
        /// </summary>
        private void frmSecurityProperties_BeforeApplyPermissions(object sender, SecurityPropertiesEventArgs e)
        {
            this.OnBeforeApplyPermissions(new SecurityPropertiesEventArgs(e.ResourceTypes, e.ResourceRoots, e.ResourceExtensions, this.Resources, e.ApplyToChildren));
        }

        /// <summary>
        /// Clears through a single service call keyed by root|extension; the client is disposed
        /// when the call returns or throws.
        /// </summary>
        public void ClearPermissionsForResource(string resourceRoot, string resourceExtension)
        {            
            using (MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient administrativeFunctions = new MinoTia.Security.Authorization.PolicyAdministrationPoint.AdministrativeFunctionsClient())
            {
                administrativeFunctions.ClearPermissionsForResource(resourceRoot + '|' + resourceExtension);
            }
        }
    }
}
