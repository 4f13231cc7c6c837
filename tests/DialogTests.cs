/*
 * Drives the security properties dialog end to end. Each test starts from the store that the
 * StoreTests constructor resets. It queues Ui steps for each form and message box it expects, in
 * the order they open, and runs a Show call that opens the modal dialog. Afterwards it compares
 * the store's grants as sorted "root|extension|role|operation" rows. Steps reach controls through
 * the forms' private fields by name, so renaming a field such as lsvRoles or btnApply breaks these
 * tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Forms;
using Xunit;

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    /// <summary>The dialog, driven through SecurityProperties.Show as a host opens it.</summary>
    public class DialogTests : StoreTests
    {
        /// <summary>
        /// The store starts with Editors holding only Read on Templates|T1, which is why exactly
        /// Read is checked. After the changes, Apply must grant Write and revoke Read.
        /// </summary>
        [Fact]
        public void ApplySendsTheCheckedAndUncheckedPermissionsOfTheSelectedRole()
        {
            new Ui().On<FrmSecurityProperties>(form =>
            {
                Ui.Select(form, "lsvRoles", "CORP\\Editors");
                Assert.Equal("'CORP\\Editors' Permissions:", Ui.Get<Label>(form, "lblPermissions").Text);
                Assert.True(Ui.Get<CheckedListBox>(form, "lsvPermissions").CheckedItems.Cast<Controls.DefinitionBaseItem>().Single().Id == Read);
                Ui.Check(form, "Write", true);
                Ui.Check(form, "Read", false);
                Assert.True(Ui.Get<Button>(form, "btnApply").Enabled);
                // A save that fails is shown and leaves Apply enabled, so it can be sent again.
                File.Move(StorePath, StorePath + ".away");
                Ui.Click(form, "btnApply");
                File.Move(StorePath + ".away", StorePath);
                Assert.True(Ui.Get<Button>(form, "btnApply").Enabled);
                Ui.Click(form, "btnApply");
                // A successful save disables Apply until the permissions change again.
                Assert.False(Ui.Get<Button>(form, "btnApply").Enabled);
                form.Close();
            }).OnMessageBox(delegate { }, "OK").Run(() => new SecurityProperties().Show("RLUS_Template", "Templates", "T1"));

            // Once Show returns, no progress form is left open.
            Assert.Empty(Application.OpenForms.OfType<FrmProgress>());
            Assert.Equal(new[] { "Templates|T1|CORP\\Editors|Write" }, Grants());
        }

        /// <summary>
        /// Each Apply is diffed against what the previous Apply saved, not against the state when
        /// the dialog opened. Revoking Read, re-granting it and then adding Write each send only
        /// that one change. Remove followed by OK then revokes both saved grants.
        /// </summary>
        [Fact]
        public void EachApplyInOneDialogComparesAgainstWhatTheLastOneSaved()
        {
            new Ui().On<FrmSecurityProperties>(form =>
            {
                Ui.Select(form, "lsvRoles", "CORP\\Editors");
                Ui.Check(form, "Read", false);
                Ui.Click(form, "btnApply");
                Assert.Empty(Grants());
                Ui.Check(form, "Read", true);
                Ui.Click(form, "btnApply");
                Assert.Equal(new[] { "Templates|T1|CORP\\Editors|Read" }, Grants());
                Ui.Check(form, "Write", true);
                Ui.Click(form, "btnApply");
                Assert.Equal(new[] { "Templates|T1|CORP\\Editors|Read", "Templates|T1|CORP\\Editors|Write" }, Grants());
                Ui.Click(form, "btnRemove");
                Ui.Click(form, "btnOK");
            }).Run(() => new SecurityProperties().Show("RLUS_Template", "Templates", "T1"));

            Assert.Empty(Grants());
        }

        /// <summary>
        /// The Canceled event fires only when the confirmation is answered Yes. The first Cancel
        /// click is answered No and leaves the count at 0; the second is answered Yes.
        /// </summary>
        [Fact]
        public void ProgressMovesFromTheWorkerAndRaisesCanceledOnlyAfterYes()
        {
            FrmProgress progress = new FrmProgress(5, "Stop now?", "Security Properties", "Stop");
            int canceled = 0, value = 0;
            progress.Canceled += delegate { canceled++; };
            List<string> questions = new List<string>();

            new Ui().On<FrmProgress>(form =>
            {
                // Increment is called from a worker thread. The loop pumps messages until the
                // worker is done, so the bar shows both calls (1 + 2 = 3) before its value is
                // read.
                System.Threading.Tasks.Task worker = System.Threading.Tasks.Task.Run(() => { form.Increment(); form.Increment(2); });
                while (!worker.IsCompleted)
                    Application.DoEvents();
                value = Ui.Get<ProgressBar>(form, "prbProgress").Value;
                Assert.Equal("Stop", Ui.Get<Button>(form, "btnCancel").Text);
                Ui.Click(form, "btnCancel");
                Assert.Equal(0, canceled);
                Ui.Click(form, "btnCancel");
                form.Close();
            }).OnMessageBox(box => questions.Add(box.Text), "No").OnMessageBox(box => questions.Add(box.Text), "Yes")
              .Run(() => progress.ShowDialog());

            Assert.Equal(3, value);
            Assert.Equal(1, canceled);
            Assert.Equal(new[] { "Security Properties", "Security Properties" }, questions);
        }

        /// <summary>
        /// One user's role is created before the dialog opens, so Add must reuse it. The other user
        /// has no role, so Add must create one with that user as its member.
        /// </summary>
        [Fact]
        public void AddCreatesAndAssignsARoleForANewUserAndReusesAnExistingRole()
        {
            string existing;
            using (AdministrativeFunctionsClient client = new AdministrativeFunctionsClient())
            {
                existing = client.AddRole("CORP\\asmith", "Anna Smith");
            }
            List<string> offered = null;

            new Ui().On<FrmSecurityProperties>(form =>
            {
                Ui.Click(form, "btnAdd");
                Ui.Select(form, "lsvRoles", "CORP\\jdoe");
                Ui.Check(form, "Write", true);
                Ui.Select(form, "lsvRoles", "CORP\\asmith");
                Ui.Check(form, "Publish", true);
                Ui.Click(form, "btnOK");
            }).On<FrmAddRoles>(form =>
            {
                offered = Ui.Get<ListView>(form, "lsvUsers").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                Ui.Select(form, "lsvUsers", "CORP\\jdoe", "CORP\\asmith");
                Ui.Click(form, "btnOK");
            }).Run(() => new SecurityProperties().Show("RLUS_Template", "Templates", "T1"));

            // The add dialog offers the two WKS01 accounts first, then the two CORP users, in this
            // order.
            Assert.Equal(new[] { "WKS01\\operator", "WKS01\\Administrators", "CORP\\jdoe", "CORP\\asmith" }, offered);
            // The existing role's id is kept, so no second role was created for that user.
            Assert.Equal(existing, RoleId("CORP\\asmith"));
            Assert.Equal("5b7e9d21-3c4f-4a6b-8e1d-2f3a4b5c6d71", (string)Store().Elements("role").Single(r => (string)r.Attribute("name") == "CORP\\jdoe").Element("member").Attribute("id"));
            // The Editors' Read is untouched. Each added role gets only the permission checked for
            // it.
            Assert.Equal(new[] { "Templates|T1|CORP\\Editors|Read", "Templates|T1|CORP\\asmith|Publish", "Templates|T1|CORP\\jdoe|Write" }, Grants());
        }

        [Fact]
        public void RemoveRevokesTheRemovedRolesGrantsOnApply()
        {
            new Ui().On<FrmSecurityProperties>(form =>
            {
                Ui.Select(form, "lsvRoles", "CORP\\Editors");
                Ui.Click(form, "btnRemove");
                // Removing the only role empties the list. OK then revokes that role's grants.
                Assert.Empty(Ui.Get<ListView>(form, "lsvRoles").Items);
                Ui.Click(form, "btnOK");
            }).Run(() => new SecurityProperties().Show("RLUS_Template", "Templates", "T1"));

            Assert.Empty(Grants());
        }

        /// <summary>
        /// The host object given to the constructor reaches the handler unchanged as e.Resources.
        /// The handler adds a third resource, Orgs|O1. With inheritance on and the question
        /// answered Yes, only the change (Write) goes to every resource. T1 keeps its Read, while
        /// T2 and O1 get Write alone.
        /// </summary>
        [Fact]
        public void ConfirmedInheritanceSendsTheChangeToEveryResourceAndTheHandlersChild()
        {
            object hostResources = new object();
            SecurityProperties securityProperties = new SecurityProperties(hostResources);
            object handedResources = null;
            securityProperties.BeforeApplyPermissions += (sender, e) =>
            {
                handedResources = e.Resources;
                e.ResourceTypes.Add("Organization");
                e.ResourceRoots.Add("Orgs");
                e.ResourceExtensions.Add("O1");
            };
            string question = null;

            new Ui().On<FrmSecurityProperties>(form =>
            {
                Ui.Select(form, "lsvRoles", "CORP\\Editors");
                Ui.Check(form, "Write", true);
                Ui.Click(form, "btnOK");
            }).OnMessageBox(box => question = box.Text, "Yes")
              .Run(() => securityProperties.Show("RLUS_Template", new List<string> { "Templates", "Templates" }, new List<string> { "T1", "T2" }, true));

            Assert.Equal("Inherit permissions", question);
            Assert.Same(hostResources, handedResources);
            Assert.Equal(new[]
            {
                "Orgs|O1|CORP\\Editors|Write", "Templates|T1|CORP\\Editors|Read", "Templates|T1|CORP\\Editors|Write", "Templates|T2|CORP\\Editors|Write",
            }, Grants());
        }
    }
}
