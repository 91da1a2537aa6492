/*
 * A dictionary that fills itself on demand: ContainsKey, TryGetValue, Contains, Add and the
 * indexer's getter first ask the subclass to fetch the key through AddValuesFromService, at most
 * once per key. Keys already stored or already searched are not requested again, so a key the
 * service lacked stays missing without a second call. The connection is resolved lazily on first
 * use, and its context service is started then. Removing and copying throw NotSupportedException,
 * and Clear resets both the values and the searched keys, so later lookups fetch again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Interface;

namespace CALVAREN.Common.Context.Structure
{
    public abstract class CachedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Keys already asked of the service are kept here even when the service returned nothing
        /// for them, so a missing key costs one call only; List.Contains is a linear scan.
        /// </summary>
        private readonly List<TKey> _searchedKeys = new List<TKey>();
        // Like the server's own service object, each dictionary has its own connection, with its
        // service clients started.
        private readonly Lazy<IConnection> _serviceCaller = new Lazy<IConnection>(() =>
        {
            // Resolving and starting happen only when ServiceCaller is first read, so a dictionary
            // that never loads anything opens no connection.
            var connection = ServiceLocator.Resolve<IConnection>();
            connection.StartContextService();
            return connection;
        });

        protected CachedDictionary()
        {
        }

        protected CachedDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The cast needs an actual Dictionary<TKey, TValue>; any other IDictionary
            // implementation throws InvalidCastException here.
            Dictionary = (Dictionary<TKey, TValue>)dictionary;
        }

        public Dictionary<TKey, TValue> Dictionary
        {
            // Callers outside the hierarchy can replace the store but not read it, so their reads
            // go through the members that load first.
            protected get { return _dictionary; }
            set { _dictionary = value; }
        }

        protected List<TKey> SearchedKeys
        {
            get { return _searchedKeys; }
        }

        protected IConnection ServiceCaller
        {
            get { return _serviceCaller.Value; }
        }

        private bool KeyNotLoaded(TKey key)
        {
            // Example: key 5 already stored gives false, and key 7 searched earlier with nothing
            // returned also gives false; only a key that is neither stored nor searched is
            // fetched.
            return !Dictionary.ContainsKey(key) && !SearchedKeys.Contains(key);
        }

        protected abstract void AddValuesFromService(TKey key);

        protected virtual void BringAttributeValueFromDb(TKey key)
        {
            if (KeyNotLoaded(key))
            {
                AddValuesFromService(key);
                // The key is marked only after AddValuesFromService returns, so if the fetch
                // throws, the next lookup of that key tries again.
                SearchedKeys.Add(key);
            }
        }

        // IDictionary

        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            BringAttributeValueFromDb(item.Key);
            return Dictionary.Contains(item);
        }

        public virtual bool ContainsKey(TKey key)
        {
            BringAttributeValueFromDb(key);
            return Dictionary.ContainsKey(key);
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            BringAttributeValueFromDb(key);
            return Dictionary.TryGetValue(key, out value);
        }

        public virtual TValue this[TKey key] 
        {
            get
            {
                BringAttributeValueFromDb(key);
                // A key the service has no value for still throws KeyNotFoundException here, as
                // Dictionary does; TryGetValue avoids that.
                return Dictionary[key];
            }
            set
            {
                // Setting neither fetches nor marks the key, but a later read finds it stored and
                // so does not fetch it.
                Dictionary[key] = value;
            }
        }

        public virtual void Clear()
        {
            Dictionary.Clear();
            // Clearing the searched keys as well makes every key fetchable again after a clear.
            SearchedKeys.Clear();
        }

        public virtual void Add(TKey key, TValue value)
        {
            // Fetching first means Add throws ArgumentException when the service already supplied
            // a value for this key.
            BringAttributeValueFromDb(key);
            Dictionary.Add(key, value);
        }

        public int Count
        {
            // Count, Keys, Values and enumeration cover only what has been loaded so far; none of
            // them triggers a fetch.
            get { return Dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public virtual ICollection<TKey> Keys
        {
            get { return Dictionary.Keys; }
        }

        public virtual ICollection<TValue> Values
        {
            get { return Dictionary.Values; }
        }

        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(TKey key)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }
    }
}
