enum AdvCharaAppearParts
{
	StartRect = 0,
	EndRect = 1,
	Parts = 2,
}

public enum AiBattleDifficulty
{
	Normal = 1, //もめちゃハード
	Hard = 2, // HARDとパワーアップ＋２
	Maniac = 3, //鬼（みっきぃハード）
}

public enum AppsFlyerEventType
{
	Tutorial_Completion      //チュートリアル完了
    ,Tutorial_Splash
    ,Tutorial_Title
    ,Tutorial_Movie
    ,Tutorial_Story
    ,Tutorial_Battle  // デッキセットダイアログが開いた時
    ,Tutorial_InputName
    ,Tutorial_FirstDownload
    ,Purchase        // 課金

}

/// <summary>
/// The numeric values are part of the wire contract and must not be renumbered.
/// </summary>
public enum BattleApiCommand
{
	START = 0,     //戦闘開始
	TURN_END = 1,   //ターン終了
	PLACE = 2,   //カードの配置
	ATTACK = 3,   //アタック
	TRIGGER = 4,   //トリガー発動
	GIVE_UP = 5,   //投了
	REFRESH = 6,   //リフレッシュ
	SKIP_CPU = 7,   //CPUの行動をスキップ
	LOCK = 8,   //絶望負け系のロック
	TRY_TIMEOUT = 9,   //タイムアウトしてそうだなっていうやつ
}

/// <summary>
/// The values are explicit and have gaps: 34–50, 57–70, 74–87 and 90–97 are unused. Keep the
/// existing numbers.
/// </summary>
public enum BattleCommand
{
	NONE = 0,	// 無し
	TURN_START = 1,	// ターン開始
	DRAW = 2,	// ドロー
	SUMMON = 3,	// 召喚
	ATTACK = 4,	// 攻撃
	TRIGGER = 5,	// トリガー
	ENERGY = 6,	// 繰出し
	DESTROY = 7,	// 破壊
	DAMAGE = 8,	// ダメージ
	USE = 9,	// 使用
	RETURN_DECK = 10,	 // 山に戻る
	SKILL = 11,	// スキル
	PRODUCTION = 12,	 // 演出
	TARGET = 13,   // 対象決
	CHECK = 14,	// チェック
	CHECK_VIEW = 15,	 // チェック開示
	SELECTS = 16,	// 複数選択
	RETURN_HAND = 17,	 // 手札に戻る
	RETURN_TO_DECK = 18,	 // デッキに戻す
	HEAL = 19,     // 回復
	VOICE = 20,   // ボイス再生
	NAVI_VOICE = 21,   // ナビボイス再生
	LOCK = 22,   // 絶望負け等のロック
	UNLOCK = 23,   // ロック解除
	TRIGGER_USED = 24,   // トリガー発動済み
	CHOICE_ENERGY = 25,   // エナジー選択エフェクト
	CHOICE_HAND = 26,   // 手札をチョイスするやつ
	DELETE = 27,   // 削除エフェクト
	SELECT_PRODUCTION = 28,   // 選択系の演出
	GAME_OVER = 29,   // どう見てもゲームオーバー
	RETURN = 30,   // 待機解除、つまりおさげの接続を無くす
	STATUS_CHANGE = 31,
	SHIELD = 32,
	PERM_TRIGGER = 33,   // 常時発動のやつのエフェクトだすからターゲット見て欲しい
	PLAY_BATTLE_EFFECT = 51,   // 戦闘中のエフェクト再生
	OPEN_CARD_DETAIL_DIALOG = 52,   // カードの詳細ダイアログを表示する
	OPEN_CARD_SKILL_DIALOG = 53,   // カードのスキルダイアログを表示する
	WAIT = 54,   // 待つ
	PLAY_PARTICLE = 55,   // パーティクルファイルを再生
	PLAY_SE = 56,   // SEを再生
	OPEN_TUTORIAL_DIALOG = 71,   // チュートリアルダイアログを表示する
	HIGHLIGHT = 72,   // Highlight処理
	TUTORIAL_SELECTOR = 73,   // チュートリアルのゲーム内セレクター表示
	NEXT_PHASE = 88,   // チュートリアル用　次のフェイズに進める
	/// <summary>
	/// TURN_END and SETTLEMENT are separate values even though both comments say "turn end".
	/// </summary>
	TURN_END = 89,	//ターン終了
	SETTLEMENT = 98,   // ターン終了
	GIVE_UP = 99,	// 投了
	COMMENT = 100,	// 自分用メモ欄　常時最下部
}

public enum BattlePhase
{
	PREPARATION = 0,   //プレ
	START = 1,	//スタート
	MAIN = 2,	//メイン
	END = 3,	//エンド

}

/// <summary>
/// Values up to 24 can come from the API; CPU_DEBUG is local only.
/// </summary>
public enum BattleType
{
	UNKNOWN = 0,	// 不明
	MATCH_RANK = 11,	// マッチング ランクマッチ
	MATCH_ROOM = 12,	// マッチング ルームマッチ
	MATCH_FRIEND = 13,	// マッチング フレンドマッチ
	CPU = 20,	// 対CPU(フレンドマッチ等から呼び出し)
	CPU_QUEST = 21,	// 対CPU クエスト
	CPU_PARTNER_QUEST = 22,	// 対CPU サポートメンバークエスト
	CPU_LESSON = 23,	// 対CPU デイリーレッスン
	CPU_TUTORIAL = 24,   // 対CPU ゲームチュートリアル
					//---------APIから来るのはここまで---------
	CPU_DEBUG = 30 // 対CPU デバッグ(デバッグ用JSONから呼び出し)
}

public enum BattleVictoryReason
{
	None = 0,
    HP = 1,
	Draw = 2,
	GiveUp = 3,
	Timeout = 4,
}

public enum CardLocate
{
	None = 0,
	Deck = 1,
	Hand = 2,
	Wait = 3,
	Attack = 4,
	Trigger = 5,
	Energy = 6,
	Player = 7,
}

public enum DebugType
{
	Toggle = 0,
	InputFiled = 1,
	Button = 2,
}

public enum DecisionType
{
	Yes = 0,
	No = 1,
}

/// <summary>
/// Numbered one to one with the order of the entries; insert new ones only at the end so stored
/// numbers keep their meaning.
/// </summary>
public enum Dialog
{
	AgeVerification = 0,
	AgeVerificationConfirm = 1,
	Deck = 2,
	DeckAuto = 3,
	DeckSet = 4,
	Input = 5,
	Title = 6,
	CardDetail = 7,
	CardPowerup = 8,
	FriendSearch = 9,
	FriendFollow = 10,
	SortFilter = 11,
	Lesson = 12,
	Notification = 13,
	Story = 14,
	GachaContent = 15,
	Single = 16,
	Double = 17,
	AgreementWebView = 18,
	WebView = 19,
	TopMenu = 20,
	TopTakeover = 21,
	TopCacheClear = 22,
	MultiMatching = 23,
	MultiTimeout = 24,
	MultiMissingRoom = 25,
	RewardDetail = 26,
	BattleMenu = 27,
	BattleDouble = 28,
	BattleSingle = 29,
	BattleLog = 30,
	BattleEnergy = 31,
	BattleCardDetail = 32,
	BattleCardSkill = 33,
	Confirm = 34,
	Debug = 35,
}

public enum DisplayState
{
	Showing = 0,
	Show = 1,
	Hiding = 2,
	Hide = 3,
}

public enum Environment
{
	Development,
	Production,
}

public enum FilterCategory
{
	Element = 0,
	Race = 1,
	Cost = 2,
	Rarity = 3,
	Gacha = 4,
	Level = 5,
}

public enum FriendStatus
{
	None = 0,
	Follow = 1,
	Follower = 2,
	Mutual = 3,
}
