/*
 * A screen-space label for a dropped item. Initialize fills its text, icon and mod-score colour
 * and records the world object to follow. Update then keeps the label over that object each frame,
 * and once the object is gone it calls the callback with this label and destroys itself.
 */
using Dogs.Master;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.UI;

public class DropItemNameTag : MonoBehaviour
{
    public delegate void Callback(GameObject obj);

    [SerializeField,Header("テキスト")]
    private MenuText _menuText;

    [SerializeField, Header("アイコン")]
    private ItemIconSprites _iconSprites;

    [SerializeField, Header("アイコン差し替え先")]
    private Image _iconImage;

    private RectTransform _rectTransform;
    private GameObject _targetGameObject;
    private Transform _targetTransform;
    private bool _destroy;
    private Callback _destoryCallBack;

    void Start()
    {
    }

    public void Initialize(GameObject targetObject, string itemId, string itemName, ItemType type, WeaponCategoly categoly, int modScore, Callback callback)
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
        _targetTransform = targetObject.transform;
        _targetGameObject = targetObject;
        // Index 1 puts the label second among its parent's children, so it draws above the first
        // sibling and beneath later ones.
        gameObject.transform.SetSiblingIndex(1);

        _menuText.SetText(itemName);
        SetIcon(type, categoly,itemId);
        _menuText.color = UiUtils.GetModScoreColor(modScore);
        _iconImage.color = UiUtils.GetModScoreColor(modScore);

        _destoryCallBack = callback;
    }

    private void SetIcon(ItemType type, WeaponCategoly categoly,string itemId)
    {
        if (_iconImage == null || _iconSprites == null)
        {
            return;
        }

        _iconImage.sprite = _iconSprites.GetItemSprite(type, categoly,itemId);
    }

    void Update()
    {
        // Unity's null check also fails once the target has been destroyed, which sends control to
        // cleanup. It also fails if Update runs before Initialize.
        if (_targetGameObject != null)
        {
            _rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, _targetTransform.position);
        }
        else
        {
            if (!_destroy)
            {
                if (_destoryCallBack != null)
                {
                    _destoryCallBack(gameObject);
                }
                Destroy(gameObject);
                // Destroy only takes effect at the end of the frame, so the flag stops the
                // callback from running twice.
                _destroy = true;
            }
        }
    }
}
