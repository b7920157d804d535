using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// An item of a list whose rows the user can check or uncheck.
    /// </summary>
    public class CheckedListItem<T> : AbstractNotifyPropertyChanged
    {
        private T item;
        private bool isChecked;

        public CheckedListItem()
        {
        }

        /// <summary>
        /// Sets the fields directly, so constructing an item raises no change notifications.
        /// </summary>
        public CheckedListItem(T item, bool isChecked)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        public T Item
        {
            get { return item; }
            set
            {
                item = value;
                OnPropertyChanged("Item");
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Raised on every set, even when the value is unchanged.
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
