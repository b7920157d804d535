using System;
using System.ComponentModel;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
	public abstract class AbstractNotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// object.Equals compares value types by value after boxing and reference types through
		/// their Equals override. For example, 3 to 3 raises nothing.
		/// </summary>
		protected void OnPropertyChanged<T>(string propertyName, T oldValue, T newValue)
		{
			// Equal values, including two nulls, raise no event.
			if (object.Equals(oldValue, newValue)) {
				return;
			}
			if (this.PropertyChanged != null) {
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				this.PropertyChanged(this, e);
			}
		}
	}
}
