/*
 * Passes gacha results between scenes: a start method stores the results and mode in static
 * fields, which outlive the scene load, and then loads the Gacha scene, where GachaSceneManager
 * reads them back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

static class GachaStartController
{
    /// <summary>
    /// Stays null until a start method runs, and keeps the last results after a run.
    /// </summary>
    static GachaEffectOrderData[] orderDatas = null;
    static bool isNormalGacha = false;

    public static void StartNormalGacha(GachaEffectOrderData[] datas)
    {
        isNormalGacha = true;
        orderDatas = datas;
        // ガチャシーンに遷移
        SceneManager.LoadScene("Gacha");
    }

    public static void StartGacha(GachaEffectOrderData[] datas)
    {
        isNormalGacha = false;
        orderDatas = datas;
        // ガチャシーンに遷移
        SceneManager.LoadScene("Gacha");
    }

    public static GachaEffectOrderData[] getOrderData()
    {
        return orderDatas;
    }

    public static bool IsNormalGacha()
    {
        return isNormalGacha;
    }
}
