/*
 * Extends Role with a user id, a full name and a group flag, all set by the constructor and
 * writable later through their properties.
 */
using MinoTia.Security.Authorization.PolicyAdministrationPoint;

namespace MinoTia.Security.ResourceSecurityProperties.Utils
{
    public class MappedRole: Role
    {
        private string fullName;
        private string userId;
        private bool isGroup;

        /// <summary>
        /// id, name and description go to Role; note that userId comes before fullName in this
        /// argument order.
        /// </summary>
        public MappedRole(string id, string name, string description, string userId, string fullName, bool isGroup) :base(id,name,description)
        {
            this.userId = userId;
            this.fullName = fullName;
            this.isGroup = isGroup;
        }

        public string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }

        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public bool IsGroup
        {
            get { return isGroup; }
            set { isGroup = value; }
        }
    }
}
