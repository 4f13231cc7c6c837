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
            // Each item is taken as ICloneable and turned into text with ToString, giving one
            // string per item in list order.
            foreach(ICloneable c in lvic)
            {
                items.Add(c.ToString());
            }
            return items;
        }
    }
}
