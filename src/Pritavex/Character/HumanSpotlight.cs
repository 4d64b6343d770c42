/*
 * Moves a light each frame after Setup has given it an entity id and a target. When that entity is
 * at party index 0, the light sits in front of the target toward the camera and faces the target;
 * otherwise the light is reset to its parent's origin. SetLayer changes the light's culling mask
 * by one per-party layer.
 */
namespace Pritavex.Character
{
  using UnityEngine;

  using Pritavex.Core;

  public class HumanSpotlight : MonoBehaviour
  {
    [SerializeField]
    private Light _light;
    [SerializeField]
    private LayerMask _mask;

    [System.NonSerialized]
    private string _entityId;
    
    [System.NonSerialized]
    private Transform _target;

    [System.NonSerialized]
    private Vector3 _initialPosition;

    [System.NonSerialized]
    public Quaternion _initialRotation;

    private void Awake()
    {
      _initialPosition = _light.transform.localPosition;
      _initialRotation = _light.transform.localRotation;
    }

    /// <summary>
    /// スポットライト対象を指定する。
    /// </summary>
    /// <param name="entityId">自分自身のEntityId。（主人公のものが使われる）</param>
    /// <param name="target">照らす対象。</param>
    public void Setup(string entityId, Transform target)
    {
      _entityId = entityId;
      _target = target;
    }

    public void SetLayer(int partyIndex)
    {
      // The layer index is the "Pc0" layer plus the party index, so the per-party layers must be
      // consecutive.
      var index = LayerMask.NameToLayer("Pc0") + partyIndex;
      // XOR flips a single bit: if _mask includes that party layer, the light stops lighting it,
      // and if _mask excludes it, the light starts lighting it.
      _light.cullingMask = _mask.value ^ (1 << index); // XOR演算
    }

    private void Update()
    {
      if(!string.IsNullOrEmpty(_entityId) && _target != null)
      {
        // Any other index, including a negative one for an entity not in the party, takes the
        // reset branch.
        if(GameManager.Instance.GetPartyIndex(_entityId) == 0)
        {
          var direction = _target.position - CamController.Instance.Camera.transform.position;
          var normal = direction.normalized;
          // The negative factor steps 0.35 units back from the target along the camera-to-target
          // direction, which places the light between the camera and the target.
          _light.transform.position = _target.position + normal * -0.35f;
          _light.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
        }
        else
        {
          _light.transform.localPosition = Vector3.zero;
          _light.transform.localRotation = Quaternion.identity;
        }
      }
    }
  }
}
