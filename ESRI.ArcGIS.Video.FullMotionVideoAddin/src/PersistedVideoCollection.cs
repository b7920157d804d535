/*
 * Stores PersistedVideo entries in an array that grows on demand, with counter marking how many
 * leading slots are filled. Add appends at counter, Remove strips matching references, and
 * TablesEnumerator walks slots 0 to counter-1 through the indexer. The XmlInclude attribute names
 * PersistedVideo for the XmlSerializer.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Linq;
using System;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
    [Serializable]
    [XmlInclude(typeof(PersistedVideo))]
    public class PersistedVideoCollection : IEnumerable
    {
        #region Public Methods
        public IEnumerator GetEnumerator()
        {
            return new TablesEnumerator(this);
        }
        #endregion

        #region Constructor
        public PersistedVideoCollection()
        {
            videosArray = new PersistedVideo[10];
        }
        public PersistedVideoCollection(int length)
        {
            videosArray = new PersistedVideo[length];
        }
        #endregion

        #region Adding and Removing
        /// <summary>
        /// Throws InvalidCastException if table is not a PersistedVideo.
        /// </summary>
        public void Add(object table)
        {
            // When every slot is full the array grows to counter*2+1, so 10 slots become 21, and a
            // collection built with length 0 gets 1 slot.
            if (counter >= videosArray.Length)
            {
                Array.Resize(ref videosArray, counter * 2 + 1);
            }
            videosArray[counter++] = (PersistedVideo)table;
        }

        public void Remove(object table)
        {
            // Matches are compared by reference, since PersistedVideo defines no equality of its
            // own.
            counter -= videosArray.Take(counter).Count(val => val == (PersistedVideo)table);
            // Rebuilding the array shrinks it by the number of matches, so the filled entries
            // close up behind counter.
            videosArray = videosArray.Where(val => val != (PersistedVideo)table).ToArray();
        }

        public PersistedVideo this[int index]
        {
            get
            {
                // The check is against the array length, not counter, so unfilled slots read back
                // as null.
                if (index < 0 || index >= videosArray.Length)
                {
                    throw new Exception("Index is Incorrect");
                }

                return videosArray[index];
            }
            set
            {
                // There is no range check here, so a bad index throws the array's
                // IndexOutOfRangeException.
                videosArray[index] = value;
            }
        }
        #endregion

        #region Enumerator
        public class TablesEnumerator : IEnumerator
        {
            private PersistedVideoCollection videosCol;
            private int index;

            #region Constructor
            public TablesEnumerator(PersistedVideoCollection vCol)
            {
                videosCol = vCol;
                // Starts before the first slot, so the first MoveNext lands on index 0.
                index = -1;
            }
            #endregion
            
            #region Public Methods
            public bool MoveNext()
            {
                index++;
                // Stops at the number of added entries, so unfilled slots are not visited.
                if (index >= videosCol.counter)
                {
                    return false;
                }
                return true;
            }

            public void Reset()
            {
                index = -1;
            }

            public object Current
            {
                get { return videosCol[index]; }
            }
            #endregion
        }
        #endregion 
        private PersistedVideo[] videosArray;
        private int counter;

        /// <summary>
        /// Reports counter, which Add and Remove change.
        /// </summary>
        public int GetNumEntries()
        {
            return counter;
        }
    }
}
