/*
 * Resolves named locator transforms from a serialized list on a LocatorFinder attached to a target
 * object. The static Find returns the target's own transform when no name is given, no
 * LocatorFinder exists or, unless strict is set, the name is not found. A null target gets a
 * shared dummy transform instead. A name ending in "_*" picks one member of a numbered group by
 * order. Any other name tries an exact match first, then a case-insensitive match with or without
 * a "__" prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using System.Text.RegularExpressions;

namespace Garvaren.Character
{
    [ExecuteAlways]
    public class LocatorFinder : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> _locators;

        /// <summary>
        /// Created on first use and kept across scene loads, so a null target still yields a usable
        /// Transform.
        /// </summary>
        private static Transform _dummy;
        
        private static Transform GetDummyLocator()
        {
            if( _dummy == null ) 
            {
                _dummy = new GameObject("##### LocatorFinder dummy #####").transform;
                GameObject.DontDestroyOnLoad(_dummy.gameObject);
            }
            return _dummy;
        }

        public const string HIT_LOCATOR_NAME = "__HIT";

        /// <summary>
        /// Removing only the last character leaves the underscore in head, so "ARM_*" matches
        /// "ARM_0" and "ARM_12". Members are sorted by their number, and order wraps with
        /// Mathf.Repeat: for numbers 0, 1, 12, order 4 gives index 1 (ARM_1). Two names with the
        /// same number, such as ARM_1 and ARM_01, make Add throw ArgumentException, which Find
        /// handles like a missing name.
        /// </summary>
        private Transform FindGroupLocator(string name, int order)
        {
            SortedDictionary<int, Transform> groups = new SortedDictionary<int, Transform>();

            string head = name.Substring(0, name.Length-1);
            foreach( var locator in _locators )
            {
                if( Regex.IsMatch(locator.gameObject.name, "^"+head+"[0-9]+$") )
                {
                    try
                    {
                        int index = int.Parse(locator.gameObject.name.Substring(head.Length));
                        groups.Add(index, locator);
                    }
                    catch( System.FormatException )
                    {
                        ; // noop
                    }
                }
            }

            if( groups.Count == 0 ) throw new ArgumentException(string.Format("Invalid argument. Locator group name '{0}' not found.", name));

            int realOrder = (int)Mathf.Repeat(order, groups.Count);

            return groups.Values.ElementAt(realOrder);
        }

        private Transform FindSingleLocator(string name)
        {
            // The fallback lets "hit" find a locator named "__HIT", the form of HIT_LOCATOR_NAME.
            Transform locator = _locators.Where(x => x.gameObject.name==name).FirstOrDefault();
            if( locator == null )
            {
                string upperName = name.ToUpper();
                locator = _locators.Where(x => x.gameObject.name.ToUpper()==upperName || x.gameObject.name.ToUpper()=="__"+upperName).FirstOrDefault();
            }
            if( locator == null ) throw new ArgumentException(string.Format("Invalid argument. Locator name '{0}' not found.", name));

            return locator;
        }
        private Transform FindLocator(string name, int order = 0)
        {
            Transform locator;

            if( name.EndsWith("_*") ) 
                locator = FindGroupLocator(name, order);
            else 
                locator = FindSingleLocator(name);
            
            return locator;
        }

        /// <summary>
        /// 指定したオブジェクトからロケータを検索します。
        /// </summary>
        /// <param name="target">ロケータコンポーネントを持つターゲット</param>
        /// <param name="locatorName">見つけるロケータ名 ErrorあるいはNullなら targetを返す</param>
        /// <param name="strict">strictモードであれば、ロケータが見つからない場合に例外</param>
        public static Transform Find(GameObject target, string locatorName, bool strict = false, int order = 0)
        {   
            if( target == null ) return GetDummyLocator();          // 位置だけ知りたいとかグラフィック表示だけとかでは主はnullになることがある。
            if( string.IsNullOrEmpty(locatorName) ) return target.transform;    // locatorName未設定なら target そのものを返す

            LocatorFinder lf = target.GetComponent<LocatorFinder>();
            // Strict mode does not apply here: a target without LocatorFinder always returns its
            // own transform.
            if( lf == null ) return target.transform;

            try
            {
                return lf.FindLocator(locatorName, order);
            }
            catch( ArgumentException err )
            {
                if( strict ) throw err;
                return target.transform; // targetそのものを返す
            }
        }

        public static void Find(GameObject target, string locatorName, out Vector3 position, out Quaternion rotation, int order=0)
        {
            // Always non-strict, so a missing locator gives the target's pose, or the dummy's pose
            // for a null target.
            Transform loc = Find(target, locatorName, strict:false, order:order);
            position = loc.position; rotation = loc.rotation;
        }
    }
}
