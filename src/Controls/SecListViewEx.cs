using MinoTia.Security.Authorization.PolicyAdministrationPoint;
using System.Windows.Forms;
using System.Drawing;

namespace MinoTia.Security.ResourceSecurityProperties.Controls
{
    /// <summary>
    /// Implements a secure list view adapted for resource security tab
    /// </summary>
    public class SecListViewEx : ListViewEx
    {
        #region Constructor and properties
        /// <summary>
        /// Initializes a new instance of the SecListViewEx
        /// </summary>
        public SecListViewEx()
        {
            // Owner drawing is switched on, so OnDrawItem and OnDrawSubItem below paint the rows.
            View = View.Details;
            OwnerDraw = true;
            Columns.Clear();
            // Column order fixes sub-item order: content first, then the allow and deny cells
            // added in AddDefinition.
            Columns.Add("Content", 200);
            Columns.Add("Allow", 20);
            Columns.Add("Deny", 20);
            // Checkboxes are turned off on the base control, and the property below hides them
            // from the designer and always reports false.
            base.CheckBoxes = false;
        }

        /// <summary>
        /// Checkboxes are unavailable in this list
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new bool CheckBoxes { get { return false; } }

        #endregion

        #region AddDefinition
        /// <summary>
        /// Adds a definition to this list
        /// </summary>
        /// <param name="def">The definition to add</param>
        /// <param name="allow">True when the policy is allow, false when is a deny</param>
        /// <returns>The resulting ListViewItem</returns>
        public ListViewItem AddDefinition(DefinitionBase def, bool allow)
        {
            // The base may return null; only then are no allow and deny cells added.
            ListViewItem item = base.AddDefinition(def);
            if (item != null)
            {
                // Two sub-items fill the Allow and Deny columns; the "X" goes in the Allow cell for
                // an allow and in the Deny cell for a deny, and OnDrawSubItem picks it out.
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, allow ? "X" : "Y"));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, allow ? "Y" : "X"));
            }
       
            return item;
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // A 2-pixel black border is drawn around every cell before the base drawing runs.
            using (Pen border = new Pen(Color.Black, 2))
                e.Graphics.DrawRectangle(border, e.SubItem.Bounds);
            if (e.SubItem.Text == "X")
            {
                e.Graphics.DrawRectangle(Pens.AliceBlue, e.Bounds);
            }

            base.OnDrawSubItem(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            
            e.DrawBackground();
            e.DrawText();
            if (e.Item.SubItems == null || e.Item.SubItems.Count == 0)
                System.Windows.Forms.MessageBox.Show("xxx");
        }
        #endregion

    }
}
