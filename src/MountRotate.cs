/*
 * Detaches a mounted part at start. While it is self-controlled, each late frame puts it at its
 * original parent's position and turns it toward the owning DogBrain's target, or toward the dog's
 * facing when there is none. SetParentControl reattaches it and restores its recorded local pose.
 * SetSelfControl detaches it again.
 */
using UnityEngine;
using Dogs.Character;

public class MountRotate : MonoBehaviour
{
    DogBrain m_me;
    Vector3 m_offset;
    Transform m_initialParent;
    Vector3 m_initialPosition;
    Quaternion m_initialRotation;
    Vector3 m_initialScale;
    bool m_controlling;
    [SerializeField, Range(0.1f, 1.0f)]
    float m_positionSensitivity = 1f;

    void Start()
    {
        // Returns the nearest DogBrain on this object or an ancestor, or null. This must run
        // before SetSelfControl removes the parent.
        m_me = FindMyBrain(transform);
        m_initialParent = transform.parent;
        m_initialPosition = transform.localPosition;
        m_initialRotation = transform.localRotation;
        m_initialScale = transform.localScale;
        //変化しない前提
        m_offset = m_me.transform.InverseTransformVector(transform.position - m_me.transform.position);
        SetSelfControl();
    }

    DogBrain FindMyBrain(Transform t)
    {
        DogBrain brain = t.gameObject.GetComponent<DogBrain>();
        if (brain != null)
        {
            return brain;
        }
        if (t.parent != null)
        {
            //親を探す
            return FindMyBrain(t.parent);
        }
        return null;
    }

    public void SetParentControl()
    {
        m_controlling = false;
        //親につける
        transform.SetParent(m_initialParent, true);
        //ローカル座標も戻す
        transform.localPosition = m_initialPosition;
        transform.localRotation = m_initialRotation;
        transform.localScale = m_initialScale;
    }

    public void SetSelfControl()
    {
        m_controlling = true;
        //親から外す
        transform.SetParent(null, true);
    }

    void LateUpdate()
    {
        if (!m_controlling) { return; }
        if (m_me == null) return;
        //位置は親に追従
        transform.position = m_initialParent.position;
        //ロックオンしていたらロックオン先を、していなかったら親を向く
        CharacterBrain target = m_me.GetTarget();
        Quaternion rot;
        // With a target, the part faces along the dog-to-target direction and closes 20% of the
        // remaining angle per frame. Without one, it eases toward the dog's forward at 10%.
        if (target != null)
        {
            rot = Quaternion.LookRotation(target.transform.position - m_me.transform.position, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, rot, 0.2f);
        }
        else
        {
            rot = Quaternion.LookRotation(m_me.transform.forward, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, rot, 0.1f);
        }
	}
}
