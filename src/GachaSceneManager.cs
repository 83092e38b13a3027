/*
 * When the scene starts, passes the results and mode held by GachaStartController to the effect
 * controller, and loads the Home scene when the presentation finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GachaSceneManager : MonoBehaviour
{
    public GachaEffectController effectController;

	void Start ()
    {
        effectController.RunGacha(GachaStartController.getOrderData(), GachaStartController.IsNormalGacha(), new GachaEffectFinishCallBack(GachaEffectFinish));
    }

    void GachaEffectFinish()
    {
        // ホームに戻る
        SceneManager.LoadScene("Home");
    }
}
