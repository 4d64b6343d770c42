/*
 * Stores a generic ScriptableObject's records as a serialized list and rebuilds an id-keyed
 * dictionary from that list each time Unity enables the asset. Find and Dict depend on that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
    public class MasterData<T> : ScriptableObject, IMasterData where T : IMasterDataParam
    {
        [SerializeField]
        private List<T> _list = new List<T>();
        private Dictionary<string, T> _dict;

        public IReadOnlyList<T> List => _list;

        public IReadOnlyDictionary<string, T> Dict => _dict;

        public int Count => _list.Count;

        private void InitDictionary()
        {
            _dict = new Dictionary<string, T>();
            // If two records share an Id, the first one in list order is kept in the dictionary
            // and later ones are skipped. List and Count still include every record.
            foreach (var param in _list)
            {
                try
                {
                    _dict.Add(param.Id, param);
                }
                catch (ArgumentException)
                {
                    // 既に登録済み
                }
            }
            // Runs after the dictionary is complete, so overrides can read Dict and call Find.
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }

        public void OnEnable()
        {
            InitDictionary();
        }

        /// <summary>
        /// An unknown id throws IdNotFoundException naming the id and T's full type name, rather
        /// than returning a default value.
        /// </summary>
        public virtual T Find(string id)
        {
            if (!_dict.ContainsKey(id))
            {
                throw new IdNotFoundException(string.Format("Invalid Id. id='{0}' master='{1}'", id, typeof(T).FullName));
            }
            return _dict[id];
        }
    }
}
