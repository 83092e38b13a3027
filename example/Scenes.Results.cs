using UnityEngine;
using UnityEngine.UI;

/// <summary>The rank-match result pages' parts, as the Battle scene holds them: the opponent's row on the follow page.</summary>
public static partial class Scenes
{
    static void Wire(BattleResultFollowFriendPage page)
    {
        var item = Part<FriendItem>(page.transform, "FriendItem");
        Card(item, "_defCard");
        Parts(item, "_name", "_playerId", "_level", "_submit", "_statusImageList");
        var buttons = Obj(page.transform, "FollowButtons");
        Set(page, "_follow", Part<Button>(buttons.transform, "_follow"));
        Set(page, "_notFollow", Part<Button>(buttons.transform, "_notFollow"));
        Set(page, "resultUI", new BattleResultFollowFriendUI
        {
            resultTop = Obj(page.transform, "ResultTop"), frame = Obj(page.transform, "Frame"), pageTitle = Obj(page.transform, "PageTitle"),
            titleLine = Obj(page.transform, "TitleLine"), followBtn = buttons, friendItem = item,
        });
    }
}
