/*
 * Plays a power-up presentation. RunPowerUp fills three card displays from cardData[0], [1] and
 * [2] (base, material, result), activates this object and starts two coroutines. One plays a sound
 * after half a second; the other waits for a finished touch, then hides the object and invokes the
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerupEffectController : MonoBehaviour
{
    [SerializeField]
    private CardItemDetail _baseCard;
    [SerializeField]
    private CardItemDetail _materialCard;
    [SerializeField]
    private CardItemDetail _resultCard;

    private PowerupEffectFinishCallBack powerupEffectFinishCallBack;

    private bool isTap = false;

    /// <summary>
    /// cardData needs at least three entries, and callback must not be null because StartPowerUp
    /// calls it directly.
    /// </summary>
    public void RunPowerUp(MasterCardModel[] cardData,PowerupEffectFinishCallBack callback)
    {
        isTap = false;
        gameObject.SetActive(true);

        _baseCard.SetInformation(cardData[0], CardItemBase.DisplayType.Unspecified, true);
        _materialCard.SetInformation(cardData[1], CardItemBase.DisplayType.Unspecified, true);
        _resultCard.SetInformation(cardData[2], CardItemBase.DisplayType.Unspecified, true);

        powerupEffectFinishCallBack = callback;

        StartCoroutine( StartPowerUp() );
        StartCoroutine( PlaySE() );
    }

    IEnumerator StartPowerUp()
    {
        //合成エフェクトの終了まで待機
        yield return WaitPowerupEffectTapFinish();
        // Deactivating the object stops the coroutines running on it, so a PlaySE still within its
        // half-second delay does not play its sound.
        gameObject.SetActive(false);

        powerupEffectFinishCallBack();
        yield break;
    }

    IEnumerator PlaySE()
    {
        yield return new WaitForSeconds(0.5f);

        // The sound plays only once the sound player reports that it is initialized.
        if(Assets.CRISoundPlayer.Instance.isInit)
        {
            Assets.CRISoundPlayer.Instance.PlaySe("SE_115");
        }

        yield break;
    }

    IEnumerator WaitPowerupEffectTapFinish()
    {
        while (true)
        {
            // タップで終了
            if (isTap)
            {
                Debug.Log("PowerupEffectTapFinish");
                break;
            }
            yield return null;
            // As in the gacha controller, the touch is read after each yield and only the first
            // touch's Ended phase counts.
            isTap = IsTouchEnded();
        }

        yield break;
    }

    bool IsTouchEnded()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                return true;
            }
        }
        return false;
    }
}
