/*
 * Plays a card-draw presentation as a chain of coroutines. RunGacha checks the drawn results and
 * stores them with the mode and the callback, then StartGacha plays one round per pass and starts
 * itself again for the next round. Only the first round shows a tap-to-begin effect and an opening
 * effect whose ball objects are switched to each result's rarity. Every round then shows a rarity
 * effect stage and a card detail stage, for three cards in normal mode or one in single mode. Each
 * stage activates a scene object and plays its particles, polls each frame in a Wait coroutine for
 * a finished touch, a timer or the skip flag, and then deactivates the object; the shared isTap,
 * timer and gachaCount fields mean rounds must run one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaEffectController : MonoBehaviour
{
    /// <summary>
    /// Results of the current run, set by RunGacha; each round reads cardsPerRound entries starting
    /// at gachaCount.
    /// </summary>
    private GachaEffectOrderData[] gachaEffectOrderDatas;

    public GameObject gachaEffectTapPrefab;             //タップ待機演出Prefab
    public GameObject gachaEffectStartPrefab;           //ガチャ開始演出Prefab

    public GameObject gachaEffectNResetPart1Prefab;     //ノーマルガチャ結果演出１Prefab
    public GameObject gachaEffectNResetPart2Prefab;     //ノーマルガチャ結果演出２Prefab

    public GameObject gachaEffectSResetPart1Prefab;     //単発ガチャ結果演出１Prefab
    public GameObject gachaEffectSResetPart2Prefab;     //単発ガチャ結果演出２Prefab

    public Animator cameraAnimator;                     //カメラアニメーター

    public float gachaEffectStartWaitTime = 1.0f;           //ガチャ開始演出待機時間
    public float gachaEffectNResetPart1WaitTime = 1.0f;     //ノーマルガチャ結果演出１待機時間
    public float gachaEffectSResetPart1WaitTime = 1.0f;     //単発ガチャ結果演出１待機時間

    /// <summary>
    /// Names of the per-rarity child objects, indexed by a card's Rarity minus one, so Rarity 1
    /// selects "N" and Rarity 4 selects "LE"; a result with no card model uses index 0.
    /// </summary>
    string[] rarityStr = { "N", "R", "SR", "LE" };

    private GachaEffectFinishCallBack gachaEffectFinishCallBack;
    /// <summary>
    /// Cleared at the start of every round and checked by the start and stage-one wait loops as an
    /// extra way to end the wait.
    /// </summary>
    private bool isSkipEffect = false;                  // スキップフラグ

    /// <summary>
    /// Refreshed from IsTouchEnded after each frame by the wait loops, and cleared by each Play
    /// method so the touch that ended one stage does not also end the next.
    /// </summary>
    private bool isTap = false;
    /// <summary>
    /// timeElapsed and timeOut are one timer shared by WaitTimeStart and WaitTimeOut, so only one
    /// timed wait can be active at a time.
    /// </summary>
    private float timeElapsed = 0;
    private float timeOut = 0;

    /// <summary>
    /// Index of the first result shown in the current round; the value 0 marks the first round,
    /// which alone plays the tap and opening effects.
    /// </summary>
    private int gachaCount = 0;                         // ガチャ演出実行回数
    private bool isNormalGacha = false;                 // ノーマルガチャかどうか

    /// <summary>
    /// Handle of the latest delayed-sound coroutine (PlaySe_110 or WaitSE), kept so StartGacha can
    /// stop it when a stage ends before the sound plays.
    /// </summary>
    private Coroutine coroutine;

    void Start () {
		
	}
	
	void Update () {
		
	}

    //外部よりガチャ呼出用関数
    /**
    * @brief ガチャ演出再生
    * @param datas 引いたデータ
    * @param IsNormal    ノーマルガチャならtrue、単発ならfalseで呼ぶこと
    **/
    public void RunGacha(GachaEffectOrderData[] datas,bool IsNormal,GachaEffectFinishCallBack callback)
    {
        Debug.Log("RunGachaStart!!!");

        // A null datas throws here on Length; more than 33 results are rejected and nothing plays,
        // and the callback is not called.
        int resultCount = datas.Length;
        if(resultCount > 33)
        {
            Debug.LogError("ガチャの回数が表示できる回数を超えた！！");
            return;
        }

        // Normal mode shows three cards per round and indexes three entries each time, so the
        // count must divide by 3; for example 7 results give 7 % 3 = 1 and are rejected.
        if(IsNormal)
        {
            //ノーマルガチャのカード表示数は３の倍数のはず
            int div = resultCount % 3;
            if(div != 0)
            {
                Debug.LogError("ノーマルガチャの表示カード数が３の倍数ではない！！");
                return;
            }
        }

        // Shared state is reset only here, so calling RunGacha again while a run is playing would
        // change the fields the running rounds read.
        gachaCount = 0;
        isNormalGacha = IsNormal;
        gachaEffectOrderDatas = datas;
        gachaEffectFinishCallBack = callback;

        // Returns at once; completion is reported only through the callback after the last round.
        StartCoroutine(StartGacha());

        return;
    }
    /// <summary>
    /// Plays one round and, when results remain, starts a new StartGacha coroutine for the next
    /// round instead of looping.
    /// </summary>
    IEnumerator StartGacha()
    {
        isSkipEffect = false;
        if (gachaCount == 0)
        {
            //タップ待機演出表示
            PlayGachaEffectTap();
            //タップされるまで待機
            yield return StartCoroutine(WaitGachaEffectTapFinish());
            //タップ待機演出終了
            StopGachaEffectTap();
            //ガチャ演出表示
            PlayGachaEffectStart();
            // The opening sound is delayed five seconds; storing the handle lets the opening's end
            // stop it if the opening is dismissed sooner.
            coroutine = StartCoroutine(PlaySe_110());
            cameraAnimator.SetTrigger("CameraAction");
            //演出終了まで待機
            yield return StartCoroutine(WaitGachaEffectStartFinish());
            StopCoroutine(coroutine);
            //ガチャ演出終了
            StopGachaEffectStart();
        }

        //ガチャ演出　その１
        PlayGachaEffect01();
        // Waits on a timer that depends on the mode, a tap, or the skip flag.
        yield return StartCoroutine(WaitGachaEffect01Finish());
        // Stops the WaitSE coroutine that PlayGachaEffect01 stored, so its delayed sound does not
        // start once stage one has been dismissed.
        StopCoroutine(coroutine);
        StopGachaEffect01();

        //ガチャ演出　その２
        PlayGachaEffect02();
        // Stage two ends only on a tap.
        yield return StartCoroutine(WaitGachaEffect02Finish());
        StopGachaEffect02();

        // ノーマルガチャなら３枚ずつ進める
        if (isNormalGacha)
        {
            // The step must match cardsPerRound in both Play methods; for example with 6 normal
            // results gachaCount goes 0, 3, 6 and two rounds play.
            gachaCount += 3;
        }
        else
        {
            gachaCount += 1;
        }

        // 残りがあれば次のガチャ演出開始
        if (gachaCount < gachaEffectOrderDatas.Length)
        {
            Debug.Log("RunNextGachaStart!!!");
            // The next round is not awaited, and since gachaCount is now non-zero it skips the tap
            // and opening effects.
            StartCoroutine(StartGacha());
        }
        else
        {
            // 一通りのガチャ終わった時点でコールバック
            if (gachaEffectFinishCallBack != null)
            {
                gachaEffectFinishCallBack();
                // Cleared after the call so the callback fires once per run.
                gachaEffectFinishCallBack = null;
            }
        }

        yield break;
    }

    /// <summary>
    /// Stops any sound, then shows the tap-wait object and plays the particle systems on the direct
    /// children of its "effect" child; deeper descendants are not started here.
    /// </summary>
    void PlayGachaEffectTap()
    {
        // SE停止
        Assets.CRISoundPlayer.Instance.StopSe();

        Debug.Log("PlayGachaEffectTap");
        isTap = false;

        if (gachaEffectTapPrefab != null)
        {
            gachaEffectTapPrefab.SetActive(true);

            // 親のGameObjectを取得
            Transform effectTransform = FindTargetChild(gachaEffectTapPrefab, "effect");
            if (effectTransform != null)
            {

                // 子のエフェクトGameObjectへアクセス
                foreach (Transform child in effectTransform.transform)
                {
                    ParticleSystem ps = child.gameObject.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        ps.Play();
                    }
                }
            }
        }
    }

    void StopGachaEffectTap()
    {
        Debug.Log("StopGachaEffectTap");
        if (gachaEffectTapPrefab != null)
        {
            gachaEffectTapPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Ends only on a finished touch or the skip flag; the timer is started but not consulted in
    /// this loop.
    /// </summary>
    IEnumerator WaitGachaEffectTapFinish()
    {
        Debug.Log("WaitGachaEffectStartFinish");

        WaitTimeStart(gachaEffectStartWaitTime);
        while (true)
        {
            // タップ,スキップできる想定
            if (isTap || isSkipEffect)
            {
                Debug.Log("GachaEffectStartIsFinish");
                break;
            }
            yield return null;
            // isTap is read after each yield, so every pass of the loop looks at one new frame's
            // touch state.
            isTap = IsTouchEnded();
        }

        // SE停止
        Assets.CRISoundPlayer.Instance.StopSe();

        yield break;
    }

    /// <summary>
    /// Waits five seconds before playing; StartGacha stops this coroutine when the opening ends, so
    /// the sound plays only if the opening lasts that long.
    /// </summary>
    IEnumerator PlaySe_110()
    {
        yield return new WaitForSeconds(5f);

        // SE開始
        Assets.CRISoundPlayer.Instance.PlaySe("SE_110");

        yield break;
    }

    /// <summary>
    /// Shows the opening object, plays its particles and a sound, then sets up one ball per result
    /// under its "GachaBall" child.
    /// </summary>
    void PlayGachaEffectStart()
    {
        Debug.Log("PlayGachaEffectStart");
        isTap = false;

        if (gachaEffectStartPrefab != null)
        {
            gachaEffectStartPrefab.SetActive(true);

            // 親のGameObjectを取得
            Transform effectStartTransform = FindTargetChild(gachaEffectStartPrefab, "effect");
            if (effectStartTransform != null)
            {

                // 子のエフェクトGameObjectへアクセス
                foreach (Transform child in effectStartTransform.transform)
                {
                    ParticleSystem ps = child.gameObject.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        ps.Play();
                    }
                }
            }

            // SE開始
            Assets.CRISoundPlayer.Instance.PlaySe("SE_107");

            //---------------------------------------------
            // 抽選結果に応じて豪華演出のガチャのボールを変更
            // GachaBall、effectが親であることが決まっている
            //---------------------------------------------

            Transform effectBallTransform = FindTargetChild(gachaEffectStartPrefab, "GachaBall");
            // The ball children are matched to results by order: with 3 results, balls 0 to 2 are
            // shown with their rarity and any further balls are hidden; results beyond the ball
            // count get no ball.
            if (effectBallTransform != null)
            {
                int ballCount = 0;

                foreach (Transform childBall in effectBallTransform.transform)
                {
                    // ガチャ結果分ボールを変身させる
                    if (ballCount < gachaEffectOrderDatas.Length)
                    {
                        childBall.gameObject.SetActive(true);

                        int rarityInt = 0;
                        MasterCardModel cardModel = gachaEffectOrderDatas[ballCount].cardModel;
                        if (cardModel != null)
                        {
                            // For example Rarity 3 gives index 2, which enables the child named
                            // "SR".
                            rarityInt = cardModel.Rarity - 1;
                        }
                        foreach (Transform childEffect in childBall.transform)
                        {
                            // Exactly the child whose name equals the rarity string is enabled;
                            // all its siblings are disabled, so a reused ball shows no rarity from
                            // a previous run.
                            if (rarityStr[rarityInt] == childEffect.name)
                            {
                                childEffect.gameObject.SetActive(true);
                            }
                            else
                            {
                                childEffect.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        childBall.gameObject.SetActive(false);
                    }
                    ballCount += 1;
                }

                // SE開始
                Assets.CRISoundPlayer.Instance.PlaySe("SE_108");
            }
        }
    }

    void StopGachaEffectStart()
    {
        Debug.Log("StopGachaEffectStart");
        gachaEffectStartPrefab.SetActive(false);
    }

    /// <summary>
    /// Ends when gachaEffectStartWaitTime has passed, on a tap, or on the skip flag, then stops any
    /// playing sound.
    /// </summary>
    IEnumerator WaitGachaEffectStartFinish()
    {
        Debug.Log("WaitGachaEffectStartFinish");

        WaitTimeStart(gachaEffectStartWaitTime);
        while (true)
        {
            // 指定時間経過,タップ,スキップできる想定
            if (WaitTimeOut() || isTap || isSkipEffect)
            {
                Debug.Log("GachaEffectStartIsFinish");
                break;
            }
            yield return null;
            isTap = IsTouchEnded();
        }

        // SE停止
        Assets.CRISoundPlayer.Instance.StopSe();

        yield break;
    }

    /// <summary>
    /// Plays the rare or normal reveal sound 1.2 seconds after stage one starts, unless StartGacha
    /// stops it first.
    /// </summary>
    IEnumerator WaitSE(bool isRare)
    {
        yield return new WaitForSeconds(1.2f);

        // SE開始
        if (isRare)
        {
            Assets.CRISoundPlayer.Instance.PlaySe("SE_112");
        }
        else
        {
            Assets.CRISoundPlayer.Instance.PlaySe("SE_111");
        }

        yield break;
    }


    // ガチャ終了演出 その１　N,R,SR,LEなどのカードのエフェクトを表示
    void PlayGachaEffect01()
    {
        Debug.Log("PlayGachaEffect01");

        GameObject gachaPre = null;

        // Cards per round and the prefab come from the mode; three cards means slots CardEffect0
        // to CardEffect2, one card means CardEffect0 only.
        int cardsPerRound = 0;
        // ノーマルガチャかどうか
        if (isNormalGacha)
        {
            cardsPerRound = 3;
            gachaPre = gachaEffectNResetPart1Prefab;
        }
        else
        {
            cardsPerRound = 1;
            gachaPre = gachaEffectSResetPart1Prefab;
        }

        isTap = false;

        if (gachaPre != null)
        {
            gachaPre.SetActive(true);

            // 親のGameObjectを取得
            Transform effectTransform = FindTargetChild(gachaPre, "effect");
            if (effectTransform != null)
            {

                // 子のエフェクトGameObjectへアクセス
                foreach (Transform child in effectTransform.transform)
                {
                    ParticleSystem ps = child.gameObject.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        ps.Play();
                    }
                }
            }
            // Becomes true if any card of the round has Rarity 3 or more, that is "SR" or "LE".
            bool isRare = false;
            // 表示するカードの枚数分エフェクトを設定
            for (int i=0;i< cardsPerRound;i++)
            {
                // 親のGameObjectを取得
                Transform effectCard = FindTargetChild(gachaPre, "CardEffect" + i);
                // A missing slot is skipped, but the result for that index is still consumed by
                // the round.
                if (effectCard != null)
                {
                    int rarityInt = 0;
                    // gachaCount is where this round starts, so the cards are gachaCount to
                    // gachaCount+cardsPerRound-1.
                    int index = gachaCount + i;
                    // For the second normal round gachaCount is 3, so i = 0, 1, 2 read results 3,
                    // 4 and 5.
                    MasterCardModel cardModel = gachaEffectOrderDatas[index].cardModel;
                    if (cardModel != null)
                    {
                        rarityInt = cardModel.Rarity - 1;
                        // Index 2 or more means Rarity 3 or more; a round of N, R, N leaves isRare
                        // false.
                        if (rarityInt >= 2)
                        {
                            isRare = true;
                        }
                    }

                    // 該当するカードのエフェクトが表示される
                    foreach (Transform child in effectCard.transform)
                    {
                        if (rarityStr[rarityInt] == child.name)
                        {
                            child.gameObject.SetActive(true);

                            // 子のエフェクトGameObjectへアクセス
                            foreach (Transform childEffect in child.transform)
                            {
                                ParticleSystem ps = childEffect.gameObject.GetComponent<ParticleSystem>();
                                if (ps != null)
                                {
                                    ps.Play();
                                }
                            }
                        }
                        else
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }
            // The handle is stored so StartGacha can stop the delayed sound when this stage is
            // dismissed.
            coroutine = StartCoroutine(WaitSE(isRare));
        }
    }

    /// <summary>
    /// Hides the stage-one object of the current mode; it reads isNormalGacha, so the mode must not
    /// change between Play and Stop.
    /// </summary>
    void StopGachaEffect01()
    {
        Debug.Log("StopGachaEffect01");

        GameObject gachaPre = null;
        if (isNormalGacha)
        {
            gachaPre = gachaEffectNResetPart1Prefab;
        }
        else
        {
            gachaPre = gachaEffectSResetPart1Prefab;
        }

        if (gachaPre != null)
        {
            gachaPre.SetActive(false);
        }
    }

    /// <summary>
    /// The timeout comes from the mode: gachaEffectNResetPart1WaitTime for normal,
    /// gachaEffectSResetPart1WaitTime for single.
    /// </summary>
    IEnumerator WaitGachaEffect01Finish()
    {
        Debug.Log("WaitGachaEffect01");

        float waitTime = 0f;
        if (isNormalGacha)
        {
            waitTime = gachaEffectNResetPart1WaitTime;
        }
        else
        {
            waitTime = gachaEffectSResetPart1WaitTime;
        }

        WaitTimeStart(waitTime);
        while (true)
        {
            // 指定時間経過,タップ,スキップできる想定
            if (WaitTimeOut() || isTap || isSkipEffect)
            {
                Debug.Log("GachaEffect01isFinish");
                break;
            }
            yield return null;
            isTap = IsTouchEnded();
        }

        // SE停止
        Assets.CRISoundPlayer.Instance.StopSe();

        yield break;
    }


    //ガチャ終了演出 その２　カードとロゴを表示
    void PlayGachaEffect02()
    {
        Debug.Log("PlayGachaEffect02");

        GameObject gachaPre = null;

        // Fills the "Card" slots under "Canvas" with card details, picks the reveal sound, then
        // turns on the per-rarity effects in the "CardEffect" slots.
        int cardsPerRound = 0;
        // ノーマルガチャかどうか
        if (isNormalGacha)
        {
            cardsPerRound = 3;
            gachaPre = gachaEffectNResetPart2Prefab;
        }
        else
        {
            cardsPerRound = 1;
            gachaPre = gachaEffectSResetPart2Prefab;
        }

        isTap = false;

        if (gachaPre != null)
        {
            gachaPre.SetActive(true);

            // カード表示
            Transform parentTransform = FindTargetChild(gachaPre, "Canvas");

            if(parentTransform != null)
            {
                // カードの結果がレアカードならSEを分ける
                bool isRare = false;
                // Card slots are named Card0 to Card2 in normal mode and Card0 in single mode;
                // each must contain a "CardItemDetail" child.
                for (int i=0;i< cardsPerRound;i++)
                {
                    // ノーマルガチャならCardを３枚、単発なら１枚取り出す
                    Transform cards = FindTargetChild(parentTransform.gameObject, "Card" + i);
                    if (cards != null)
                    {
                        Transform cardsDetail = FindTargetChild(cards.gameObject, "CardItemDetail");
                        CardItemDetail detail = cardsDetail.gameObject.GetComponent<CardItemDetail >();
                        if (detail != null)
                        {
                            int index = gachaCount + i;
                            MasterCardModel cardModel = gachaEffectOrderDatas[index].cardModel;
                            // The result at gachaCount plus i fills slot i, using the same
                            // indexing as stage one.
                            detail.SetInformation(cardModel, CardItemBase.DisplayType.Unspecified,true);

                            // R以上ならレア扱い
                            if (cardModel.Rarity >= 2)
                            {
                                // Here Rarity 2 ("R") already counts as rare, while stage one
                                // needs Rarity 3; for example a round of N, R, N plays SE_114 here
                                // but SE_111 in stage one.
                                isRare = true;
                            }
                        }
                    }
                }
                // SE開始
                if (isRare)
                {
                    Assets.CRISoundPlayer.Instance.PlaySe("SE_114");
                }
                else
                {
                    Assets.CRISoundPlayer.Instance.PlaySe("SE_113");
                }
            }

            // エフェクト表示
            Transform effectTransform = FindTargetChild(gachaPre, "effect");
            if (effectTransform != null)
            {
                // 子のエフェクトGameObjectへアクセス
                foreach (Transform child in effectTransform.transform)
                {
                    ParticleSystem ps = child.gameObject.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        ps.Play();
                    }
                }
            }

            // 変身させるレアリティのパーツを有効化する
            for (int i=0;i<cardsPerRound;i++)
            {
                // 親のGameObjectを取得
                Transform effectCard = FindTargetChild(gachaPre, "CardEffect" + i);
                // Same rarity selection as in stage one: only the child named after the rarity is
                // enabled and its direct child particles are played.
                if (effectCard != null)
                {
                    int rarityInt = 0;
                    int index = gachaCount + i;
                    MasterCardModel cardModel = gachaEffectOrderDatas[index].cardModel;
                    if (cardModel != null)
                    {
                        rarityInt = cardModel.Rarity - 1;
                    }

                    // 該当するカードのエフェクトが表示される
                    foreach (Transform child in effectCard.transform)
                    {
                        if (rarityStr[rarityInt] == child.name)
                        {
                            child.gameObject.SetActive(true);

                            // 子のエフェクトGameObjectへアクセス
                            foreach (Transform childEffect in child.transform)
                            {
                                ParticleSystem ps = childEffect.gameObject.GetComponent<ParticleSystem>();
                                if (ps != null)
                                {
                                    ps.Play();
                                }
                            }
                        }
                        else
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the stage-two object of the current mode, chosen the same way as in PlayGachaEffect02.
    /// </summary>
    void StopGachaEffect02()
    {
        Debug.Log("StopGachaEffect02");

        GameObject gachaPre = null;
        if (isNormalGacha)
        {
            gachaPre = gachaEffectNResetPart2Prefab;
        }
        else
        {
            gachaPre = gachaEffectSResetPart2Prefab;
        }

        if (gachaPre != null)
        {
            gachaPre.SetActive(false);
        }
    }

    /// <summary>
    /// Waits only for a tap: no timer, and the skip flag is not checked.
    /// </summary>
    IEnumerator WaitGachaEffect02Finish()
    {
        Debug.Log("WaitGachaEffect02");

        while (true)
        {
            // タップで終了
            if (isTap)
            {
                Debug.Log("GachaEffect02IsFinish");
                break;
            }
            yield return null;
            isTap = IsTouchEnded();
        }

        // SE停止
        Assets.CRISoundPlayer.Instance.StopSe();

        yield break;
    }

    //親のTransformから特定の名前を持った子供を取得する
    Transform FindTargetChild(GameObject obj, string name)
    {
        // Searches direct children only and returns the first one whose name matches, or null if
        // none does; obj must be non-null.
        foreach (Transform child in obj.transform)
        {
            if (child.name == name)
            {
                return child;
            }
        }

        return null;
    }

    //指定した時間をカウントするためのメソッド
    private void WaitTimeStart(float time)
    {
        // Starts a countdown; WaitTimeOut must then be called once per frame to advance it.
        timeOut = time;
        timeElapsed = 0;
    }

    private bool WaitTimeOut()
    {
        // Adds the frame time on each call; at about 60 frames per second a 1.0 second timeout is
        // reached after about 60 calls.
        timeElapsed += Time.deltaTime;

        if (timeElapsed >= timeOut)
        {
            return true;
        }

        return false;
    }

    //タップ処理
    bool IsTouchEnded()
    {
        // Only the first touch counts, and only in the frame its phase is Ended; mouse input is
        // not read.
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
