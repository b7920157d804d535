using System;
using System.Diagnostics;
using System.ComponentModel;

namespace ESRI.ArcGIS.Video.Base.Model
{
	public abstract class AbstractNotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Calls to this are compiled away unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG"), DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			_ = TypeDescriptor.GetProperties(this)[propertyName];
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void OnPropertyChanged<T>(string propertyName, T oldValue, T newValue)
		{
			// Equal values, including two nulls, raise no event, so screens only hear of real
			// changes.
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
