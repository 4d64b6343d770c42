/*
 * Manages the mount model and the mounted weapon under one vehicle mount point. RefreshMountModel
 * builds a prefab name from the serialized type and locale. If no child has that name, it removes
 * the old mount children, then loads and parents the prefab, yielding until loading finishes.
 * Children named with the "mount" prefix are treated as the model and all others as the weapon.
 * EquipWeapon relies on this split to replace the weapon and record it for GetWeapon.
 */
using System;
using Pritavex.Library;
using UnityEngine;

namespace Pritavex.Character
{
    [DisallowMultipleComponent]
    public class VehicleMountBehavior : MonoBehaviour
    {
        public enum Type
        {
            CANNON,
            MACHINEGUN,
            SE,
        }

        private enum Locale
        {
            COMMON,
            TOP,
            SIDE,
        }

        [SerializeField]
        private Type _type;

        [SerializeField]
        private Locale _locale;

        [NonSerialized]
        private VehicleWeaponBehavior _weapon;

        //--------------------------------------------------------------------------------

        public VehicleWeaponBehavior GetWeapon()
        {
            return _weapon;
        }

        //--------------------------------------------------------------------------------

        public System.Collections.IEnumerator RefreshMountModel()
        {
            // Because this is an iterator, an out-of-range _type or _locale throws
            // NotImplementedException only when the caller first advances it, not at the call.
            string suffix;
            switch (_type)
            {
                case Type.CANNON:
                    suffix = "_c";
                    break;
                case Type.MACHINEGUN:
                    suffix = "_m";
                    break;
                case Type.SE:
                    suffix = "_s";
                    break;
                default:
                    throw new NotImplementedException();
            }

            string locale;
            switch (_locale)
            {
                case Locale.COMMON:
                    locale = "";
                    break;
                case Locale.TOP:
                    locale = "_top";
                    break;
                case Locale.SIDE:
                    locale = "_side";
                    break;
                default:
                    throw new NotImplementedException();
            }

            // Gives names such as "mount_m_side" for MACHINEGUN on SIDE, or "mount_c" for CANNON
            // with COMMON.
            string objName = $"mount{suffix}{locale}";

            // If a child already has the wanted name, the current model stays and nothing is
            // loaded.
            if (transform.Find(objName) == null)
            {
                RemoveMountModel();
                AssetUtils bundle = AssetUtils.LoadAsset<GameObject>(objName, (prefab) =>
                {
                    GameObject newObj = UnityEngine.Object.Instantiate(prefab);
                    // Naming the instance objName lets the Find above recognise it on the next
                    // refresh. Its "mount" prefix marks it as the model for RemoveMountModel and
                    // EquipWeapon.
                    newObj.name = objName;
                    newObj.transform.SetParent(transform, false);
                    Utils.SetLayer(newObj.transform, gameObject.layer,
                        LayerMask.NameToLayer("CameraOverlapCollision"));
                }, false, true);

                yield return bundle.WaitLoading();
            }
        }

        public void RemoveMountModel()
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject.name.StartsWith("mount"))
                {
                    // Destroy is deferred to the end of the frame, so destroying children inside
                    // this loop doesn't disturb the iteration.
                    GameObject.Destroy(child.gameObject);
                }
            }
        }

        public void EquipWeapon(VehicleWeaponBehavior newWeapon)
        {
            foreach (Transform child in transform)
            {
                // Every child without the "mount" prefix counts as a weapon, so the previous
                // weapon and any other such child are destroyed.
                if (!child.gameObject.name.StartsWith("mount"))
                {
                    GameObject.Destroy(child.gameObject);
                    _weapon = null;
                }
            }

            if (newWeapon != null)
            {
                // The local transform is reset so the weapon sits exactly at the mount point.
                newWeapon.transform.parent = transform;
                newWeapon.transform.localPosition = Vector3.zero;
                newWeapon.transform.localRotation = Quaternion.identity;
                newWeapon.transform.localScale = Vector3.one;
                // Renamed to its item id. As long as that id doesn't start with "mount", a later
                // EquipWeapon treats it as the weapon to replace.
                newWeapon.gameObject.name = newWeapon.GetEntity().ItemId;
                Utils.SetLayer(newWeapon.transform, this.gameObject.layer,
                    LayerMask.NameToLayer("CameraOverlapCollision"));
                _weapon = newWeapon;
            }
        }
    }
}
