/*
 * Copies a DefinitionBase into a list item that adds a three-state checked flag and reports
 * changes to it through PropertyChanged.
 */
namespace MinoTia.Security.ResourceSecurityProperties.Controls
{
    using System;
    using System.Runtime.CompilerServices;
    using MinoTia.Security.Authorization.PolicyAdministrationPoint;
    using System.ComponentModel;

    public class DefinitionBaseItem : DefinitionBase, INotifyPropertyChanged
    {
        private Nullable<Boolean> isChecked;
        public Nullable<Boolean> IsChecked
        {
            get { return isChecked; }
            // Raises the notification on every assignment, even when the new value equals the old
            // one.
            set
            {
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public DefinitionBaseItem(DefinitionBase dbi)
        {
            // Starts as false rather than null; no handler can be attached yet, so this first
            // notification reaches no one.
            IsChecked = false;
            // Copies Description, ExtensionData, Id and Name from the source item.
            this.Description = dbi.Description;
            this.ExtensionData = dbi.ExtensionData;
            this.Id = dbi.Id;
            this.Name = dbi.Name;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
