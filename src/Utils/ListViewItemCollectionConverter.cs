using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MinoTia.Security.ResourceSecurityProperties.Utils
{
    /// <summary>
    /// Converts from a ListViewItemCollection collection type to a List of strings
    /// </summary>
    public static class ListViewItemCollectionConverter
    {
        public static List<string> ToList(ListView.ListViewItemCollection lvic)
        {
            List<string> items=new List<string>();
            // Each item gives its text, one string per item in list order.
            foreach(ListViewItem c in lvic)
            {
                items.Add(c.Text);
            }
            return items;
        }
    }
}
