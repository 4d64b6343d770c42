/*
 * Plays the DOG_STEP sound effect once each time the object comes within _distance of the named
 * ground layer. It casts a ray along the object's local down axis every physics step. _hitFlag
 * makes the sound fire only on the change from no hit to hit, and checks are skipped during scene
 * fades or blackout.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

//地面と接地しているときにサウンド再生する機能
public class RayCastPlaySound : MonoBehaviour
{
    //判定距離
    [SerializeField, Header("判定距離")]
    private float _distance = 0.7f;

    //レイヤー名
    [SerializeField, Header("ヒットレイヤー名")]
    private string _layerName = "Collision_Field";

    //再生するSEID
    private string _playID = "DOG_STEP";

    //ヒットフラグ
    private bool _hitFlag = false;

    void Start()
    {
        
    }

    /// <summary>
    /// The raycast runs in FixedUpdate, so ground contact is sampled at the physics rate rather
    /// than once per rendered frame.
    /// </summary>
    void FixedUpdate()
    {
        //ロードイン中の場合は無視
        if (SceneFadeManager.IsFading() == true || SceneFadeManager.IsBlackOut() == true)
        {
            return;
        }

        RaycastHit hit;
        //このオブジェクトから見た下方向の時にレイがヒットしたら、
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.up * -1), out hit, _distance, LayerMask.GetMask(_layerName)))
        {
            //SEが未設定の場合　
            if(_hitFlag == false)
            {
                //SEを再生する
                SoundManager.Instance.PlaySe(_playID, SoundManager.SeType.FX);
                // Stays true while the ray keeps hitting, so standing on the ground plays one
                // sound, not one per physics step.
                _hitFlag = true;
            }
        }
        else
        { 
            //フラグ設定
            if(_hitFlag == true)
            {
                // Reset only when the ray misses, which rearms the sound for the next contact.
                _hitFlag = false;
            }
        }
        
    }

}
