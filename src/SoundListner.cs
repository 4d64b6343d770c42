/*
 * Moves this object to player 0's position every frame once GameManager is ready. Until a player
 * object exists, it holds the object at its local origin and retries each frame. If the tracked
 * player is destroyed, Unity's null check sends it back to that waiting path.
 */
using Dogs.Core;
using UnityEngine;

//プレイヤーの位置にサウンドリスナをつける
public class SoundListner : MonoBehaviour
{
    //アタッチするオブジェクト
    private GameObject _targetObject;


    void Start()
    {
        
    }

    void Update()
    {
        if (GameManager.IsReady() == false)
        {
            return;
        }

        if(_targetObject ==  null)
        {
            //リスナーの置き場をリセット
            this.gameObject.transform.localPosition = new Vector3(0, 0, 0);

            if(GameManager.GetPlayerGameObject(0) != null)
            {
                _targetObject = GameManager.GetPlayerGameObject(0);
            }
            return;
        }
        //立っている位置にリスナー移動
        this.gameObject.transform.position = _targetObject.transform.position;
        

    }
}
