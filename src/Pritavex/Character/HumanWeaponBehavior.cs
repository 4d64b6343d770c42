/*
 * Holds the weapon item entity given to SetWeaponEntity and, when PlayAnimation is called, sets
 * the "Play" trigger on the serialized animator, doing nothing if no animator is assigned.
 */
namespace Pritavex.Character
{
  using UnityEngine;

  using Pritavex.Item;

  public class HumanWeaponBehavior : MonoBehaviour
  {
    private const string ANIMATION_TRIGGER_NAME = "Play";

    [SerializeField]
    private Animator _animator;

    private ItemHumanWeaponEntity _weaponEntity;

    public Animator Animator
    {
      get { return _animator; }
    }

    public ItemHumanWeaponEntity Entity
    {
      get { return _weaponEntity; }
    }

    private void Start()
    {
    }

    public void SetWeaponEntity(ItemHumanWeaponEntity entity)
    {
      _weaponEntity = entity;
    }

    public void PlayAnimation()
    {
      if(_animator != null)
      {
        _animator.SetTrigger(ANIMATION_TRIGGER_NAME);
      }
    }
  }
}
