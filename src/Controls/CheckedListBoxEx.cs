/*
 * Extends the checked list box so its items, expected to be DefinitionBaseItem objects, can be
 * looked up by Id, and keeps a component container that Dispose releases.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MinoTia.Security.ResourceSecurityProperties.Controls
{
    public class CheckedListBoxEx : CheckedListBox
    {
        private System.ComponentModel.IContainer components;

        public CheckedListBoxEx()
            : base()
        {
            InitializeComponent();
        }

        public CheckedListBoxEx(System.ComponentModel.IContainer container)
        {
            // Registering with the supplied container lets that container dispose this control
            // along with itself.
            container.Add(this);
            InitializeComponent();
        }

        public DefinitionBaseItem GetDefinition(string Id)
        {
            // Scans in list order and returns the first item whose Id matches ignoring case under
            // the invariant culture, so "Read" finds "READ"; with no match the result is null.
            for (int i = 0; i < this.Items.Count; i++)
            {
                DefinitionBaseItem dbi = this.Items[i] as DefinitionBaseItem;
                if (dbi.Id.Equals(Id, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dbi;
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
