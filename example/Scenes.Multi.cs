using System.Collections.Generic;
using Battle.Network;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The multiplayer and friend pages' scene parts: the Photon RPC prefab, the scroll lists, the reward tabs.</summary>
public static partial class Scenes
{
    /// <summary>The Photon test screen's scene: the managers, the Photon manager and the test panel.</summary>
    private static void RegisterPhotonTestScene() => EngineHost.RegisterScene("PhotonTest", () =>
    {
        Managers(Page.UnSpecified);
        Add<PhotonManager>();
        Add<PhotonManagerTest>();
    });

    /// <summary>The RPC prefab: one GameObject holding a PhotonView and the MessageRPCView, instantiated in Awake.</summary>
    private static void Wire(PhotonManager manager)
    {
        EngineHost.FillPlaceholders(manager.gameObject);
        manager.rpcPrefab.AddComponent<PhotonView>();
        manager.rpcPrefab.AddComponent<MessageRPCView>();
    }

    private static void Wire(MultiTopPage page) => Profile(page);

    private static void Wire(MultiRankMatchPage page) => Profile(page);

    private static void Wire(MultiRoomPage page)
    {
        Profile(page);
        var item = Scroll<MultiFriendItem>(page, "_scroll");
        Set(item, "_parent", page);
        Card(item, "_defCard");
        Parts(item, "_name", "_submit", "_btnSwitch");
        OwnParts(item);
    }

    private static void Wire(MultiMatchingDialog dialog)
    {
        Card(dialog, "_myLeaderCard");
        Card(dialog, "_enemyLeaderCard");
    }

    private static void Wire(FriendListPage page)
    {
        var item = Scroll<FriendItem>(page, "_scroll");
        Set(item, "_friendListPage", page);
        Card(item, "_defCard");
        Parts(item, "_name", "_playerId", "_level", "_submit", "_statusImageList");
        OwnParts(item);
    }

    /// <summary>Two tabs (rank rewards, point rewards), the point list and the rank rows' prototype.</summary>
    private static void Wire(MultiRankMatchRewardPage page)
    {
        OwnParts(Scroll<RankMatchPointRewardItem>(page, "_scrollPointReward"));
        Tabs(page, "_tab", 2, "Tab", null);
        var proto = (RankMatchRankRewardItem)Child(page.transform, "RewardProto", typeof(RankMatchRankRewardItem));
        var rewards = new List<GameObject>();
        for (var i = 0; i < 3; i++)
        {
            var reward = new GameObject("Reward" + i, typeof(Image));
            reward.transform.SetParent(proto.transform);
            new GameObject("Text", typeof(Text)).transform.SetParent(reward.transform);
            rewards.Add(reward);
        }
        Set(proto, "rewardList", rewards);
        foreach (var place in new[] { "_rankTop", "_rankBottom" })
        {
            var digits = Obj(proto.transform, place);
            for (var i = 0; i < 3; i++) new GameObject("Digit" + i, typeof(Image)).transform.SetParent(digits.transform);
            Set(proto, place, digits);
        }
        OwnParts(proto);
        Set(page, "_rewardProto", proto.gameObject);
        Set(page, "_rewardParent", Obj(page.transform, "Rewards"));
    }

    /// <summary>The player's profile panel with its leader card.</summary>
    private static void Profile(Component page)
    {
        var profile = new GameObject("Profile", typeof(ReuseProfile));
        profile.transform.SetParent(page.transform);
        Card(profile.GetComponent<ReuseProfile>(), "_defCard");
        Set(page, "_profile", profile.GetComponent<ReuseProfile>());
    }

    private static FixedSpriteDictionary cardSprites;

    /// <summary>A card face; its element and frame sprites cover the element and rarity values 0 to 9.</summary>
    private static void Card(Component owner, string field)
    {
        if (cardSprites == null)
        {
            var sprites = new IntSpriteDictionary();
            for (var i = 0; i < 10; i++) sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            cardSprites = ScriptableObject.CreateInstance<FixedSpriteDictionary>();
            Set(cardSprites, "_sprites", sprites);
        }
        var card = new GameObject(field, typeof(CardItemDeformed));
        card.transform.SetParent(owner.transform);
        Set(card.GetComponent<CardItemDeformed>(), "_elements", cardSprites);
        Set(card.GetComponent<CardItemDeformed>(), "_frames", cardSprites);
        Parts(card.GetComponent<CardItemDeformed>(), "_illust", "_element", "_frame");
        Set(owner, field, card.GetComponent<CardItemDeformed>());
    }
}
