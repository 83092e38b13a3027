/*
 * Declares shared contracts and value sets: small interfaces for UI parts (back, help, title text,
 * background color, scroll item updates, data handoff, byte serialization), enums naming pages,
 * scenes, sorting, ordering and board fields, and one parameterless callback delegate. None of it
 * holds state or runs code; behavior comes from implementers and from code that switches on these
 * values.
 */
using Battle;
using UnityEngine;

public interface IBackButton
{
    void OnBack();
}

public interface IBgEffect
{
    BgEffectParts.ColorCategory GetBgColor();
}

public interface IDataReceiver
{
    void SetReceivableData(ReceivableDataBase data);
}

public interface IExcelToMessage
{
    byte[] Serialize();
}

public interface IHelpParts
{
    void OnHelp();
}

public interface ILowerSubTitleParts
{
    string GetSubTitle();
}

public interface IRightNavigationParts
{
    string GetTitle();
}

public interface IScrollItem
{
    void UpdateItem(int index);
}

public interface IUpperSubTitleParts
{
    string GetSubTitle();
}

public enum ImageSize
{
    UnSpecified,
    S,
    M,
    L,
    B,
    I
}

public enum OrderCategory
{
    Asc,
    Desc
}

/// <summary>
/// UnSpecified is 0, so an unset Page value reads as UnSpecified rather than Title.
/// </summary>
public enum Page
{
    UnSpecified,
    Title,
    Loading,
    HomeInit,
    Home,
    HomeLoading,
    CardTop,
    CardList,
    CardPowerup,
    CardTrade,
    DeckTop,
    DeckDetail,
    DeckEdit,
    ShopTop,
    ShopContent,
    PresentBox,
    SoloTop,
    SoloMainStory,
    SoloPartnerStory,
    SoloStoryList,
    SoloLesson,
    SoloAiBattle,
    SoloPartner,
    MultiTop,
    MultiRankMatch,
    MultiRankMatchReward,
    MultiRoom,
    MultiReplay,
    Mission,
    FriendTop,
    FriendList,
    Profile,
    GachaTop,
    GachaContent,
    MenuTop,
    MenuOther,
    MenuSetting,
    MenuTakeover,
    MenuSoundDL,
    LevelTop,
    LevelReward,
    BattleResultStory,
    BattleResultLevelup,
    BattleResultRankmatch,
    BattleResultRankup,
    BattleResultMulti,
    BattleResultCampaign,
    BattleResultFollowFriend,
    BattleResultLesson,
    TutorialWindow
}

public delegate void PowerupEffectFinishCallBack();

public enum Scene
{
    Title,
    Home,
    Battle,
    Adventure
}

/// <summary>
/// Board slots are numbered 101 to 107 and the player is 199; TargetField uses the same order at
/// 201 to 207 and 299, so matching entries differ by 100, e.g. UNIT_CENTER 102 and 202.
/// </summary>
public enum SelfField
{
    UNIT_LEFT    = 101,
    UNIT_CENTER  = 102,
    UNIT_RIGHT   = 103,
    TRIGGER_LEFT = 104,
    TRIGGER_CENTER = 105,
    TRIGGER_RIGHT = 106,
    ENERGY        = 107,
    PLAYER        = 199
}

public enum SortCategory
{
    Element,
    Cost,
    Power,
    Rarity,
    Race,
    Num,
    Level
}

/// <summary>
/// Numbering starts at 1, so Lose is 2, Win is 3 and ClearStory is 4; a default value of 0 matches
/// no member.
/// </summary>
public enum StoryProgress
{
    StartBattle = 1,
    Lose,
    Win,
    ClearStory
}

public enum TargetField
{
    UNIT_LEFT   = 201,
    UNIT_CENTER = 202,
    UNIT_RIGHT  = 203,
    TRIGGER_LEFT = 204,
    TRIGGER_CENTER = 205,
    TRIGGER_RIGHT = 206,
    ENERGY         = 207,
    PLAYER         = 299,
}

public enum iTweenFSMType
{
    all = 0,
    move,
    rotate,
    scale,
    shake,
    position,
    value,
    look
}
