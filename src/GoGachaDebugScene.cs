/*
 * Debug buttons that build sample results from the first master cards and open the Gacha scene in
 * normal or single mode.
 */
using UnityEngine;

public class GoGachaDebugScene : MonoBehaviour
{
    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 150, 150, 100), "ノーマルガチャシーンへ"))
        {
            // マスターのカードで仮データを作る
            
            MasterCardModel[] cardModels = MasterDataRepository.Instance.master.MasterCards;

            // 33 results is the most RunGacha accepts and divides evenly into 11 normal rounds;
            // the master card list must hold at least 33 cards.
            GachaEffectOrderData[] orderDatas = new GachaEffectOrderData[33];
            for (int i = 0; i < 33; i++)
            {
                orderDatas[i].cardModel = cardModels[i];
            }

            GachaStartController.StartNormalGacha(orderDatas);
        }

        if (GUI.Button(new Rect(10, 300, 150, 100), "ガチャシーンへ"))
        {
            // マスターのカードで仮データを作る
            
            MasterCardModel[] cardModels = MasterDataRepository.Instance.master.MasterCards;

            // Single mode plays these 11 results one card per round.
            GachaEffectOrderData[] orderDatas = new GachaEffectOrderData[11];
            for (int i = 0; i < 11; i++)
            {
                orderDatas[i].cardModel = cardModels[i];
            }
            GachaStartController.StartGacha(orderDatas);
        }
    }
}
