// Stand-in for the policy administration service and its WCF client, which can't be had here:
// the client does the service's work itself on one XML store file, read on each call and written
// after each change. The file's path is the host's appSettings key "PolicyStore", relative paths
// being taken from the application's folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace MinoTia.Security.Authorization.PolicyAdministrationPoint
{
    /// <summary>
    /// Answers the policy service's calls from one XML file on disk. Every query loads the file
    /// afresh. Every change goes through Change, which loads, edits and saves the file inside one
    /// static lock shared by all instances, so two clients in one process never interleave a load
    /// and a save. Grants are top-level "grant" elements keyed by root and extension, next to
    /// "role", "resourceType" and "domain" elements. Ids and role, domain and user names compare
    /// ignoring case, while root, extension and resource type names must match exactly.
    /// </summary>
    public class AdministrativeFunctionsClient : IDisposable
    {
        private static readonly object storeLock = new object();
        private readonly string path;

        public AdministrativeFunctionsClient()
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["PolicyStore"] ?? "PolicyStore.xml");
            // State is Opened right after construction in this stub, unlike a WCF ClientBase,
            // which starts in Created and opens on its first call.
            State = CommunicationState.Opened;
        }

        public CommunicationState State { get; private set; }

        /// <summary>
        /// Close and Abort only set State here. In a WCF client, Close shuts the channel and can
        /// throw when the channel is faulted, and Abort tears the channel down at once.
        /// </summary>
        public void Close()
        {
            State = CommunicationState.Closed;
        }

        public void Abort()
        {
            State = CommunicationState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// resources holds "root;extension;type;" once per resource. Each resource gets one
        /// Role_Resource whose roles carry the operation ids granted to them there.
        /// </summary>
        public List<Role_Resource> GetBulkPolicies(string resources)
        {
            XElement store = Load();
            string[] parts = resources.Split(';');
            List<Role_Resource> result = new List<Role_Resource>();
            for (int i = 0; i + 2 < parts.Length; i += 3)
            {
                Role_Resource roleResource = new Role_Resource(parts[i], parts[i + 1]);
                foreach (XElement grant in Grants(store, parts[i], parts[i + 1]))
                {
                    string roleId = (string)grant.Attribute("role");
                    Role role = roleResource.RoleList.Find(r => Same(r.Id, roleId));
                    if (role == null)
                    {
                        role = ToRole(store.Elements("role").FirstOrDefault(r => Same((string)r.Attribute("id"), roleId)));
                        if (role == null)
                            continue;
                        roleResource.RoleList.Add(role);
                    }
                    role.Permissions.Add((string)grant.Attribute("operation"));
                }
                result.Add(roleResource);
            }
            return result;
        }

        public List<DefinitionBase> GetPermissionsByResourceType(string resourceType)
        {
            return Load().Elements("resourceType").Where(t => (string)t.Attribute("name") == resourceType)
                .Elements("operation")
                .Select(o => (DefinitionBase)new Operation { Id = (string)o.Attribute("id"), Name = (string)o.Attribute("name"), Description = (string)o.Attribute("description") })
                .ToList();
        }

        /// <summary>resourceId is "root|extension".</summary>
        public List<Role_Operation> GetConnectedRolesAndOperations(string resourceId)
        {
            string[] key = resourceId.Split('|');
            return Grants(Load(), key[0], key[1])
                .Select(g => new Role_Operation { RoleGuid = new Guid((string)g.Attribute("role")), OperationGuid = new Guid((string)g.Attribute("operation")) })
                .ToList();
        }

        /// <summary>resourceId is "root|extension|type".</summary>
        public void InsertPermissionForResourceAndOperation(string resourceId, string roleId, string operationId)
        {
            InsertPermissionsForResourcesAndOperations(new[] { resourceId }, new[] { roleId }, new[] { operationId });
        }

        /// <summary>resourceId is "root|extension".</summary>
        public void DeletePermissionForResourceAndOperation(string resourceId, string roleId, string operationId)
        {
            DeletePermissionsForResourcesAndOperations(new[] { resourceId }, new[] { roleId }, new[] { operationId });
        }

        /// <summary>The arrays are parallel; a grant that is already there is kept once.</summary>
        public void InsertPermissionsForResourcesAndOperations(string[] resourceIds, string[] roleIds, string[] operationIds)
        {
            Change(store =>
            {
                for (int i = 0; i < resourceIds.Length; i++)
                {
                    string[] key = resourceIds[i].Split('|');
                    if (!Grants(store, key[0], key[1]).Any(g => IsGrant(g, roleIds[i], operationIds[i])))
                    {
                        store.Add(new XElement("grant", new XAttribute("root", key[0]), new XAttribute("extension", key[1]), new XAttribute("type", key[2]),
                            new XAttribute("role", roleIds[i]), new XAttribute("operation", operationIds[i])));
                    }
                }
            });
        }

        /// <summary>The arrays are parallel; revoking a grant that is not there does nothing.</summary>
        public void DeletePermissionsForResourcesAndOperations(string[] resourceIds, string[] roleIds, string[] operationIds)
        {
            Change(store =>
            {
                for (int i = 0; i < resourceIds.Length; i++)
                {
                    string[] key = resourceIds[i].Split('|');
                    Grants(store, key[0], key[1]).Where(g => IsGrant(g, roleIds[i], operationIds[i])).ToList().ForEach(g => g.Remove());
                }
            });
        }

        /// <summary>resourceId is "root|extension".</summary>
        public void ClearPermissionsForResource(string resourceId)
        {
            string[] key = resourceId.Split('|');
            Change(store => Grants(store, key[0], key[1]).ToList().ForEach(g => g.Remove()));
        }

        public void GetAllUsersAndDomain(out string localDomain, out string remoteDomain, out List<UserGroup> localUsers, out List<UserGroup> remoteUsers)
        {
            XElement store = Load();
            XElement local = store.Elements("domain").FirstOrDefault(d => (string)d.Attribute("kind") == "local");
            XElement remote = store.Elements("domain").FirstOrDefault(d => (string)d.Attribute("kind") == "remote");
            localDomain = local == null ? null : (string)local.Attribute("name");
            remoteDomain = remote == null ? null : (string)remote.Attribute("name");
            localUsers = UsersOf(local);
            remoteUsers = UsersOf(remote);
        }

        /// <summary>Null when no role has that name.</summary>
        public Role GetRoleByName(string name)
        {
            return ToRole(Load().Elements("role").FirstOrDefault(r => Same((string)r.Attribute("name"), name)));
        }

        /// <summary>The new role's id, or Guid.Empty's when the name is taken.</summary>
        public string AddRole(string name, string description)
        {
            string id = Guid.Empty.ToString();
            Change(store =>
            {
                if (!store.Elements("role").Any(r => Same((string)r.Attribute("name"), name)))
                {
                    id = Guid.NewGuid().ToString();
                    store.Add(new XElement("role", new XAttribute("id", id), new XAttribute("name", name), new XAttribute("description", description ?? "")));
                }
            });
            return id;
        }

        /// <summary>name is "DOMAIN\name"; null when the domain has no such user or group.</summary>
        public string GetUserGroupId(string name)
        {
            string[] parts = name.Split('\\');
            XElement domain = Load().Elements("domain").FirstOrDefault(d => Same((string)d.Attribute("name"), parts[0]));
            UserGroup user = parts.Length < 2 ? null : UsersOf(domain).Find(u => Same(u.Name, parts[1]));
            return user == null ? null : user.Id;
        }

        public void AssignUser(string userId, string roleId)
        {
            Change(store =>
            {
                XElement role = store.Elements("role").First(r => Same((string)r.Attribute("id"), roleId));
                if (!role.Elements("member").Any(m => Same((string)m.Attribute("id"), userId)))
                    role.Add(new XElement("member", new XAttribute("id", userId)));
            });
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsGrant(XElement grant, string roleId, string operationId)
        {
            return Same((string)grant.Attribute("role"), roleId) && Same((string)grant.Attribute("operation"), operationId);
        }

        private static IEnumerable<XElement> Grants(XElement store, string root, string extension)
        {
            return store.Elements("grant").Where(g => (string)g.Attribute("root") == root && (string)g.Attribute("extension") == extension);
        }

        private static Role ToRole(XElement role)
        {
            return role == null ? null : new Role((string)role.Attribute("id"), (string)role.Attribute("name"), (string)role.Attribute("description"));
        }

        private static List<UserGroup> UsersOf(XElement domain)
        {
            List<UserGroup> users = new List<UserGroup>();
            if (domain != null)
            {
                foreach (XElement user in domain.Elements())
                {
                    users.Add(new UserGroup { Id = (string)user.Attribute("id"), Name = (string)user.Attribute("name"), FullName = (string)user.Attribute("fullName"), IsGroup = user.Name == "group" });
                }
            }
            return users;
        }

        private XElement Load()
        {
            lock (storeLock)
            {
                return XElement.Load(path);
            }
        }

        private void Change(Action<XElement> change)
        {
            lock (storeLock)
            {
                XElement store = XElement.Load(path);
                change(store);
                store.Save(path);
            }
        }
    }
}
