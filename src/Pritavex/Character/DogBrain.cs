/*
 * Sets up a dog character on top of HumanBrain. When its entity is assigned, it adds the dog
 * battle AI and dresses the model. Weapon replacement is routed through DogBehavior's full
 * equipment refresh.
 */
using Pritavex.Core;
using System.Collections;
using Pritavex.Item;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    /// <summary>
    /// 犬キャラクター
    /// </summary>
    public class DogBrain : HumanBrain
    {
        protected override void OnSetEntity(HumanEntity entity)
        {
            gameObject.AddComponent<DogBattleAi>();
            var dogBehavior = GetComponent<DogBehavior>();
            dogBehavior.RefreshEquipmentsAsync(null);
        }

        protected override IEnumerator ReplaceWeaponBehavior(ItemHumanWeaponEntity weaponEntity, string locatorName, UnityAction<HumanWeaponBehavior> completed)
        {
            bool isCompleted = false;
            ReplaceWeaponBehaviorAsync(weaponEntity, locatorName, (weaponBehavior) =>
            {
                isCompleted = true;
                completed?.Invoke(weaponBehavior);
            });
            // Yields until the asynchronous refresh reports completion; the callback has already
            // been forwarded by then.
            yield return new WaitWhile(() => !isCompleted);
        }

        /// <summary>
        /// The weapon comes from re-dressing the whole dog from its entity's current equipment, so
        /// the collar and body are refreshed too.
        /// </summary>
        protected override void ReplaceWeaponBehaviorAsync(ItemHumanWeaponEntity weaponEntity, string locatorName, UnityAction<HumanWeaponBehavior> completed)
        {
            ((DogBehavior)_behavior).RefreshEquipmentsAsync((weaponBehavior) =>
            {
                completed?.Invoke(weaponBehavior);
            });
        }
    }
}
