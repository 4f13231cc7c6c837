// Stand-in for the data types of the policy administration service's client library, which no
// registry serves: only the members that the dialog and SecurityProperties call.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MinoTia.Security.Authorization.PolicyAdministrationPoint
{
    /// <summary>A named definition of the policy store: a role, task or operation.</summary>
    public class DefinitionBase : IExtensibleDataObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    public class Role : DefinitionBase
    {
        private List<string> permissions = new List<string>();

        public Role(string id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        /// <summary>Operation ids granted to this role on the resource it was read for.</summary>
        public List<string> Permissions
        {
            get { return permissions; }
        }

        /// <summary>A copy with its own permission list.</summary>
        public object Clone()
        {
            Role copy = (Role)MemberwiseClone();
            copy.permissions = new List<string>(permissions);
            return copy;
        }
    }

    public class Operation : DefinitionBase
    {
    }

    public class Task : DefinitionBase
    {
    }

    /// <summary>One grant on a resource: a role holding an operation.</summary>
    public class Role_Operation
    {
        public Guid RoleGuid { get; set; }
        public Guid OperationGuid { get; set; }
    }

    /// <summary>The roles holding permissions on one resource.</summary>
    public class Role_Resource
    {
        public Role_Resource(string root, string extension)
        {
            Root = root;
            Extension = extension;
            RoleList = new List<Role>();
        }

        public string Root { get; set; }
        public string Extension { get; set; }
        public List<Role> RoleList { get; set; }
    }

    /// <summary>A user or group of a domain.</summary>
    public class UserGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public bool IsGroup { get; set; }
    }
}
