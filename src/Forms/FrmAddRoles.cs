using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Utils;

namespace MinoTia.Security.ResourceSecurityProperties.Forms
{
    /// <summary>
    /// Lets the user pick users and groups of the local and remote domains to add as roles.
    /// </summary>
    public partial class FrmAddRoles : Form
    {
        public FrmAddRoles()
        {
            InitializeComponent();
            this.imlSmall.Images.Add("User", new System.Drawing.Icon(Properties.Resources.User, 16, 16));
            this.imlSmall.Images.Add("Group", new System.Drawing.Icon(Properties.Resources.Group, 16, 16));
            this.Text = Properties.Resources.IDS_ADD.TrimEnd('.') + Properties.Resources.IDS_ADD_ROLES;
            this.colName.Text = Properties.Resources.IDS_NAME;
            this.colFullName.Text = Properties.Resources.IDS_FULL_NAME;
            this.btnOK.Text = Properties.Resources.IDS_OK;
            this.btnCancel.Text = Properties.Resources.IDS_CANCEL;
        }

        /// <summary>
        /// Lists the users and groups of both domains whose "DOMAIN\name" is not the name of a
        /// definition in present.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, List<DefinitionBase> present)
        {
            string localDomain, remoteDomain;
            List<UserGroup> localUsers, remoteUsers;

            using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
            {
                client.GetAllUsersAndDomain(out localDomain, out remoteDomain, out localUsers, out remoteUsers);
            }

            this.lsvUsers.Items.Clear();
            AddUsers(localDomain, localUsers, present);
            AddUsers(remoteDomain, remoteUsers, present);
            return this.ShowDialog(owner);
        }

        /// <summary>
        /// One role per picked user or group, named "DOMAIN\name". Its Id is that name, not a
        /// Guid, so the caller resolves or creates the role.
        /// </summary>
        public List<DefinitionBase> GetSelectedDefinitions()
        {
            List<DefinitionBase> result = new List<DefinitionBase>();

            foreach (ListViewItem item in this.lsvUsers.SelectedItems)
            {
                result.Add((DefinitionBase)item.Tag);
            }

            return result;
        }

        private void AddUsers(string domain, List<UserGroup> users, List<DefinitionBase> present)
        {
            if (string.IsNullOrEmpty(domain) || users == null)
                return;

            foreach (UserGroup user in users)
            {
                string name = domain + "\\" + user.Name;

                if (present.Exists(delegate(DefinitionBase db) { return name.Equals(db.Name, StringComparison.InvariantCultureIgnoreCase); }))
                    continue;

                ListViewItem item = this.lsvUsers.Items.Add(name, name, user.IsGroup ? "Group" : "User");
                item.SubItems.Add(user.FullName);
                item.Tag = new MappedRole(name, name, user.FullName, user.Id, user.FullName, user.IsGroup);
            }
        }
    }
}
