/*
 * Draws a non-negative integer as a row of digit sprites followed by a rank label sprite, placed
 * under data.parentTrasform. Draw works out the digit count and builds one SpriteRenderer object
 * per digit plus one for the label through CreateEmpty and Create. It can zero-pad the number text
 * to maxDigit. DrawSprite then swaps in the sprites and lays them out left to right. spriteNumbers
 * is indexed by each digit's value, so it must hold the sprites for 0 to 9 in that order.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;

public class RankNumberItem : MonoBehaviour
{
    //数データ生成用
    private struct Figure
    {
        /// <summary>
        /// These are the two components Create adds to each generated glyph object; DrawSprite uses
        /// the RectTransform for position and the renderer for sprite and scale.
        /// </summary>
        public RectTransform rectTrans;
        public SpriteRenderer sr;
    }

    [System.Serializable]
    public struct TextNumRenderData
    {
        public Transform parentTrasform;
        /// <summary>
        /// When true, only as many glyphs as the number has digits are built and no padding is
        /// added. When false, maxDigit glyphs are built and the text is padded with leading zeros
        /// to fill them.
        /// </summary>
        public bool ignoreFilledZero;
        
        public TextNumRenderData(string fileName, Transform parentTrasform, bool ignoreFilledZero)
        {
            this.parentTrasform = parentTrasform;
            this.ignoreFilledZero = ignoreFilledZero;
        }
    }
    [SerializeField]
    private TextNumRenderData data;

    /// <summary>
    /// This sets the largest digit count Draw accepts. It also sets how finely CreateEmpty divides
    /// the parent width among glyphs.
    /// </summary>
    public int maxDigit;

    [SerializeField]
    private Sprite[] spriteNumbers;

    [SerializeField]
    private Sprite spriteTextRank;

    //--------------------変数---------------------

    //桁数
    private int digit;

    //素材リスト
    private List<Figure> figureList = new List<Figure>();

    /// <summary>
    /// スプライト生成ワンセット
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    /// <param name="objectName">Object name.</param>
    private Figure Create(Sprite sprite, string objectName)
    {
        //新規GameObject
        GameObject go = new GameObject();
        go.name = objectName;

        //親をセット
        go.transform.SetParent(data.parentTrasform);

        //レイヤーを真似して
        go.layer = go.transform.parent.gameObject.layer;
        // Adding a RectTransform replaces the plain Transform. Its size is copied from the parent
        // so that CreateEmpty can split that width.
        RectTransform rectTrans = go.AddComponent<RectTransform>();
        go.transform.localScale = Vector3.one;
        rectTrans.sizeDelta = data.parentTrasform.GetComponent<RectTransform>().sizeDelta;

        //スプライトをレンダーして
        SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;

        //先取の設定
        spriteRenderer.sortingOrder = 200;

        Figure figure = new Figure()
        {
            rectTrans = rectTrans,
            sr= spriteRenderer
        };

        return figure;
    }

    /// <summary>
    /// スプライトを描く
    /// </summary>
    /// <param name="text">Text.</param>
    private void DrawSprite(string text)
    {
        //一番目アイテムと末尾アイテムの間隔を算出
        float sumWidth = 0;

        //数字
        for (int i = 0; i <= text.Length - 1; i++)
        {

            Sprite sprite = spriteNumbers[int.Parse(text[i].ToString())];
            // First pass: total the scaled widths of the digits, in world units (sprite bounds
            // times local X scale), so that the row can be centred.
            sumWidth += sprite.bounds.size.x * figureList[i].sr.transform.localScale.x;
        }

        //算出基準は真ん中に配置
        float entireCenterX = -sumWidth / 2f;

        //累計値
        float currentWidth = 0;

        //素材の中心位置を合わせる算出部分
        for (int i = 0; i <= text.Length - 1; i++)
        {
            //描画し素材の長さを取得
            Sprite sprite = spriteNumbers[int.Parse(text[i].ToString())];
            figureList[i].sr.sprite = sprite;
            float width = sprite.bounds.size.x * figureList[i].sr.transform.localScale.x;

            //アイテムの真ん中から算出しているで、描画中心に戻すための数値
            float adjustWidth = entireCenterX + width / 2f;

            // With three digits one unit wide each, sumWidth is 3 and the start offset is -1.5,
            // giving digit centres at -1, 0 and 1.
            figureList[i].rectTrans.anchoredPosition3D = new Vector3(currentWidth + adjustWidth, 0, 0);

            currentWidth += width;
        }

        //文字
        Figure rank = figureList[text.Length];
        {
            // The label uses the slot after the last digit, which exists because CreateEmpty
            // builds one more object than the digit text length. Its position comes out at the
            // digits' right edge plus half its own width, so only the digits are centred and the
            // label hangs to their right.
            rank.sr.sprite = spriteTextRank;

            float textWidth = spriteTextRank.bounds.size.x * rank.sr.transform.localScale.x;
            float rankAdjustWidth = entireCenterX + textWidth / 2f;

            rank.rectTrans.anchoredPosition3D = new Vector3(currentWidth + rankAdjustWidth, 0, 0);
        }
    }
    /// <summary>
    /// 空文字でから生成
    /// </summary>
    public void CreateEmpty(int digit)
    {
        // Builds digit + 1 objects: one per digit and a trailing one for the rank label.
        for (int i = 0; i < digit + 1; i++)
        {
            Sprite sprite = spriteNumbers[0];
            var fileName = "number_" + i;
            var fig = Create(sprite, fileName);

            // With a parent width of 300 and maxDigit 3, each glyph is 100 wide. The X scale is
            // 100 divided by the zero sprite's width, and Y uses the same factor to keep the
            // aspect ratio.
            float width = fig.rectTrans.sizeDelta.x / maxDigit;
            var scaleX = width / sprite.bounds.size.x;
            var scaleY = scaleX;
            fig.sr.transform.localScale = new Vector3(scaleX, scaleY, 1f);
            figureList.Add(fig);
        }
    }

    /// <summary>
    /// 2桁も3桁もこの方法でいい
    /// </summary>
    /// <param name="num">Num.</param>
    public void Draw(int num)
    {
        // Negative numbers draw nothing and leave existing objects and figureList untouched.
        if (num <= -1)
        {
            return;
        }
        //0なら1桁
        digit = num == 0 ? 1 : (int)Mathf.Log10(num) + 1;
        // The digit count is 1 for 0, and floor(log10) + 1 otherwise: 9 gives 1, 10 gives 2, 999
        // gives 3. A number with more digits than maxDigit is only logged, before anything is
        // cleared or built. figureList.Clear then drops only references; the earlier objects stay
        // in the scene until Clear destroys them.
        if(digit > maxDigit)
        {
            Debug.Log(num + " exceed the max digit :" + maxDigit);
            return;
        }

        //リストクリア
        figureList.Clear();

        //スプライト作成
        CreateEmpty(data.ignoreFilledZero ? digit : maxDigit);

        //数値表示桁数、0埋め文字が必要なら足す、不必要ならnull
        string option = null;
        // Padding applies only when maxDigit is non-zero and filled zeros are wanted.
        if (maxDigit != 0 && !data.ignoreFilledZero)
        {
            // With maxDigit 3, the number 7 becomes "007", so the text length matches the maxDigit
            // glyphs that were built.
            option = $"D{maxDigit}";
        }

        //数値表示桁数
        string text = num.ToString(option);
        //フォント描画
        DrawSprite(text);
    }

    /// <summary>
    /// 外部破棄
    /// </summary>
    public void Clear()
    {
        // Destroy is deferred by Unity to the end of the frame, and only children of this
        // GameObject are removed.
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
