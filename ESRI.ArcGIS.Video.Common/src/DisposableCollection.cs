using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Video.Common
{
	/// <summary> Keeps track of a collection of objects. When the collection is disposed all of the objects are disposed of too.
	///			  The disposed can only be disposed of once, after that trying to add any object to it will throw an exception. </summary>
	public class DisposableCollection : IDisposable
	{

		#region Private Members

		/// <summary>
		/// Items are held weakly, so managing an object never keeps it alive; an entry whose object
		/// was collected has a null Target and is skipped on dispose.
		/// </summary>
		private List<WeakReference> disposableItems = new List<WeakReference>();
		private List<WeakReference> comItems = new List<WeakReference>();
		private bool disposed = false;

		#endregion Private Members

		#region Destructor

		/// <summary> Destructor. </summary>
		~DisposableCollection()
		{
			// The finalizer passes false, so it never disposes or releases items; it only marks
			// the collection disposed.
			Dispose(false);
		}

		#endregion Destructor

		#region Public Methods

		/// <summary> Tries to add an item to the disposable manager. </summary>
		/// <typeparam name="TItem"> Item to add. </typeparam>
		/// <param name="item"> The item. </param>
		/// <returns> Whether or not it was added. </returns>
		public bool TryManage<TItem>(TItem item) where TItem : class
		{
			bool addedResult = false;

			if (item != null)
			{
				// The IDisposable test comes first, so a COM object that also implements
				// IDisposable is disposed, not released.
				if (item is IDisposable)
				{
					disposableItems.Add(new WeakReference(item));
					addedResult = true;
				}
				else if (Marshal.IsComObject(item))
				{
					comItems.Add(new WeakReference(item));
					addedResult = true;
				}
			}

			return addedResult;
		}

		/// <summary> Adds an item to the disposable manager. </summary>
		/// <typeparam name="TItem"> The item to add. </typeparam>
		/// <param name="item"> The item. </param>
		/// <returns> The item that was added. </returns>
		public TItem Manage<TItem>(TItem item) where TItem : class
		{
			if (!TryManage(item))
			{
				string message = string.Format("Object of type {0} is not IDisposable or a COM object.", item.GetType().Name);
				throw new ArgumentException(message, "item");
			}

			return item;
		}

		/// <summary> Tries to remove an item from the disposable manager. </summary>
		/// <typeparam name="TItem"> Item to remove. </typeparam>
		/// <param name="item"> The item. </param>
		/// <returns> Whether or not it was removed. </returns>
		public bool TryUnmanage<TItem>(TItem item) where TItem : class
		{
			bool unmanagedResult = false;

			if (item != null)
			{
				try
				{
					this.Unmanage(item);
					unmanagedResult = true;
				}
				catch (ArgumentException)
				{
					unmanagedResult = false;
				}

			}

			return unmanagedResult;
		}

		/// <summary> Unmanages an object. </summary>
		/// <param name="item"> The item. </param>
		/// <typeparam name="TItem"> The type of item. </typeparam>
		/// <returns> </returns>
		public DisposableCollection Unmanage<TItem>(TItem item) where TItem : class
		{
			if (item == null)
			{
				throw new NullReferenceException("Item is null.");
			}

			bool removedItem = false;
			if (item is IDisposable)
			{
				// The matches are copied with ToList before removal so the list is not changed
				// while it is enumerated. Every entry for an item added more than once is removed.
				List<WeakReference> refs = disposableItems.Where(r => ReferenceEquals(r.Target, item)).ToList();
				foreach (WeakReference rf in refs)
				{
					removedItem |= disposableItems.Remove(rf);
				}
			}
			else if (Marshal.IsComObject(item))
			{
				List<WeakReference> refs = comItems.Where(r => ReferenceEquals(r.Target, item)).ToList();
				foreach (WeakReference rf in refs)
				{
					removedItem |= comItems.Remove(rf);
				}
			}
			else
			{
				string message = string.Format("Object of type {0} is not IDisposable or a COM object.", item.GetType().Name);
				throw new ArgumentException(message, "item");
			}

			// An item of a valid kind that is not tracked also throws ArgumentException, which
			// TryUnmanage reports as false.
			if (removedItem == false)
			{
				throw new ArgumentException("Item is not being managed. Item=" + item.ToString());
			}

			return this;
		}

		/// <summary> Disposes all of the items in the disposable manager. </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary> Core dispose method. </summary>
		/// <param name="disposing"> Whether or not a dispose is called on it. </param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Get rid of managed resources.
					if (disposableItems != null)
					{
						// OfType drops entries whose Target is null, so items already collected
						// are skipped.
						foreach (IDisposable di in disposableItems.Select(r => r.Target).OfType<IDisposable>())
						{
							di.Dispose();
						}
						// After this the list is null, so a later Manage or TryManage throws
						// instead of adding.
						disposableItems = null;
					}

					if (comItems != null)
					{
						var torelease = comItems.Select(r => r.Target).Where(r => r != null);
						foreach (var item in torelease)
						{
							// FinalReleaseComObject drops the wrapper's reference count to zero
							// however many times the object was managed.
							Marshal.FinalReleaseComObject(item);
						}
						comItems = null;
					}
				}

			}
			disposed = true;
		}

		/// <summary> Closes the DisposableManager - same as dispose. </summary>
		public void Close()
		{
			Dispose();
		}

		#endregion Public Methods
	}
}
