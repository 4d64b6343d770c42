using Garvaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

//ローディング時・セーブロード時のアニメーション表示機能
public class SystemLoadingIcon : MonoBehaviour
{
    //　ロードイン中のローディングがはじまっていた場合、表示する機能
    private bool play = false;

    //ローディングが終わったかを記憶
    private bool finish = false;

    /// <summary>
    /// ローディングアイコンのオブジェクト
    /// </summary>
    [SerializeField]
    GameObject IconObject;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Once finished, this never runs again, and the object is disabled as well.
        if(finish == true)
        {
            return;
        }

        //フェード処理中の間
        if(SceneFadeManager.IsFading() == true)
        {
            //アイコンを表示
            play = true;
            IconObject.SetActive(true);
            return;
        }

        //表示中は
        if (play == true)
        {
            //タイトルシーンになったら
            if(SceneManager.GetActiveScene().name == "Title")
            {
                //アイコンを非表示にする
                IconObject.SetActive(false);

                //自分を非表示にタイトルから描画する
                this.gameObject.SetActive(false);
                finish = true;
            }
        }

    }
}
