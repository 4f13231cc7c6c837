/*
 * Carries the resource lists, the caller's resources object and the apply-to-children flag for
 * BeforeApplyPermissions. Values are fixed at construction and exposed read-only, though the lists
 * themselves stay mutable.
 */
using System;
using System.Collections.Generic;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;

namespace MinoTia.Security.ResourceSecurityProperties
{
    public class SecurityPropertiesEventArgs : EventArgs
    {
        private List<string> _resourceTypes;
        private List<string> _resourceRoots;
        private List<string> _resourceExtensions;
        private bool _applyToChildren;
        private object _resources;

        /// <summary>
        /// Starts with three empty lists, so the list getters never return null for args built this
        /// way.
        /// </summary>
        public SecurityPropertiesEventArgs(object resources, bool applyToChildren)
        {
            this._resources = resources;
            this._applyToChildren = applyToChildren;
            this._resourceTypes = new List<string>();
            this._resourceRoots = new List<string>();
            this._resourceExtensions = new List<string>();
        }

        /// <summary>
        /// Stores the given list references without copying or checking them, so a null list is
        /// returned as null and outside changes show through.
        /// </summary>
        public SecurityPropertiesEventArgs(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions, object resources, bool applyToChildren)
        {
            this._resourceTypes = resourceTypes;
            this._resourceRoots = resourceRoots;
            this._resourceExtensions = resourceExtensions;
            this._resources = resources;
            this._applyToChildren = applyToChildren;
        }
        
        public List<string> ResourceTypes
        {
            get { return this._resourceTypes; }
        }

        public List<string> ResourceRoots
        {
            get { return this._resourceRoots; }
        }

        public List<string> ResourceExtensions
        {
            get { return this._resourceExtensions; }
        }

        public object Resources
        {
            get { return this._resources; }
        }

        public bool ApplyToChildren
        {
            get { return this._applyToChildren; }
        }
    }
}
