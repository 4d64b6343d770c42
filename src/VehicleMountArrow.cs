using UnityEngine;

// プレイヤーが乗れる乗り物かどうかを表示する矢印を動かす処理
public class VehicleMountArrow : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // 矢印が常に手前方向を向くように
        this.transform.LookAt(new Vector3(0, 0, -500));
    }
}
