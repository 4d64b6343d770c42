/*
 * Stores a serialized list of entries and, in OnEnable, indexes them by Id in a dictionary that
 * Find and Dict read; Find throws IdNotFoundException for an unknown id. Subclasses can override
 * OnInitialized, which runs after indexing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Garvaren.Master
{
    public class MasterData<T> : ScriptableObject, IMasterData
        where T : IMasterDataParam
    {
        [SerializeField]
        private List<T> _list = new List<T>();
        private Dictionary<string, T> _dict;

        public IReadOnlyList<T> List
        {
            get
            {
                return _list;
            }
        }

        public IReadOnlyDictionary<string, T> Dict
        {
            get
            {
                return _dict;
            }
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        private void InitDictionary()
        {
            _dict = new Dictionary<string, T>();
            foreach (var one in _list)
            {
                try
                {
                    // A duplicate id makes Add throw ArgumentException, caught here, so the first
                    // entry with an id wins and Count can exceed Dict.Count; a null Id throws
                    // ArgumentNullException, also caught as a subclass.
                    _dict.Add(one.Id, one);
                }
                catch (ArgumentException)
                {
                    // ignore
                }
            }
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }

        public void OnEnable()
        {
            InitDictionary();
        }

        public virtual T Find(string id)
        {
            T ret;
            if (_dict.ContainsKey(id) == false)
            {
                throw new IdNotFoundException(string.Format("Invalid Id. id='{0}' master='{1}'", id, typeof(T).FullName));
            }
            ret = _dict[id];
            return ret;
        }
    }
}
