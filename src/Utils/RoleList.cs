/*
 * Holds strings that are their own keys, so lookup is by the string itself and adding one twice
 * throws.
 */
using System;
using System.Collections.ObjectModel;

namespace MinoTia.Security.ResourceSecurityProperties.Utils
{
    class RoleList : KeyedCollection<String, String>
    {
        #region KeyedCollection implementation

        protected override String GetKeyForItem(String item)
        {
            return item;
        }

        #endregion
    }
}
