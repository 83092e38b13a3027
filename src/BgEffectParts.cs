/*
 * Drives the background tint, an overlay material color, a camera offset and three shader multiply
 * colors in response to page changes. OnPageChanged is registered with the UI manager's
 * pageChanged event in Start. It calls Show for pages implementing IBgEffect and Hide for all
 * others, and separately swaps the normal and shop objects. Show and Hide each build one DOTween
 * sequence whose tweens start together and last TWEEN_DURATION, and store it in _seqCache so the
 * next call can kill it while it still plays. BGToneSet reads rows of _mulColorSet and writes them
 * through the SetMul properties to the background sprite's material.
 */
using UnityEngine;
using DG.Tweening;

public class BgEffectParts : SingletonMonoBehaviour<BgEffectParts> {
    public enum ColorCategory {
        Pink, Red, Green, LightGreen, Blue, Yellow,
    }

    private const float TWEEN_DURATION = 0.5f;

    [SerializeField] public SpriteRenderer _bg;
    [SerializeField] private ParticleSystem _digitalParticle;
    [SerializeField] private Material _bgEffectMaterial;
    [SerializeField] private GameObject _normal;
    [SerializeField] private GameObject _shop;

    /// <summary>
    /// Last sequence started by Show or Hide, kept so a later call can stop it while it is still
    /// playing.
    /// </summary>
    private Sequence _seqCache;

    /// <summary>
    /// Rows of three colors written to the mulRed, mulGreen and mulBlue shader properties.
    /// BGToneSet selects a row by index, so valid indices are 0 to 16. Hide uses row 0 and Show
    /// uses PartnerId + 3.
    /// </summary>
    public static Color[,] _mulColorSet = {
        {new Color(1,0,0,1),new Color(0,1,0,1),new Color(0,0,1,1)},
        {new Color(0.3f,0.6f,0.2f,1),new Color(0.3f,0.6f,0.2f,1),new Color(0.3f,0.6f,0.2f,1)},
        {new Color(0.39f,0.77f,0.19f,1),new Color(0.35f,0.68f,0.16f,1),new Color(0.27f,0.53f,0.13f,1)},
        {new Color(0.15f,0.3f,0.1f,1),new Color(0.15f,0.3f,0.1f,1),new Color(0.15f,0.3f,0.1f,1)},
        {new Color(0.2f,0.2f,0.1f,1),new Color(0.2f,0.6f,0.2f,1),new Color(0.2f,0.2f,0.8f,1)},
        {new Color(0.4f,0.2f,0.15f,1),new Color(0.2f,0.2f,0.15f,1),new Color(0.2f,0.2f,0.7f,1)},
        {new Color(0.6f,0.6f,0.1f,1),new Color(0.3f,0.6f,0.1f,1),new Color(0.1f,0.1f,0.1f,1)},
        {new Color(0.7f,0.4f,0.2f,1),new Color(0.2f,0.2f,0.2f,1),new Color(0.1f,0.1f,0.2f,1)},
        {new Color(0.2f,0.2f,0.2f,1),new Color(0.2f,0.2f,0.2f,1),new Color(0.2f,0.2f,0.6f,1)},
        {new Color(0.2f,0.2f,0.1f,1),new Color(0.2f,0.6f,0.2f,1),new Color(0.2f,0.2f,0.8f,1)},
        {new Color(0.7f,0.3f,0.2f,1),new Color(0.4f,0.3f,0.2f,1),new Color(0.6f,0.3f,0.2f,1)},
        {new Color(0f,0f,0.9f,1),new Color(0f,0f,0.8f,1),new Color(0f,0f,0.8f,1)},
        {new Color(0.7f,0.4f,0.3f,1),new Color(0.4f,0.3f,0.2f,1),new Color(0.6f,0.3f,0.2f,1)},
        {new Color(0f,0f,1,1),new Color(0f,0f,1,1),new Color(0f,0f,1,1)},
        {new Color(1f,0,0,1),new Color(0,1,0,1),new Color(0,0,1,1)},
        {new Color(1f,0,0,1),new Color(0,1,0,1),new Color(0,0,1,1)},
        {new Color(1f,0,0,1),new Color(0,1,0,1),new Color(0,0,1,1)},
    };

    public const int PARTNER_JUN_COLOR_NUMBER = 6;       //ユニットカラー(ジュン)番号
    public const int PARTNER_DOCTOR_COLOR_NUMBER = 7;    //ユニットカラー(ドクター)番号
    /// <summary>
    /// Cached shader property IDs, where -1 means not yet looked up. The SetMul properties fill
    /// them on first use, and because they are static, every instance shares them.
    /// </summary>
    private static int _mulredid = -1;
    private static int _mulgreenid = -1;
    private static int _mulblueid = -1;
    private const string MUL_RED = "mulRed";
    private const string MUL_GREEN = "mulGreen";
    private const string MUL_BLUE = "mulBlue";

    public static Color32[] _shwdowColor = {
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
        new Color32 (0x99, 0x45, 0xF2, 0xFF),
        new Color32 (0xFF, 0xFF, 0x21, 0xFF),
        new Color32 (0xFF, 0x4E, 0x0D, 0xFF),
        new Color32 (0x60, 0x4A, 0xE1, 0xFF),
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
        new Color32 (0xFF, 0x42, 0xA2, 0xFF),
        new Color32 (0x66, 0x0D, 0x12, 0xFF),
        new Color32 (0xFF, 0xE5, 0xFF, 0xFF),
        new Color32 (0x66, 0x99, 0x99, 0xFF),
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
        new Color32 (0x00, 0xC0, 0xFF, 0xFF),
    };

    private void Start() {
        UIManager.Instance.pageChanged += OnPageChanged;
    }

    /// <summary>
    /// One of the two branches runs on every page change, so the background always settles to the
    /// new page's state. The shop swap below applies whichever branch ran.
    /// </summary>
    private void OnPageChanged(PagePresenter page) {
        if (page is IBgEffect) {
            ColorCategory cc = (page as IBgEffect).GetBgColor();
            var color = GetBgColor(cc);
            // The third argument picks the _mulColorSet row; for example, a PartnerId of 2 selects
            // row 5. This holds only for PartnerId from -3 to 13, since the table has 17 rows.
            Show(color.Item1, color.Item2, UserDataRepository.Instance.common.PartnerId+3);            
        } else {
            Hide();
        }

        // Only CardTradePage counts as the shop here: it enables _shop and disables _normal, and
        // every other page does the opposite.
        var isShop = page is CardTradePage;
        _normal.SetActive(!isShop);
        _shop.SetActive(isShop);
    }

    private void Show(Color color1, Color color2, int color3) {
        // Killing the running sequence stops its tweens at their current values, so the new tweens
        // start from wherever the colors and camera stopped instead of competing with the old
        // ones.
        if ((_seqCache != null) && ((_seqCache).IsPlaying())) {
            _seqCache.Kill();
        }
        if(Debug.isDebugBuild) {    Debug.Log("BG color3=" + color3 + "  RGB=" + _mulColorSet[color3, 0] + " " + _mulColorSet[color3, 1] + " " + _mulColorSet[color3, 2]);}
        // Append starts the first tween and each Join runs alongside it, so the sprite color,
        // material color, camera offset and nested tone sequence all finish together after half a
        // second.
        _seqCache = DOTween.Sequence()
            .Append(DOTween.To(() => _bg.color, x => _bg.color = x, color1, TWEEN_DURATION))
            .Join(_bgEffectMaterial.DOColor(color2, TWEEN_DURATION))
            .Join(L2DCameraCtrl.Instance.transform.DOLocalMove(new Vector3(-0.4f, 0.2f, 0), TWEEN_DURATION))
            .Join(BGToneSet(color3));
        _digitalParticle.Play();
    }

    private void Hide() {
        if ((_seqCache != null) && ((_seqCache).IsPlaying())) {
            _seqCache.Kill();
        }
        // Mirrors Show: white sprite, fully transparent black overlay, camera back to the origin
        // and tone row 0, with the particles stopped instead of started.
        _seqCache = DOTween.Sequence()
            .Append(DOTween.To(() => _bg.color, x => _bg.color = x, Color.white, TWEEN_DURATION))
            .Join(_bgEffectMaterial.DOColor(new Color(0, 0, 0, 0), TWEEN_DURATION))
            .Join(L2DCameraCtrl.Instance.transform.DOLocalMove(Vector3.zero, TWEEN_DURATION))
            .Join(BGToneSet(0));
        _digitalParticle.Stop();
    }

    /// <summary>
    /// The getter reads the material's current value so a tween begins from it; the setter writes
    /// through the same cached ID.
    /// </summary>
    private Color SetMulRed {
        get {
            if (_mulredid == -1) _mulredid = Shader.PropertyToID(MUL_RED); 
            return _bg.material.GetColor(_mulredid);
        }
        set{
            if (_mulredid == -1)    _mulredid = Shader.PropertyToID(MUL_RED); 
            _bg.material.SetColor(_mulredid, value);
        }
    }

    private Color SetMulGreen {
        get {
            if (_mulgreenid == -1) _mulgreenid = Shader.PropertyToID(MUL_GREEN); 
            return _bg.material.GetColor(_mulgreenid);
        }
        set{
            if (_mulgreenid == -1)  _mulgreenid = Shader.PropertyToID(MUL_GREEN); 
            _bg.material.SetColor(_mulgreenid, value);
        }
    }

    private Color SetMulBlue {
        get {
            if (_mulblueid == -1) _mulblueid = Shader.PropertyToID(MUL_BLUE); 
            return _bg.material.GetColor(_mulblueid);
        }
        set{
            if (_mulblueid == -1)  _mulblueid = Shader.PropertyToID(MUL_BLUE);
            _bg.material.SetColor(_mulblueid, value);
        }
    }


    /// <summary>
    /// Tweens the three multiply colors in parallel from their current values to row color3,
    /// columns 0 to 2. It is returned rather than played on its own so Show and Hide can Join it
    /// into their sequence.
    /// </summary>
    public Sequence BGToneSet(int color3) {
        return DOTween.Sequence()
            .Append(DOTween.To(() => SetMulRed,   r => SetMulRed = r,     _mulColorSet[color3, 0], TWEEN_DURATION))
            .Join(DOTween.To(() => SetMulGreen, g => SetMulGreen = g, _mulColorSet[color3, 1], TWEEN_DURATION))
            .Join(DOTween.To(() => SetMulBlue,  b => SetMulBlue = b,  _mulColorSet[color3, 2], TWEEN_DURATION));
    }

    /// <summary>
    /// Returns the sprite tint and the overlay color for a category. Each overlay color is the tint
    /// darkened by 0.1 per channel with alpha 0.05; for Pink, (1, 0.25, 1) gives (0.9, 0.15, 0.9,
    /// 0.05).
    /// </summary>
    private UniRx.Tuple<Color, Color> GetBgColor(ColorCategory color) {
        Color color1;
        Color color2;

        switch (color) {
            case ColorCategory.Pink:
                color1 = new Color(1.0f, 0.25f, 1.0f, 1.0f);              
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            case ColorCategory.Red:
                color1 = new Color(1.0f, 0.75f, 0.75f, 1.0f);
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            case ColorCategory.Green:
                color1 = new Color(0.5f, 1.0f, 0.5f, 1.0f);
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            case ColorCategory.LightGreen:
                color1 = new Color(0.5f, 1.0f, 0.75f, 1.0f);
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            case ColorCategory.Blue:
                color1 = new Color(0.25f, 0.75f, 1.0f, 1.0f);
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            case ColorCategory.Yellow:
                color1 = new Color(1.0f, 1.0f, 0.5f, 1.0f);
                color2 = new Color(color1.r - 0.1f, color1.g - 0.1f, color1.b - 0.1f, 0.05f);
                break;
            default:
                // Any value outside the six named categories yields white for both colors,
                // including full alpha for the overlay color.
                color2 = color1 = Color.white;
                break;
        }

        return new UniRx.Tuple<Color, Color>(color1, color2);
    }

    
}
