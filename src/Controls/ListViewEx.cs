/*
 * A ListView that shows policy definitions (roles, tasks and operations), keying each item by the
 * definition's Id text and keeping the definition itself in the item's Tag. AddDefinition and
 * RemoveDefinition work through that key, so one Id appears at most once, while the three list
 * properties read definitions back out of the Tags through GetItems. The constructor must run
 * InitializeComponent before filling imlSmall, since that is where the image list is created.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using MinoTia.Security.ResourceSecurityProperties.Utils;
using MinoTia.Security.ResourceSecurityProperties.Properties;

namespace MinoTia.Security.ResourceSecurityProperties.Controls
{
    public class ListViewEx : ListView
    {
        private ImageList imlSmall;
        private IContainer components;

        public ListViewEx() : base()
        {
            InitializeComponent();
            // Image keys are the DefinitionType names, which AddDefinition uses to pick an icon;
            // the icons are loaded at 16x16 to match the image list, which keeps its own copies.
            using (System.Drawing.Icon role = new System.Drawing.Icon(Resources.Role, 16, 16))
                imlSmall.Images.Add(DefinitionType.Role.ToString(), role);
            using (System.Drawing.Icon task = new System.Drawing.Icon(Resources.Task, 16, 16))
                imlSmall.Images.Add(DefinitionType.Task.ToString(), task);
            using (System.Drawing.Icon operation = new System.Drawing.Icon(Resources.Operation, 16, 16))
                imlSmall.Images.Add(DefinitionType.Operation.ToString(), operation);
            this.SmallImageList = imlSmall;
        }

        public List<DefinitionBase> Definitions
        {
            get
            {
                return GetItems(this.Items);
            }
        }

        public List<DefinitionBase> CheckedDefinitions
        {
            get
            {
                return GetItems(this.CheckedItems);
            }
        }

        public List<DefinitionBase> SelectedDefinitions
        {
            get
            {
                return GetItems(this.SelectedItems);
            }
        }

        /// <summary>
        /// Returns the new item, or null when an item with the same Id key already exists, leaving
        /// the list unchanged. The image key follows the runtime type; a definition that is none of
        /// Role, Task or Operation gets an empty key, which matches none of the three icons added
        /// in the constructor. def must not be null, since its Id is read first.
        /// </summary>
        public ListViewItem AddDefinition(DefinitionBase def)
        {
            if (!this.Items.ContainsKey(def.Id.ToString()))
            {
                ListViewItem item = this.Items.Add(def.Id.ToString(), def.Name, def is Role ? DefinitionType.Role.ToString() : def is Task ? DefinitionType.Task.ToString() : def is Operation ? DefinitionType.Operation.ToString() : string.Empty);
                item.Tag = def;
                return item;
            }
            return null;
        }
        /// <summary>
        /// Adds in array order; duplicates are skipped silently because the null result of
        /// AddDefinition is ignored.
        /// </summary>
        public void AddDefinitions(DefinitionBase[] defs)
        {
            foreach (DefinitionBase def in defs)
            {
                this.AddDefinition(def);
            }
        }

        public void RemoveDefinition(DefinitionBase def)
        {
            this.Items.RemoveByKey(def.Id.ToString());
        }

        public void RemoveDefinitions(DefinitionBase[] defs)
        {
            foreach (DefinitionBase def in defs)
            {
                this.RemoveDefinition(def);
            }
        }

        /// <summary>
        /// Collects the Tag of each item in collection order and skips items whose Tag is not a
        /// DefinitionBase, so the result can be shorter than the item count.
        /// </summary>
        private static List<DefinitionBase> GetItems(System.Collections.IEnumerable collection)
        {
            List<DefinitionBase> definitions = new List<DefinitionBase>();

            foreach (ListViewItem item in collection)
            {
                if (item.Tag is DefinitionBase)
                {
                    definitions.Add(item.Tag as DefinitionBase);
                }
            }

            return definitions;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imlSmall = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imlSmall
            // 
            this.imlSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imlSmall.ImageSize = new System.Drawing.Size(16, 16);
            this.imlSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.ResumeLayout(false);

        }
    }
}
