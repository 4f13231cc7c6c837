/*
 * Checks three list controls, each created and disposed inside a using block. ListViewEx keeps one
 * item per definition Id, with an image key for its kind, and keeps Definitions and Items in step.
 * SecListViewEx marks the allow or deny column of each item. CheckedListBoxEx looks up definitions
 * by Id.
 */
using System.Windows.Forms;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Controls;
using MinoTia.Security.ResourceSecurityProperties.Utils;
using Xunit;

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void ListViewExKeysItemsByIdWithTheIconOfTheirKind()
        {
            using (ListViewEx list = new ListViewEx())
            {
                // The image list holds three images, one for each key that AddDefinition gives
                // out: Role, Task and Operation.
                Assert.Equal(3, list.SmallImageList.Images.Count);
                Assert.Equal("Role", list.AddDefinition(new Role("1", "role", "")).ImageKey);
                Assert.Equal("Task", list.AddDefinition(new Task { Id = "2", Name = "task" }).ImageKey);
                Assert.Equal("Operation", list.AddDefinition(new Operation { Id = "3", Name = "operation" }).ImageKey);
                // The Id "3" is already present, so AddDefinition returns null and adds nothing.
                // The later assertions still show "operation", not "again".
                Assert.Null(list.AddDefinition(new Operation { Id = "3", Name = "again" }));

                // Removal is matched by Id, since the Task passed here has no Name.
                list.RemoveDefinition(new Task { Id = "2" });
                Assert.Equal(new[] { "role", "operation" }, list.Definitions.ConvertAll(d => d.Name));
                // The item texts follow the same order as Definitions after the removal.
                Assert.Equal(new[] { "role", "operation" }, ListViewItemCollectionConverter.ToList(list.Items));
            }
        }

        [Fact]
        public void SecListViewExMarksTheAllowCellForAnAllowAndTheDenyCellForADeny()
        {
            using (SecListViewEx list = new SecListViewEx())
            {
                ListViewItem allow = list.AddDefinition(new Operation { Id = "1", Name = "Read" }, true);
                ListViewItem deny = list.AddDefinition(new Operation { Id = "2", Name = "Write" }, false);

                // Column 1 is the allow cell and column 2 the deny cell. Each item gets its "X" in
                // exactly one of them.
                Assert.Equal("X", allow.SubItems[1].Text);
                Assert.NotEqual("X", allow.SubItems[2].Text);
                Assert.NotEqual("X", deny.SubItems[1].Text);
                Assert.Equal("X", deny.SubItems[2].Text);
            }
        }

        [Fact]
        public void CheckedListBoxExFindsTheFirstDefinitionIgnoringCase()
        {
            using (CheckedListBoxEx list = new CheckedListBoxEx())
            {
                DefinitionBaseItem first = new DefinitionBaseItem(new Operation { Id = "abc", Name = "first" });
                list.Items.Add(first);
                list.Items.Add(new DefinitionBaseItem(new Operation { Id = "ABC", Name = "second" }));

                // Both "abc" and "ABC" match "aBc" when case is ignored, and the item added first
                // wins.
                Assert.Same(first, list.GetDefinition("aBc"));
                Assert.Null(list.GetDefinition("none"));
            }
        }
    }
}
