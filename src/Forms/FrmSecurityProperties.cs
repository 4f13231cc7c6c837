/*
 * Lets the user edit which roles hold which permissions on one or more resources, each given by a
 * root, an extension and a resource type kept at the same index of three parallel lists. OnLoad
 * fetches the saved policies of every resource in one service call and merges their role and
 * action lists; InitializeGUI then shows cloned roles in lsvRoles and the deduplicated actions in
 * lsvPermissions. Checking or clearing a box edits the Permissions of the selected role in place.
 * Apply optionally asks to confirm inheritance and raises BeforeApplyPermissions, which may add
 * resources. It then shows a progress dialog whose Load starts a BackgroundWorker. The worker
 * diffs each resource's saved roles against the list view into insert and delete queues and sends
 * both in bulk.
 */
using System;
using System.Windows.Forms;
using System.ServiceModel;
using System.Collections.Generic;
using System.ComponentModel;
using MinoTia.Security.ResourceSecurityProperties.Controls;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Utils;

namespace MinoTia.Security.ResourceSecurityProperties.Forms
{
    public partial class FrmSecurityProperties : Form
    {
        /// <summary>
        /// Raised only from btnApply_Click, and only once inheritance is confirmed. The three empty
        /// lists passed in the event arguments are read back afterwards by index, and each entry
        /// whose extension is not yet in _resourceExtensions is appended as a new resource.
        /// </summary>
        public event SecurityPropertiesEventHandler BeforeApplyPermissions;

        #region Variables

        /// <summary>
        /// The name-sorted, id-deduplicated actions bound to lsvPermissions.
        /// ApplyPermissionsForResource also uses them to restrict deletions to actions that appear
        /// in this list.
        /// </summary>
        private List<DefinitionBaseItem> initialActions;
        /// <summary>
        /// Set to true while code changes check states, so that lsvPermissions_ItemCheck ignores
        /// those events and does not edit the selected role.
        /// </summary>
        private bool _byCode;
        /// <summary>
        /// Chosen in the constructors from the resource type. It is shown in the Yes/No box in
        /// btnApply_Click.
        /// </summary>
        private string _inheritanceConfirmMessage;
        /// <summary>
        /// When false, btnApply_Click marks inheritance as confirmed without asking.
        /// </summary>
        private bool _confirmInheritance;
        /// <summary>
        /// Indexed in step with _resourceRoots and _resourceExtensions, so all three lists must
        /// have the same length. btnApply_Click can append to all three together.
        /// </summary>
        private List<string> _resourceTypes;
        private List<string> _resourceRoots = null;
        private List<string> _resourceExtensions;
        /// <summary>
        /// Set in OnLoad to the resource count before any resources are added by
        /// BeforeApplyPermissions.
        /// </summary>
        private int initialResourcesCount;

        /// <summary>
        /// Clones of the roles in oRoleList, sorted by Name, that InitializeGUI hands to lsvRoles.
        /// </summary>
        private List<Role> _roles;

        /// <summary>
        /// In append mode each resource's roles are added to this list. Otherwise it is replaced by
        /// the given list. LoadCheckedItems merges permissions from it into roles with the same id.
        /// </summary>
        private List<Role> _checkedRolesAndOperations; //Roles which were updated.

        /// <summary>
        /// Keyed by role id, mapping action Guids to a checked flag. VerifyMultipleSelection reads
        /// it, and btnRemove_Click drops the entries of removed roles.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Guid, bool>> _checkedItems = new Dictionary<string, Dictionary<Guid, bool>>();
        /// <summary>
        /// Pending grants and removals for all resources, sent in one call each by
        /// BulkApplyPermissions. QueueItem.Equals keeps duplicates out.
        /// </summary>
        private List<QueueItem> _insertQueue = new List<QueueItem>();
        /// <summary>
        /// Delete items are built with a null resourceType, so QueueItem.Equals does not compare
        /// the type when checking for duplicates.
        /// </summary>
        private List<QueueItem> _deleteQueue = new List<QueueItem>();

        /// <summary>
        /// After OnLoad this holds the concatenated roles of all resources. During a save,
        /// LoadActualList(false, i) replaces it with the saved roles of resource i alone, and that
        /// list is the baseline ApplyPermissionsForResource diffs against.
        /// </summary>
        private List<Role> oRoleList = null; //A list that contains actual role settings.
        /// <summary>
        /// In append mode, actions from several resource types are concatenated here, so it may
        /// hold duplicates; UniqueActions removes them for the list box.
        /// </summary>
        private List<DefinitionBase> oActionList = null; //A list that contains permissions for the selected resources types.

        /// <summary>
        /// Saved role lists per resource, as returned by GetBulkPolicies. The list is fetched in
        /// OnLoad and fetched again after each save.
        /// </summary>
        private List<Role_Resource> oRoleResourceList = null;

        /// <summary>
        /// Created on first use. It maps each resource type to its action list, so each type costs
        /// one service call for the life of the form.
        /// </summary>
        private Dictionary<string, List<DefinitionBase>> cachedPermissions;

        /// <summary>
        /// Created in OnLoad, so Apply only works after the form has loaded. Cancellation is on,
        /// and it is started from progress_Load.
        /// </summary>
        private BackgroundWorker bw;
        /// <summary>
        /// A new dialog is created on each Apply and closed in bw_RunWorkerCompleted.
        /// AssignResources advances it once per resource.
        /// </summary>
        private FrmProgress progress;

        /// <summary>
        /// Once true it stays true for the form's lifetime, so later Applies do not ask again.
        /// After a No answer it stays false and the question comes back on the next Apply.
        /// </summary>
        private bool _hasConfirmedInheritance;

        #endregion

        #region Constructors

        /// <summary>
        /// Every public constructor chains here. With MultiSelect off at most one role is selected,
        /// which lsvPermissions_ItemCheck relies on when it reads SelectedDefinitions[0].
        /// </summary>
        private FrmSecurityProperties()
        {
            InitializeComponent();
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.lsvRoles.MultiSelect = false;
        }

        /// <summary>
        /// Wraps one resource in one-element lists, so the rest of the form always handles the
        /// multi-resource case.
        /// </summary>
        public FrmSecurityProperties(string resourceType, string resourceRoot, string resourceExtension)
            : this()
        {
            _resourceTypes = new List<string>();
            _resourceRoots = new List<string>();
            _resourceExtensions = new List<string>();

            _resourceTypes.Add(resourceType);
            _resourceRoots.Add(resourceRoot);
            _resourceExtensions.Add(resourceExtension);
        }

        /// <summary>
        /// An empty type or a type without the substring "RLUS" (a case-sensitive match) picks the
        /// organization message. A type that contains it picks the template message.
        /// </summary>
        public FrmSecurityProperties(string resourceType, string resourceRoot, string resourceExtension, bool confirmInheritance)
            : this(resourceType, resourceRoot, resourceExtension)
        {
            _confirmInheritance = confirmInheritance;
            if (confirmInheritance)
            {
                if (String.IsNullOrEmpty(resourceType))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
                else if (resourceType.Contains("RLUS"))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationTemplateMessage;
                else
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
            }
        }

        /// <summary>
        /// The one resourceType is repeated once per extension, so the type list lines up with the
        /// others; resourceRoots needs the same count. The caller's lists are stored by reference,
        /// so any resources appended in btnApply_Click also show up in them.
        /// </summary>
        public FrmSecurityProperties(string resourceType, List<string> resourceRoots, List<string> resourceExtensions)
            : this()
        {
            _resourceExtensions = resourceExtensions;
            _resourceRoots = resourceRoots;
            _resourceTypes = new List<string>();
            foreach (string extension in resourceExtensions)
            {
                this._resourceTypes.Add(resourceType);
            }
        }

        /// <summary>
        /// Same choice of message as the single-resource overload, based on the one shared type.
        /// </summary>
        public FrmSecurityProperties(string resourceType, List<string> resourceRoots, List<string> resourceExtensions, bool confirmInheritance)
            : this(resourceType, resourceRoots, resourceExtensions)
        {
            _confirmInheritance = confirmInheritance;
            if (confirmInheritance)
            {
                if (String.IsNullOrEmpty(resourceType))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
                else if (resourceType.Contains("RLUS"))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationTemplateMessage;
                else
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
            }
        }

        /// <summary>
        /// All three lists are kept by reference and must have matching lengths and order.
        /// </summary>
        public FrmSecurityProperties(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions)
            : this()
        {
            _resourceTypes = resourceTypes;
            _resourceExtensions = resourceExtensions;
            _resourceRoots = resourceRoots;
        }

        /// <summary>
        /// Only the first type picks the message. An empty resourceTypes list throws
        /// ArgumentOutOfRangeException here when confirmInheritance is true.
        /// </summary>
        public FrmSecurityProperties(List<string> resourceTypes, List<string> resourceRoots, List<string> resourceExtensions, bool confirmInheritance)
            : this(resourceTypes, resourceRoots, resourceExtensions)
        {
            _confirmInheritance = confirmInheritance;
            if (confirmInheritance)
            {
                if (String.IsNullOrEmpty(resourceTypes[0]))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
                else if (resourceTypes[0].Contains("RLUS"))
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationTemplateMessage;
                else
                    _inheritanceConfirmMessage = Properties.Resources.IDS_InheritanceConfirmationOrganizationMessage;
            }
        }
        #endregion


        #region Overrides

        /// <summary>
        /// Called from OnLoad, after the designer has set its texts, so these resource strings
        /// replace them.
        /// </summary>
        protected virtual void LocalizeControls()
        {
            this.Text = Properties.Resources.IDS_SECURITY_PROPERTIES;
            this.btnAdd.Text = Properties.Resources.IDS_ADD;
            this.btnApply.Text = Properties.Resources.IDS_APPLY;
            this.btnCancel.Text = Properties.Resources.IDS_CANCEL;
            this.btnOK.Text = Properties.Resources.IDS_OK;
            this.btnRemove.Text = Properties.Resources.IDS_DELETE;
            this.label1.Text = Properties.Resources.IDS_LABEL_USERS_AND_GROUPS;
            this.lblPermissions.Text = Properties.Resources.IDS_LABEL_PERMISSIONS;
            this.tabSecurity.Text = Properties.Resources.IDS_SECURITY;
        }

        /// <summary>
        /// A List&lt;Role&gt; cannot be passed as a List&lt;DefinitionBase&gt;, so the roles are
        /// copied into a new list for the overload below.
        /// </summary>
        private void LoadCheckedItems(List<Role> roles, bool append, List<Role> currentResourceRoles)
        {
            List<DefinitionBase> defBaseRoles = new List<DefinitionBase>();
            foreach (Role r in roles)
            {
                defBaseRoles.Add(r);
            }
            LoadCheckedItems(defBaseRoles, append, currentResourceRoles);
        }

        /// <summary>
        /// Each role whose id matches an entry in _checkedRolesAndOperations, ignoring case, gets
        /// that entry's permissions added if they are missing (the Contains check is
        /// case-sensitive). Any exception, including a cast failure on a non-Role item, is shown in
        /// a message box and not rethrown.
        /// </summary>
        private void LoadCheckedItems(List<DefinitionBase> roles, bool append, List<Role> currentResourceRoles)
        {
            try
            {
                //currentResourceRoles = actual settings for the current resource
                if (append)
                {
                    if (_checkedRolesAndOperations == null)
                        _checkedRolesAndOperations = new List<Role>();
                    foreach (Role r in currentResourceRoles)
                        _checkedRolesAndOperations.Add(r);
                }
                else
                {
                    // Here currentResourceRoles is the same list as roles, so every match is a
                    // role compared with itself and nothing is added.
                    _checkedRolesAndOperations = currentResourceRoles;
                }

                foreach (Role r in roles)
                {
                    foreach (Role cr in _checkedRolesAndOperations)
                    {
                        if (cr.Id.Equals(r.Id, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (string s in cr.Permissions)
                            {
                                if (!r.Permissions.Contains(s))
                                    r.Permissions.Add(s);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Must run after LoadActualList has filled oActionList and oRoleList. Any exception shows
        /// only its Message.
        /// </summary>
        private void InitializeGUI()
        {
            try
            {
                List<DefinitionBaseItem> dbList = new List<DefinitionBaseItem>();
                DefinitionBaseItem dbi;

                foreach (DefinitionBase db in oActionList)
                {
                    dbi = new DefinitionBaseItem(db);
                    dbList.Add(dbi);
                }

                // Sorting before UniqueActions keeps the sorted order, and for each duplicate id
                // the entry that sorts first by name is kept.
                dbList.Sort(new Comparison<DefinitionBaseItem>(delegate(DefinitionBaseItem db1, DefinitionBaseItem db2)
                {
                    return db1.Name.CompareTo(db2.Name);
                }));

                // Verify the list of roles and fill the ListView control.
                _roles = new List<Role>();

                Role cloneRole;
                foreach (Role r in oRoleList)
                {
                    cloneRole = r.Clone() as Role;
                    _roles.Add(cloneRole);
                }

                _roles.Sort(new Comparison<Role>(delegate(Role db1, Role db2)
                {
                    return db1.Name.CompareTo(db2.Name);
                }));

                // Only _roles are added, not the role objects in oRoleList.
                lsvRoles.AddDefinitions(_roles.ToArray());
                this.initialActions = UniqueActions(dbList);
                lsvPermissions.DataSource = initialActions;
                lsvPermissions.DisplayMember = "Name";
                lsvPermissions.ValueMember = "Id";
                // Gives the list box a binding context of its own instead of the form's.
                lsvPermissions.BindingContext = new BindingContext();
                // Selecting the first role lets the selection handler fill the check boxes for it.
                if (_roles.Count > 0)
                {
                    lsvRoles.SelectedIndices.Add(0);
                }

                lsvPermissions.Enabled = _roles.Count > 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Finds resource index's saved entry by exact, case-sensitive comparison of root and
        /// extension. With no match, an empty role list is used. The Role objects taken from
        /// oRoleResourceList are placed into oRoleList as references, so LoadCheckedItems changes
        /// the Permissions held in oRoleResourceList as well.
        /// </summary>
        private void LoadActualList(bool append, int index)
        {

            Role_Resource actual = oRoleResourceList.Find(delegate(Role_Resource rr)
            {
                return (rr.Root == this._resourceRoots[index] && rr.Extension == this._resourceExtensions[index]);
            });

            if (null == actual)
            {
                actual = new Role_Resource(this._resourceRoots[index], this._resourceExtensions[index]);
                actual.RoleList = new List<Role>();
            }
            if (!append)
            {
                // Non-append mode, used by the worker during a save, replaces both lists with the
                // state of this single resource.
                this.oRoleList = actual.RoleList;
                this.oActionList = GetPermissionsByResourceType(this._resourceTypes[index]);
                LoadCheckedItems(this.oRoleList, append, this.oRoleList);
            }
            else
            {
                // Append mode, used by OnLoad, starts the lists on the first call and then adds
                // each resource's actions and roles to them.
                if (this.oActionList == null)
                    this.oActionList = new List<DefinitionBase>();
                if (this.oRoleList == null)
                    this.oRoleList = new List<Role>();
                List<Role> currentQueue = actual.RoleList;
                List<DefinitionBase> actionsQueue = GetPermissionsByResourceType(_resourceTypes[index]);

                foreach (DefinitionBase db in actionsQueue)
                    this.oActionList.Add(db);

                foreach (Role db in currentQueue)
                    this.oRoleList.Add(db);

                LoadCheckedItems(this.oRoleList, append, currentQueue);

            }
        }

        /// <summary>
        /// Returns before base.OnLoad in design mode, so Load handlers do not run in the designer.
        /// The order matters: policies are fetched first, then merged per resource, then shown,
        /// then marked mixed, and the worker is created last.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (this.DesignMode) return;
            base.OnLoad(e);
            LocalizeControls();
            initialResourcesCount = _resourceExtensions.Count;

            using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
            {
                // A single service call for all resources, using the request string built by
                // BulkPoliciesRequest.
                this.oRoleResourceList = client.GetBulkPolicies(BulkPoliciesRequest());
            }
            {
                for (int i = 0; i < _resourceExtensions.Count; i++)
                {
                    LoadActualList(true, i);
                }

                InitializeGUI();
                CheckCombos();

                //Initialize background worker
                bw = new BackgroundWorker();
                bw.DoWork += bw_DoWork;
                bw.WorkerSupportsCancellation = true;
                bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Concatenates "root;extension;type;" for each resource, in index order. For roots r1 and
        /// r2, extensions e1 and e2 and types t1 and t2 the result is "r1;e1;t1;r2;e2;t2;". With no
        /// resources it is an empty string.
        /// </summary>
        private string BulkPoliciesRequest()
        {
            string resources = "";
            for (int i = 0; i < _resourceRoots.Count; i++)
            {
                resources = resources + _resourceRoots[i] + ";" + _resourceExtensions[i] + ";" + _resourceTypes[i] + ";";
            }
            return resources;
        }

        /// <summary>
        /// Sets an action's box to indeterminate (IsChecked null) when the selected role lists it a
        /// number of times other than 0 or the resource count. With 3 resources, counts of 1 or 2
        /// give indeterminate and 0 or 3 leave the box alone. With no role selected it returns at
        /// once. It does not set _byCode itself; lsvRoles_SelectedIndexChanged calls it while
        /// _byCode is set.
        /// </summary>
        private void CheckCombos()
        {
            for (int i = 0; i < lsvPermissions.Items.Count; i++)
            {
                DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;

                if (lsvRoles.SelectedDefinitions != null && lsvRoles.SelectedDefinitions.Count > 0)
                {
                    Role r = lsvRoles.SelectedDefinitions[0] as Role;

                    int checkedResources = CountPermissions(action.Id, r.Permissions);
                    if (checkedResources != 0 && checkedResources != _resourceExtensions.Count)
                        SetPermissionCheckBoxState(action, null, i);
                }
                else
                    return;
            }
        }

        /// <summary>
        /// Counts case-insensitive matches and includes repeats: "A" in ["A", "a", "B"] gives 2.
        /// </summary>
        private int CountPermissions(string permission, List<string> permissionList)
        {
            int cnt = 0;

            foreach (string s in permissionList)
            {
                if (s.Equals(permission, StringComparison.InvariantCultureIgnoreCase))
                    cnt++;
            }

            return cnt;
        }

        /// <summary>
        /// The Guid constructor throws on null or malformed text, and any exception gives false.
        /// btnAdd_Click uses this to find picked roles that have no server id yet.
        /// </summary>
        private bool IsGuid(string value)
        {
            bool flag = true;
            try
            {
                new Guid(value);
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// For each selected role, sets every box from that role's entry in _checkedItems. It
        /// throws KeyNotFoundException if the role id or action Guid is missing. With several roles
        /// selected, a box is forced to checked when any stored entry differs from its current
        /// state.
        /// </summary>
        private void VerifyMultipleSelection()
        {
            foreach (DefinitionBase db in this.lsvRoles.SelectedDefinitions)
            {
                string actualRoleGuid = db.Id;
                for (int i = 0; i < this.lsvPermissions.Items.Count; i++)
                {
                    DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;

                    _byCode = true;
                    SetPermissionCheckBoxState(action, this._checkedItems[actualRoleGuid][new Guid(action.Id)], i);
                    _byCode = false;

                    if (lsvRoles.SelectedDefinitions.Count > 1)
                    {
                        foreach (Dictionary<Guid, bool> d in this._checkedItems.Values)
                        {
                            if (d.ContainsKey(new Guid(action.Id)))
                            {
                                if (d[new Guid(action.Id)] != (this.lsvPermissions.Items[i] as DefinitionBaseItem).IsChecked)
                                {
                                    _byCode = true;
                                    SetPermissionCheckBoxState(action, true, i);
                                    _byCode = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps null to Indeterminate, true to Checked and false to Unchecked. IsChecked is stored
        /// before SetItemCheckState, so an ItemCheck handler raised by that call already sees the
        /// new value. IsIndeterminate later reads this same flag.
        /// </summary>
        private void SetPermissionCheckBoxState(DefinitionBaseItem dbi, bool? isChecked, int index)
        {
            CheckState resultState = CheckState.Unchecked;

            if (!isChecked.HasValue)
                resultState = CheckState.Indeterminate;
            else if (isChecked.Value)
                resultState = CheckState.Checked;
            else
                resultState = CheckState.Unchecked;

            dbi.IsChecked = isChecked;
            this.lsvPermissions.SetItemCheckState(index, resultState);
        }

        /// <summary>
        /// Keeps the first item for each id, comparing ignoring case, and keeps input order. Ids
        /// "a", "B", "A" give "a", "B".
        /// </summary>
        private List<DefinitionBaseItem> UniqueActions(List<DefinitionBaseItem> actions)
        {
            List<DefinitionBaseItem> result = new List<DefinitionBaseItem>();
            foreach (DefinitionBaseItem dbi in actions)
            {
                if (!result.Exists(delegate(DefinitionBaseItem dbItem) { return dbItem.Id.Equals(dbi.Id, StringComparison.InvariantCultureIgnoreCase); }))
                {
                    result.Add(dbi);
                }
            }
            return result;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// The designer gives OK a DialogResult, so the form closes after this handler. Apply's
        /// progress dialog is modal, so any pending save finishes before that.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.btnApply.Enabled)
                this.btnApply_Click(null, null);
        }

        /// <summary>
        /// Roles picked in FrmAddRoles that lack a GUID id are looked up by name and created on the
        /// server if not found. A created role must be a MappedRole, whose UserId is then assigned
        /// to it. Each added role is selected in turn, so with MultiSelect off the last one stays
        /// selected.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            FrmAddRoles addUserForm = new FrmAddRoles();
            if (addUserForm.ShowDialog(this, lsvRoles.Definitions) == DialogResult.OK)
            {
                List<DefinitionBase> addedDefinitions = addUserForm.GetSelectedDefinitions();
                if (addedDefinitions.Count > 0)
                {
                    lsvRoles.SelectedItems.Clear();
                }

                using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
                {
                    for (int i = 0; i < addedDefinitions.Count; i++)
                    {
                        Role item = addedDefinitions[i] as Role;
                        if (item != null)
                        {
                            if (!IsGuid(item.Id))
                            {
                                var role = client.GetRoleByName(item.Name);
                                if (role != null)
                                    item.Id = role.Id;
                                else
                                {
                                    item.Id = client.AddRole(item.Name, item.Description);
                                    // An all-zero id from AddRole counts as failure. The cursor is
                                    // reset and an exception is thrown out of the click handler.
                                    // Roles created earlier in this loop stay on the server.
                                    if (item.Id.Equals(Guid.Empty.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        Cursor = Cursors.Default;
                                        throw new Exception(String.Format(Properties.Resources.IDS_PAP_ADDROLE_ERROR, item.Name));
                                    }
                                    client.AssignUser(((MappedRole)item).UserId, item.Id);
                                }
                            }

                            lsvRoles.AddDefinition(addedDefinitions[i]);
                            // Finds the new list entry by id, ignoring case. The id may have just
                            // been replaced by the server's.
                            lsvRoles.SelectedIndices.Add(lsvRoles.Definitions.FindIndex(delegate(DefinitionBase db) { return db.Id.Equals(item.Id, StringComparison.InvariantCultureIgnoreCase); }));
                        }
                    }
                }
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Remove is enabled only while a role is selected.
        /// </summary>
        private void lsvRoles_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            this.btnRemove.Enabled = (lsvRoles.SelectedDefinitions.Count > 0);
        }

        /// <summary>
        /// Runs before the box changes, so e.NewValue is the state being set. The list is enabled
        /// only when exactly one role is selected, which makes SelectedDefinitions[0] available. A
        /// box that was indeterminate is first marked checked. A checked action id is then added to
        /// the role without a duplicate check, and any other new state removes every
        /// case-insensitive match.
        /// </summary>
        private void lsvPermissions_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (_byCode)
            {
                return;
            }

            if (!(this.lsvPermissions.Items[e.Index] as DefinitionBaseItem).IsChecked.HasValue)
            {
                this.SetPermissionCheckBoxState((DefinitionBaseItem)this.lsvPermissions.Items[e.Index], true, e.Index);
            }

            if (e.NewValue == CheckState.Checked)
            {
                Role r = this.lsvRoles.SelectedDefinitions[0] as Role;
                r.Permissions.Add((lsvPermissions.Items[e.Index] as DefinitionBase).Id);
            }
            else
            {
                Role r = lsvRoles.SelectedDefinitions[0] as Role;

                r.Permissions.RemoveAll(delegate(string permission) { return (lsvPermissions.Items[e.Index] as DefinitionBase).Id.Equals(permission, StringComparison.InvariantCultureIgnoreCase); });
            }

            btnApply.Enabled = true;
        }

        /// <summary>
        /// With confirmation on, the question is asked only when ShouldChangePermissions finds a
        /// change. Answering No still saves each resource from the list view; it only skips the
        /// copies and deletions across other resources. ShowDialog blocks here until
        /// bw_RunWorkerCompleted closes the progress dialog.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            btnApply.Enabled = false;
            Cursor = Cursors.WaitCursor;

            if (!_hasConfirmedInheritance)
            {
                if (!_confirmInheritance)
                {
                    _hasConfirmedInheritance = true;
                }
                else
                    if (_confirmInheritance && ShouldChangePermissions())
                    {
                        _hasConfirmedInheritance = (MessageBox.Show(_inheritanceConfirmMessage,
                            Properties.Resources.IDS_InheritanceConfirmationCaption,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
                    }
            }

            if (_hasConfirmedInheritance && this.BeforeApplyPermissions != null)
            {
                List<string> queueRoots = new List<string>();
                List<string> queueExtensions = new List<string>();
                List<string> queueResourceTypes = new List<string>();

                OnBeforeApplyPermissions(new SecurityPropertiesEventArgs(queueResourceTypes, queueRoots, queueExtensions, null, _hasConfirmedInheritance));

                // Only the extension is checked, case-sensitively, when deciding whether a
                // returned resource is new. The three lists are read by the same index, so a
                // handler must fill them in step.
                for (int i = 0; i < queueExtensions.Count; i++)
                {
                    if (!_resourceExtensions.Contains(queueExtensions[i]))
                    {
                        _resourceRoots.Add(queueRoots[i]);
                        _resourceExtensions.Add(queueExtensions[i]);
                        _resourceTypes.Add(queueResourceTypes[i]);
                    }
                }
            }

            // The dialog's range is the resource count after any appended resources, matching one
            // Increment per resource in AssignResources.
            progress = new FrmProgress(_resourceExtensions.Count, Properties.Resources.IDS_CANCEL_MESSAGE, Properties.Resources.IDS_SECURITY_PROPERTIES, Properties.Resources.IDS_CANCEL);
            progress.Canceled += progress_Canceled;
            progress.Text = Properties.Resources.IDS_PROGRESS_CAPTION;
            progress.Load += progress_Load;
            progress.ShowDialog(this);

        }

        /// <summary>
        /// Starting the worker from the dialog's Load ensures progress exists before
        /// AssignResources increments it. The handler detaches itself so it runs once.
        /// </summary>
        private void progress_Load(object sender, EventArgs e)
        {
            //Start progress bar
            bw.RunWorkerAsync();
            progress.Load -= progress_Load;
        }

        /// <summary>
        /// Only sets CancellationPending. AssignResources checks it between resources, so a bulk
        /// service call already running is not interrupted.
        /// </summary>
        private void progress_Canceled(object sender, EventArgs e)
        {
            bw.CancelAsync();
            progress.Canceled -= progress_Canceled;
        }



        /// <summary>
        /// Runs on the UI thread, where the worker was created. A save that failed is shown, and
        /// Apply is enabled again so the changes can be sent once more.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                btnApply.Enabled = true;
                MessageBox.Show(e.Error.Message);
            }

            // A cancelled run returns from AssignResources without error, so it takes this same
            // path. Detaching the cancel handler, then closing and disposing the dialog, ends the
            // ShowDialog call in btnApply_Click.
            if (_resourceExtensions.Count > 0)
            {
                progress.Canceled -= progress_Canceled;
                progress.Close();
                progress.Dispose();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any exception from AssignResources comes back as e.Error
        /// in bw_RunWorkerCompleted.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            AssignResources();
        }

        /// <summary>
        /// Runs on the worker thread. The queues are rebuilt from scratch on every save. If a
        /// cancel is seen before the last resource, the method returns before BulkApplyPermissions,
        /// so nothing is sent.
        /// </summary>
        private void AssignResources()
        {
            ClearPermissionQueues();

            // Populate permission queues
            for (int i = 0; i < _resourceExtensions.Count; i++)
            {
                if (bw.CancellationPending)
                {
                    // Advances the bar past the resources not yet processed: with 5 resources and
                    // a cancel seen at i = 2, this adds 2.
                    progress.Increment(_resourceExtensions.Count - i - 1);
                    return;
                }
                // Resets oRoleList and oActionList to resource i's saved state from
                // oRoleResourceList, as fetched in OnLoad or after the last save.
                LoadActualList(false, i);
                // Adds this resource's differences to the queues. Duplicates already queued by
                // earlier resources are dropped.
                ApplyPermissionsForResource(_hasConfirmedInheritance, i);
                progress.Increment();
            }

            // Save queued permissions
            using (AdministrativeFunctionsClient adm = new AdministrativeFunctionsClient())
            {
                BulkApplyPermissions(adm);
                // The next save compares against what is now saved.
                this.oRoleResourceList = adm.GetBulkPolicies(BulkPoliciesRequest());
            }
        }

        /// <summary>
        /// Removing a role only changes the list view. At the next save the role is missing from
        /// the list, so all its saved permissions are queued for deletion.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            foreach (DefinitionBase r in lsvRoles.SelectedDefinitions)
            {
                _checkedItems.Remove(r.Id.ToString());
            }

            if (lsvRoles.SelectedDefinitions.Count > 0)
                btnApply.Enabled = true;

            // ToArray copies the selection first, because removing items changes
            // SelectedDefinitions.
            lsvRoles.RemoveDefinitions(lsvRoles.SelectedDefinitions.ToArray());
        }

        /// <summary>
        /// All box changes here run with _byCode set, so they are not treated as user edits. Every
        /// box is cleared first, then the selected role's permissions are checked, and CheckCombos
        /// marks mixed ones indeterminate. With zero or several roles selected the list is
        /// disabled.
        /// </summary>
        private void lsvRoles_SelectedIndexChanged(object sender, EventArgs e)
        {
            _byCode = true;

            for (int i = 0; i < this.lsvPermissions.Items.Count; i++)
            {
                DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;

                SetPermissionCheckBoxState(action, false, i);
            }

            if (lsvRoles.SelectedDefinitions.Count == 1)
            {
                lsvPermissions.Enabled = true;
                lblPermissions.Text = String.Format(Properties.Resources.IDS_lblPermissions, lsvRoles.SelectedDefinitions[0].Name) + ":";
                Role r = lsvRoles.SelectedDefinitions[0] as Role;

                foreach (string s in r.Permissions)
                {
                    // Permissions with no matching item in the list box return null and are
                    // skipped.
                    DefinitionBaseItem db = this.lsvPermissions.GetDefinition(s);
                    if (db != null)
                    {
                        SetPermissionCheckBoxState(db, true, this.lsvPermissions.Items.IndexOf(db));
                    }
                }

                CheckCombos();
            }
            else
            {
                lblPermissions.Text = Properties.Resources.IDS_lblPermissions1;
                lsvPermissions.Enabled = false;
            }

            _byCode = false;
        }
        /// <summary>
        /// Sets every box to checked. _byCode is not set, so any ItemCheck event these changes
        /// raise is handled as a user edit of the selected role.
        /// </summary>
        private void lnkSelectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = 0; i < this.lsvPermissions.Items.Count; i++)
            {
                DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;

                this.SetPermissionCheckBoxState(action, true, i);
            }
        }

        /// <summary>
        /// Clears every box, with the same ItemCheck handling as the select-all handler.
        /// </summary>
        private void lnkSelectNone_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = 0; i < this.lsvPermissions.Items.Count; i++)
            {
                DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;

                this.SetPermissionCheckBoxState(action, false, i);
            }
        }

        /// <summary>
        /// Raises BeforeApplyPermissions only when it has subscribers. Derived forms can override
        /// this to raise the event their own way.
        /// </summary>
        protected void OnBeforeApplyPermissions(SecurityPropertiesEventArgs e)
        {
            if (this.BeforeApplyPermissions != null)
            {
                this.BeforeApplyPermissions(this, e);
            }
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Lets the worker marshal GetRolesDefinitions onto the UI thread through Control.Invoke.
        /// </summary>
        private delegate void RolesDefinitionsDelegate(List<DefinitionBase> defBaseList);

        #endregion

        #region Methods
        /// <summary>
        /// Fills the caller's list in place, so the roles come back through the argument when this
        /// runs through Invoke. A null list is ignored.
        /// </summary>
        private void GetRolesDefinitions(List<DefinitionBase> defBaseList)
        {
            if (defBaseList == null)
                return;
            defBaseList.Clear();
            defBaseList.AddRange(lsvRoles.Definitions);
        }

        /// <summary>
        /// Diffs the list view roles against oRoleList, the saved roles of resource index, in three
        /// passes: removed roles, new roles, and changed permissions of kept roles. For one
        /// resource with saved A{p1,p2} and B{p3}, and list A{p1,p4} and C{p5}, it deletes B/p3 and
        /// A/p2 and inserts C/p5 and A/p4. When inheritance is confirmed, each change is also
        /// queued for the other resources.
        /// </summary>
        private void ApplyPermissionsForResource(bool hasConfirmed, int index)
        {
            List<DefinitionBase> roleDefinitions = new List<DefinitionBase>();
            // On the worker thread, Invoke runs the copy on the UI thread and waits. That works
            // because the UI thread is pumping the progress dialog's modal loop.
            if (lsvRoles.InvokeRequired)
                lsvRoles.Invoke(new RolesDefinitionsDelegate(GetRolesDefinitions), new object[] { roleDefinitions });
            else
                GetRolesDefinitions(roleDefinitions);
            // Action lists per resource type, gathered once per call for CopyToAllResources.
            Dictionary<string, List<DefinitionBase>> resourceTypeOperations = new Dictionary<string, List<DefinitionBase>>();

            // Discover removed permissions
            bool stillExists;

            foreach (Role oldRole in oRoleList)
            {
                stillExists = false;
                foreach (Role newRole in roleDefinitions)
                {
                    if (oldRole.Id.Equals(newRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        stillExists = true;
                        break;
                    }
                }

                // If role was erased
                if (!stillExists)
                {
                    // Every saved permission of a role no longer in the list is deleted on this
                    // resource. With confirmed inheritance it is also deleted on every other
                    // resource.
                    foreach (string action in oldRole.Permissions)
                    {
                        EnqueueDeletePermission(_resourceRoots[index], _resourceExtensions[index], oldRole.Id, action);

                        if (_confirmInheritance)
                        {
                            if (hasConfirmed)
                                DeleteFromAllResources(oldRole.Id, action, index);
                        }

                    }
                }
            }

            // Discover new permissions
            bool isNewRoleAndOperation;
            bool isIndeterminate;

            foreach (Role newRole in roleDefinitions)
            {
                isNewRoleAndOperation = true;

                foreach (Role oldRole in oRoleList)
                {
                    if (oldRole.Id.Equals(newRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isNewRoleAndOperation = false;
                        break;
                    }
                }

                if (isNewRoleAndOperation)
                {
                    foreach (string guid in newRole.Permissions)
                    {
                        // Indeterminate boxes, possible only with several resources, are not
                        // inserted, so each resource keeps its saved state for that action.
                        isIndeterminate = IsIndeterminate(guid);

                        if (!isIndeterminate)
                        {
                            EnqueueInsertPermission(this._resourceRoots[index], this._resourceExtensions[index], this._resourceTypes[index], newRole.Id, guid);

                            if (_confirmInheritance)
                            {
                                if (hasConfirmed)
                                    CopyToAllResources(newRole.Id, guid, resourceTypeOperations, index);
                            }
                        }
                    }
                }
            }

            // Discover new actions for existing roles and remove unchecked actions.
            foreach (Role newRole in roleDefinitions)
            {
                foreach (Role oldRole in oRoleList)
                {
                    if (newRole.Id.Equals(oldRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Add actions
                        foreach (string guid in newRole.Permissions)
                        {
                            bool isNew = true;
                            foreach (string action in oldRole.Permissions)
                                if (guid.Equals(action, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isNew = false;
                                    break;
                                }

                            isIndeterminate = IsIndeterminate(guid);

                            if (isNew)
                            {
                                // With a single resource, or a box that is not indeterminate, a
                                // newly added action is queued for insertion.
                                if (this._resourceExtensions.Count <= 1 || !isIndeterminate)
                                {
                                    EnqueueInsertPermission(this._resourceRoots[index], this._resourceExtensions[index], this._resourceTypes[index], newRole.Id, guid);

                                    if (_confirmInheritance)
                                    {
                                        if (hasConfirmed)
                                            CopyToAllResources(newRole.Id, guid, resourceTypeOperations, index);
                                    }
                                }
                            }
                        }

                        // Delete actions
                        foreach (string action in oldRole.Permissions)
                        {
                            bool isKept = false;
                            // Only actions shown in the list box are considered, so a saved
                            // permission the list does not offer is never deleted.
                            if (initialActions.Exists(delegate(DefinitionBaseItem dbi) { return dbi.Id.Equals(action, StringComparison.InvariantCultureIgnoreCase); }))
                            {
                                foreach (string newAction in newRole.Permissions)
                                {
                                    if (newAction.Equals(action, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // isKept is set when the action is still in the new
                                        // role. A delete is queued only when it stays false.
                                        isKept = true;
                                        break;
                                    }
                                }

                                if (!isKept)
                                {
                                    EnqueueDeletePermission(this._resourceRoots[index], this._resourceExtensions[index], oldRole.Id, action);

                                    if (_confirmInheritance)
                                    {
                                        if (hasConfirmed)
                                            DeleteFromAllResources(oldRole.Id, action, index);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first difference between oRoleList and the list view roles, checked
        /// the same three ways ApplyPermissionsForResource uses: a removed role that had
        /// permissions, a new role that has some, or an added or dropped action on a kept role. On
        /// the UI thread, oRoleList is the merged list from OnLoad, or the last resource's saved
        /// roles after an earlier save.
        /// </summary>
        private bool ShouldChangePermissions()
        {
            foreach (Role oldRole in oRoleList)
            {
                bool stillExists = false;

                foreach (Role newRole in lsvRoles.Definitions)
                {
                    if (oldRole.Id.Equals(newRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        stillExists = true;
                        break;
                    }
                }

                if (!stillExists && oldRole.Permissions.Count > 0)
                {
                    return true;
                }
            }

            foreach (Role newRole in lsvRoles.Definitions)
            {
                bool isNewRoleAndOperation = true;

                foreach (Role oldRole in oRoleList)
                {
                    if (oldRole.Id.Equals(newRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isNewRoleAndOperation = false;
                        break;
                    }
                }

                if (isNewRoleAndOperation && newRole.Permissions.Count > 0)
                {
                    return true;
                }
            }

            foreach (Role newRole in lsvRoles.Definitions)
            {
                foreach (Role oldRole in oRoleList)
                {
                    if (newRole.Id.Equals(oldRole.Id, StringComparison.InvariantCultureIgnoreCase))
                    {
                        for (int i = 0; i < this.lsvPermissions.Items.Count; i++)
                        {
                            DefinitionBaseItem action = lsvPermissions.Items[i] as DefinitionBaseItem;
                            int checkedCountNew = CountPermissions(action.Id, newRole.Permissions);
                            int checkedCountOld = CountPermissions(action.Id, oldRole.Permissions);
                            if (checkedCountNew != checkedCountOld)
                            {
                                // A count difference counts as a change when there is one resource
                                // or the new count is not the resource count. With 3 resources,
                                // moving an action from 1 to 3 occurrences is not caught by this
                                // check.
                                if (_resourceExtensions.Count <= 1 || checkedCountNew != _resourceExtensions.Count)
                                    return true;
                            }
                        }
                        foreach (string newAction in newRole.Permissions)
                        {
                            bool isNew = true;
                            foreach (string oldAction in oldRole.Permissions)
                                if (newAction.Equals(oldAction, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isNew = false;
                                    break;
                                }

                            if (isNew)
                                return true;
                        }

                        foreach (string oldAction in oldRole.Permissions)
                        {
                            bool isKept = false;
                            foreach (string newAction in newRole.Permissions)
                            {
                                if (newAction.Equals(oldAction, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isKept = true;
                                    break;
                                }
                            }

                            if (!isKept)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Queues the deletion on every resource except skipIndex, whether or not that resource
        /// holds the permission.
        /// </summary>
        private void DeleteFromAllResources(string roleGUID, string actionGUID, int skipIndex)
        {
            for (int i = 0; i < _resourceRoots.Count; i++)
            {
                if (i != skipIndex)
                {
                    this.EnqueueDeletePermission(_resourceRoots[i], _resourceExtensions[i], roleGUID, actionGUID);
                }
            }
        }

        /// <summary>
        /// Queues the insertion on each other resource only if that resource's type offers the
        /// action, compared ignoring case. The type's actions are fetched into
        /// resourceTypeOperations on first need. For example, an action that only type T1 offers,
        /// copied from a T1 resource, is never queued for a T2 resource.
        /// </summary>
        private void CopyToAllResources(string roleGUID, string actionGUID, Dictionary<string, List<DefinitionBase>> resourceTypeOperations, int skipIndex)
        {
            for (int i = 0; i < this._resourceRoots.Count; i++)
            {
                if (i != skipIndex)
                {
                    string resourceType = _resourceTypes[i];
                    if (!resourceTypeOperations.ContainsKey(resourceType))
                    {
                        resourceTypeOperations.Add(resourceType, GetPermissionsByResourceType(resourceType));
                    }

                    List<DefinitionBase> operations = resourceTypeOperations[resourceType];

                    if (operations.Exists(delegate(DefinitionBase action) { return action.Id.Equals(actionGUID, StringComparison.InvariantCultureIgnoreCase); }))
                    {
                        EnqueueInsertPermission(this._resourceRoots[i], this._resourceExtensions[i], resourceType, roleGUID, actionGUID);
                    }
                }
            }
        }

        /// <summary>
        /// True only when there are several resources and the action's item has IsChecked null.
        /// Actions missing from the list box count as determinate.
        /// </summary>
        private bool IsIndeterminate(string permissionId)
        {
            bool isIndeterminate = false;
            if (this._resourceExtensions.Count > 1)
            {
                DefinitionBaseItem dbi = lsvPermissions.GetDefinition(permissionId);

                if (dbi != null)
                {
                    if (!dbi.IsChecked.HasValue)
                    {
                        isIndeterminate = true;
                    }
                }
            }
            return isIndeterminate;
        }

        /// <summary>
        /// QueueItem.Equals drops duplicates through a linear Contains check, so a pair reached
        /// from several resources or passes is sent once.
        /// </summary>
        private void EnqueueInsertPermission(string root, string extension, string resourceType, string roleGUID, string actionGUID)
        {
            QueueItem qi = new QueueItem(root, extension, resourceType, roleGUID, actionGUID);
            if (!this._insertQueue.Contains(qi))
            {
                this._insertQueue.Add(qi);
            }
        }
        /// <summary>
        /// The null resource type is both left out of the request and ignored when matching
        /// duplicates.
        /// </summary>
        private void EnqueueDeletePermission(string root, string extension, string roleGUID, string actionGUID)
        {
            QueueItem qi = new QueueItem(root, extension, null, roleGUID, actionGUID);
            if (!this._deleteQueue.Contains(qi))
            {
                this._deleteQueue.Add(qi);
            }
        }

        private void ClearPermissionQueues()
        {
            this._insertQueue.Clear();
            this._deleteQueue.Clear();
        }

        /// <summary>
        /// Sends all inserts in one call and then all deletes in one call, as parallel arrays where
        /// index i describes one grant. An insert for root r, extension e, type t, role R and
        /// action A becomes "r|e|t", "R", "A"; a delete uses "r|e". An empty queue makes no call.
        /// If the insert call throws, no deletes are sent and the exception reaches
        /// bw_RunWorkerCompleted.
        /// </summary>
        private void BulkApplyPermissions(AdministrativeFunctionsClient adm)
        {
            int total = this._insertQueue.Count;
            string[] csvResources = new string[total];
            string[] roleIds = new string[total];
            string[] actionIds = new string[total];

            for (int i = 0; i < total; i++)
            {
                QueueItem ci = this._insertQueue[i];
                csvResources[i] = ci.root + "|" + ci.extension + "|" + ci.resourceType;
                roleIds[i] = ci.roleGUID;
                actionIds[i] = ci.actionGUID;
            }

            if (total > 0)
            {
                adm.InsertPermissionsForResourcesAndOperations(csvResources, roleIds, actionIds);
            }

            total = this._deleteQueue.Count;
            csvResources = new string[total];
            roleIds = new string[total];
            actionIds = new string[total];
            for (int i = 0; i < total; i++)
            {
                QueueItem ci = this._deleteQueue[i];
                csvResources[i] = ci.root + "|" + ci.extension;
                roleIds[i] = ci.roleGUID;
                actionIds[i] = ci.actionGUID;
            }

            if (total > 0)
            {
                adm.DeletePermissionsForResourcesAndOperations(csvResources, roleIds, actionIds);
            }
        }

        /// <summary>
        /// Fetches a type's actions once and returns the same list instance for that type on every
        /// later call. A null type throws ArgumentNullException from the dictionary lookup.
        /// </summary>
        private List<DefinitionBase> GetPermissionsByResourceType(string resourceType)
        {
            if (cachedPermissions == null)
            {
                cachedPermissions = new Dictionary<string, List<DefinitionBase>>();
            }

            if (cachedPermissions.ContainsKey(resourceType))
            {
                return cachedPermissions[resourceType];
            }

            List<DefinitionBase> operations;

            using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
            {
                operations = client.GetPermissionsByResourceType(resourceType);
            }

            cachedPermissions.Add(resourceType, operations);
            return operations;
        }

        #endregion

        #region Private classes

        /// <summary>
        /// One role–action grant on one resource, as a queue entry for BulkApplyPermissions.
        /// </summary>
        class QueueItem
        {
            public string root;
            public string extension;
            public string resourceType;
            public string roleGUID;
            public string actionGUID;

            public QueueItem(string root, string extension, string resourceType, string roleGUID, string actionGUID)
            {
                this.root = root;
                this.extension = extension;
                this.resourceType = resourceType;
                this.roleGUID = roleGUID;
                this.actionGUID = actionGUID;
            }

            /// <summary>
            /// Fields are compared ignoring case. A null field on this item matches any value on
            /// the other, so the comparison is not symmetric. List.Contains calls it on the item
            /// already stored, with the new item as the argument.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                QueueItem qi = obj as QueueItem;

                if (root == null || root.Equals(qi.root, StringComparison.InvariantCultureIgnoreCase))
                    if (extension == null || extension.Equals(qi.extension, StringComparison.InvariantCultureIgnoreCase))
                        if (resourceType == null || resourceType.Equals(qi.resourceType, StringComparison.InvariantCultureIgnoreCase))
                            if (roleGUID == null || roleGUID.Equals(qi.roleGUID, StringComparison.InvariantCultureIgnoreCase))
                                if (actionGUID == null || actionGUID.Equals(qi.actionGUID, StringComparison.InvariantCultureIgnoreCase))
                                    return true;
                return false;
            }
        }
        #endregion
    }
}
