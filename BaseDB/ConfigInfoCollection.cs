/*
 * A typed list of ConfigInfo built on CollectionBase: adds, inserts, lookups and removals go
 * through the base class's untyped List, and items are cast back to ConfigInfo when read. The
 * nested enumerator wraps the base enumerator, so foreach over the collection yields ConfigInfo
 * directly.
 */
using System;
using Common;

namespace BaseDB
{
    [Serializable]
    public class ConfigInfoCollection : System.Collections.CollectionBase
    {
        public ConfigInfoCollection() { }

        /// <summary>
        /// Adds each item of value in the same order, using AddRange.
        /// </summary>
        public ConfigInfoCollection(ConfigInfoCollection value)
        {
            AddRange(value);
        }

        public ConfigInfoCollection(ConfigInfo[] value)
        {
            AddRange(value);
        }

        /// <summary>
        /// This indexer is read-only, so items are replaced by removing and inserting. An index
        /// outside 0 to Count-1 throws from the base list.
        /// </summary>
        public ConfigInfo this[int index]
        {
            get { return (ConfigInfo)List[index]; }
        }

        /// <summary>
        /// Returns the index the item was stored at, which equals Count before the call.
        /// </summary>
        public int Add(ConfigInfo value)
        {
            return (List.Add(value));
        }

        public void AddRange(ConfigInfo[] value)
        {
            // A null array fails at value.Length before any item is added.
            for (int i = 0; i < value.Length; i++)
            {
                Add(value[i]);
            }
        }

        public void AddRange(ConfigInfoCollection value)
        {
            for (int i = 0; i < value.Count; i++)
            {
                // Items are read through the other collection's untyped List and cast back before
                // being added.
                Add((ConfigInfo)value.List[i]);
            }
        }

        public bool Contains(ConfigInfo value)
        {
            return (List.Contains(value));
        }

        public void CopyTo(ConfigInfo[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(ConfigInfo value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, ConfigInfo value)
        {
            List.Insert(index, value);
        }

        public void Remove(ConfigInfo value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// The new modifier hides CollectionBase.GetEnumerator, so foreach picks this typed
        /// enumerator.
        /// </summary>
        public new ConfigInfoCollectionEnumerator GetEnumerator()
        {
            return new ConfigInfoCollectionEnumerator(this);
        }

        public class ConfigInfoCollectionEnumerator : System.Collections.IEnumerator
        {
            private System.Collections.IEnumerator _enumerator;

            public ConfigInfoCollectionEnumerator(ConfigInfoCollection mappings)
            {
                // The IEnumerable cast reaches the base enumerator. Calling
                // mappings.GetEnumerator() directly would return another wrapper and recurse.
                _enumerator = ((System.Collections.IEnumerable)(mappings)).GetEnumerator();
            }

            public ConfigInfo Current
            {
                // This casts whatever the base enumerator holds, so it has the same rules about
                // when Current may be read.
                get { return ((ConfigInfo)(_enumerator.Current)); }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return (_enumerator.Current); }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            void System.Collections.IEnumerator.Reset()
            {
                _enumerator.Reset();
            }
        }
    }
}
