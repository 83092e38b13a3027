/*
 * Debug GUI for playing the gacha presentation in place. The minus and plus buttons choose playNum
 * from 1 to 11. Two buttons then build results from the first master cards and call RunGacha in
 * normal mode (playNum × 3 cards) or single mode (playNum cards). isShowEffect hides the buttons
 * until the finish callback clears it.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {

    public GachaEffectController effectController;

    private bool isShowEffect = false;

    public int playNum = 1;

    private GUIStyle fontstyle = new GUIStyle();

    void Start () {
        fontstyle.fontSize = 30;
    }
	
	void Update () {
		
	}

    /// <summary>
    /// Passed to RunGacha as the finish callback; clearing the flag shows the buttons again.
    /// </summary>
    void GachaEffectFinish()
    {
        isShowEffect = false;
        Debug.Log("GachaEffectFinish!!!");
    }

    // ボタンを表示
    void OnGUI()
    {
        // ガチャ演出再生中は無視
        if(isShowEffect)
        {
            return;
        }

        if(GUI.Button(new Rect(10, 50, 50, 50), "-"))
        {
            playNum -= 1;
            if(playNum < 1)
            {
                playNum = 1;
            }
        }
        GUI.Label(new Rect(70, 60, 180, 50), "抽選回数：" + playNum, fontstyle);
        if (GUI.Button(new Rect(260, 50, 50, 50), "+"))
        {
            playNum += 1;
            // The upper bound of 11 keeps normal mode at or below 33 results, the most RunGacha
            // accepts; for example playNum 11 gives 33 cards.
            if (playNum > 11)
            {
                playNum = 11;
            }
        }


        // Read on every OnGUI call; the list must hold at least playNum × 3 cards for the normal
        // button.
        MasterCardModel[] cardModels = MasterDataRepository.Instance.master.MasterCards;


        // ノーマルガチャ演出再生
        if (GUI.Button(new Rect(10, 150, 150, 100), "GachoEffect N"))
        {
            if(effectController)
            {
                // ガチャ演出再生
                isShowEffect = true;

                // For example playNum 4 gives 12 results, played as four rounds of three.
                GachaEffectOrderData[] orderDatas = new GachaEffectOrderData[playNum*3];
                for (int i = 0; i < playNum*3; i++)
                {
                    orderDatas[i].cardModel = cardModels[i];
                }

                effectController.RunGacha(orderDatas, true, new GachaEffectFinishCallBack(GachaEffectFinish));
            }
        }
        // ガチャ演出再生
        if (GUI.Button(new Rect(10, 300, 150, 100), "GachoEffect S"))
        {
            if (effectController)
            {
                // ガチャ演出再生
                isShowEffect = true;

                // Single mode uses one result per round, so playNum 4 plays four rounds.
                GachaEffectOrderData[] orderDatas = new GachaEffectOrderData[playNum];
                for (int i = 0; i < playNum; i++)
                {
                    orderDatas[i].cardModel = cardModels[i];
                }

                effectController.RunGacha(orderDatas, false, new GachaEffectFinishCallBack(GachaEffectFinish));
            }
        }
    }

}
