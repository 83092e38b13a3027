/// <summary>
/// Gathers game-wide constants: server domain IDs, PlayerPrefs keys and their on/off values, Photon
/// app IDs, a sound-name format, limits, error codes, HTTP header names, and integer codes for
/// master-data status, progress states, item types, mission states and types, title flags,
/// rank-match rewards, present-box states, gacha and quest types, and tutorial steps. The integer
/// codes are compared with values from elsewhere, so changing one changes what existing data means.
/// Index 0 of both display-string arrays is the "unknown" label. The arrays are static readonly, so
/// the references are fixed but their elements can still be assigned.
/// </summary>
public static class Const
{
    //----------------------------------------------------
    // ドメインID
    //----------------------------------------------------
    public const int DOMAIN_ID_DEV = 2;
    /// <summary>
    /// Each environment has its own domain ID, and none of them are sequential.
    /// </summary>
    public const int DOMAIN_ID_STG = 5;
    public const int DOMAIN_ID_EXM = 7;
    public const int DOMAIN_ID_PROD = 10;
    /// <summary>
    /// The disabled ID is 0, the same as an unset int field.
    /// </summary>
    public const int DOMAIN_ID_DISABLE = 0;
    //----------------------------------------------------
    // PlayerPref
    //----------------------------------------------------
    public const string PLAYERPREFS_UUID = "prefix_playerprefs_uuid";
    /// <summary>
    /// Every PlayerPrefs key here is a distinct string; two keys with the same text would read and
    /// write the same stored entry.
    /// </summary>
    public const string PLAYERPREFS_USERPOLICY = "prefix_playerprefs_agreement";
    public const string PLAYERPREFS_BIRTHDAY = "prefix_playerprefs_birthday";
    /// <summary>
    /// The tutorial progress key; the Tutorial_* step numbers below are separate constants.
    /// </summary>
    public const string PLAYERPREFS_TUTORIAL = "prefix_playerprefs_tutorial";
    //---------------------------------------------------
    //フォトンのトークン
    //-------------------------------------------
    public const string PHOTON_APP_ID_DEV = "YOUR_PHOTON_APP_ID_DEV";
    /// <summary>
    /// One Photon app ID per environment, selected by whatever code connects to Photon.
    /// </summary>
    public const string PHOTON_APP_ID_STG = "YOUR_PHOTON_APP_ID_STG";
    public const string PHOTON_APP_ID_PROD = "YOUR_PHOTON_APP_ID_PROD";
    //---------------------------------------------------
    // SettingPlayerPref
    //---------------------------------------------------
    /// <summary>ターンエンド音鳴動しない設定</summary>
    public const string PLAYERPREFS_TURNEND = "prefix_playerprefs_turnend";

    /// <summary>カットイン表示しない設定</summary>
    public const string PLAYERPREFS_CUTIN = "prefix_playerprefs_cutin";

    /// <summary>伝説詠唱表示しない設定</summary>
    public const string PLAYERPREFS_LEGEND = "prefix_playerprefs_legend";

    /// <summary>エモートボタン非表示設定</summary>
    public const string PLAYERPREFS_EMOTE = "prefix_playerprefs_emote";

    /// <summary>設定情報変更パラメータ ON</summary>
    public const int PLAYERPREFS_VALUE_TRUE = 1;

    /// <summary>設定情報変更パラメータ OFF</summary>
    public const int PLAYERPREFS_VALUE_FALSE = 0;

    //----------------------------------------------------
    // SE,BGM,Voice
    //----------------------------------------------------
    ///<summary>ボイスアニメ毎のSE</summary>
    public const string SOUND_FORMAT_ANIMA_SET = "{0}_AnimaSet";
    
    //----------------------------------------------------
    // その他
    //----------------------------------------------------
    public const int TITLE_TEXT_MAX_LENGTH = 6; // 称号文字の最大数
    /// <summary>
    /// HTTPClient sets its own 10-second request and connect timeouts and does not read this value.
    /// </summary>
    public const int WEBREQUEST_TIMEOUT_SECONDS = 30; // HTTP通信タイムアウト時間

    /// <summary>
    /// 998 and 999 sit just below 1000, apart from the larger session and master-data codes.
    /// </summary>
    public const int ERROR_CODE_APP_UPDATE = 998;
    public const int ERROR_CODE_MAINTENANCE = 999;
    // サーバーとマスターデータのバージョンが異なる
    public const int ERROR_CODE_MASTER_UPDATE = 100000;
    /// <summary>
    /// 10000 for session timeout and 100000 for master mismatch differ by one zero, so each must be
    /// checked against the right constant.
    /// </summary>
    public const int ERROR_CODE_SESSION_TIME_OUT = 10000;

    //------------------------------------------
    //HTTPヘッダー
    //------------------------------------------
    public const string X_SESSION_ID = "X-Session-Id";
    /// <summary>
    /// HTTP header names are case-insensitive, so servers match these regardless of letter case.
    /// </summary>
    public const string X_BUILD_VERSION = "X-Build-Version";
    public const string X_MASTER_VERSION = "X-Master-Version";

    //------------------------------------------
    //マスタ有効性
    //------------------------------------------
    /// <summary>有効マスタ</summary>
    public const int STATUS_ENABLE_VALUE = 1;

    //----------------------------------------
    // 進捗状態
    //----------------------------------------
    /// <summary>新規</summary>
    public const int STATE_NEW = 0;

    /// <summary>未クリア</summary>
    public const int STATE_NOT_CLEAR = 1;

    /// <summary>クリア済み</summary>
    public const int STATE_CLEAR = 2;

    /// <summary>未解放</summary>
    public const int STATE_NOT_RELEASED = 3;

    //----------------------------------------
    // アイテムタイプ
    //----------------------------------------
    /// <summary>通常のアイテム</summary>
    public const int ITEM_TYPE_NORMAL = 1;

    /// <summary>カード</summary>
    public const int ITEM_TYPE_CARD = 2;

    /// <summary>ゲーム内通貨</summary>
    public const int ITEM_TYPE_GAME_CURRENCY = 3;

    /// <summary>カードスリーブ</summary>
    public const int ITEM_TYPE_CARD_SLEEVE = 4;
    
    /// <summary>デッキスリーブ</summary>
    public const int ITEM_TYPE_DECK_SLEEVE = 5;
    
    /// <summary>称号</summary>
    public const int ITEM_TYPE_TITLE = 6;
    
    /// <summary>デッキ枠</summary>
    public const int ITEM_TYPE_MAX_DECK_NUMBER = 7;

    /// <summary>ITEM_TYPE_PARTNER_TYPE</summary>
    public const int ITEM_TYPE_PARTNER = 8;

    /// <summary>ITEM_TYPE_PARTNER_COSTUME_TYPE</summary>
    public const int ITEM_TYPE_PARTNER_COSTUME = 9;

    /// <summary>ITEM_TYPE_COMPENSATION</summary>
    public const int ITEM_TYPE_COMPENSATION = 10;

    /// <summary>旧マスタにある未使用タイプ</summary>
    public const int ITEM_TYPE_FREE_CHARGE = 11;

    /// <summary>イベント用両替通貨</summary>
    public const int ITEM_TYPE_BOTH_CURRENCY = 21;

    //----------------------------------------
    // ミッション状態
    //----------------------------------------
    /// <summary>未開放</summary>
    public const int MISSION_STATE_UNOPENED = 0;

    /// <summary>新規</summary>
    public const int MISSION_STATE_NEW = 1;

    /// <summary>進行中</summary>
    public const int MISSION_STATE_RUNNING = 2;

    /// <summary>達成済み(未受取)</summary>
    public const int MISSION_STATE_SUCCESS = 3;

    /// <summary>報酬受け取り済</summary>
    public const int MISSION_STATE_GET_REWARD = 4;

    //----------------------------------------
    // ミッション種別(missions.mission_type)
    //----------------------------------------
    /// <summary>通常</summary>
    public const int MISSION_TYPE_NORMAL = 1;

    /// <summary>デイリー</summary>
    public const int MISSION_TYPE_DAILY = 2;

    /// <summary>
    /// Event missions follow normal (1) and daily (2) as type 3.
    /// </summary>
    public const int MISSION_TYPE_EVENT = 3;

    //----------------------------------------
    // 称号当日付与フラグ
    //----------------------------------------
    /// <summary>称号当日付与フラグ(1:付与前)</summary>
    public const int TITLE_FLAG_BEFORE = 1;

    /// <summary>称号当日付与フラグ(2:付与後)</summary>
    public const int TITLE_FLAG_AFTER = 2;

    //-----------------------------------
    // ランクマッチ報酬情報
    //-----------------------------------
    /// <summary>ランク</summary>
    public const int RANKMATCH_REWARD_RANK = 1;

    /// <summary>ポイント</summary>
    public const int RANKMATCH_REWARD_POINT = 2;

    //-----------------------------------
    // プレゼントボックス状態
    //-----------------------------------
    /// <summary>受信済</summary>
    public const int PRESENTBOX_TYPE_RECEIVED = 0;

    /// <summary>未受信</summary>
    public const int PRESENTBOX_TYPE_NOT_RECEIVED = 1;

    //-----------------------------------
    // ガチャ種別
    //-----------------------------------
    /// <summary>ガチャ</summary>
    public const int GACHA_TYPE_GACHA = 1;

    /// <summary>デッキ</summary>
    public const int GACHA_TYPE_DECK = 2;

    //-----------------------------------
    // クエスト種別
    //-----------------------------------
    /// <summary>ADVのみ</summary>
    public const int QUEST_TYPE_ADV_ONLY = 0;

    /// <summary>戦闘あり</summary>
    public const int QUEST_TYPE_BATTLE = 1;

    // クラフト解放
    public const int OPEN_MULTI_LEVEL = 5;

// チュートリアルの種類
    /// <summary> プレイヤー名入力</summary>
    public const int Tutorial_InputName = 1;
    /// <summary> DL追加1回目</summary>
    public const int Tutorial_Download = 2;
    /// <summary> ランクマッチチュートリアル1回目・・・戦績画面ダウンロード前</summary>
    public const int Tutorial_BattleEnd = 3;
    /// <summary> チュートリアル2〜4回目</summary>
    public const int Tutorial_ADVEnd = 4;
    /// <summary> 最終DL追加DL</summary>
    public const int Tutorial_AllDownload = 5;
    /// <summary> 演出１</summary>
    public const int Tutorial_Empty1 = 6;
    /// <summary> 演出２</summary>
    public const int Tutorial_Empty2 = 7;
    /// <summary> 演出３</summary>
    public const int Tutorial_Empty3 = 8;
    /// <summary> 演出４</summary>
    public const int Tutorial_Empty4 = 9;
    /// <summary> チュートリアル完了</summary>
    public const int Tutorial_Completion = 10;

    // ゲーム内属性
    public static readonly string[] ELEMENT_STRINGS =
    {
        "不明", "火", "水", "地", "風", "星", "影"
    };

    // ゲーム内種族
    public static readonly string[] RACE_STRINGS =
    {
        "不明", "悪魔", "騎士", "自然", "精霊", "物質", "魔獣", "魔法使い", "竜"
    };
}
