/*
 * Fills a reusable profile panel from the shared user data. Name, costume image and leader card
 * come first, then stats chosen by the profile type. Every widget is optional: a null reference
 * skips that field, so one component can serve panels with different layouts. The multi top view
 * shows wins and best streak; rank match adds the current streak, points and a rank badge; friend
 * and room match show wins and streaks from one shared model.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ReuseProfile : MonoBehaviour
{
    /// <summary>
    /// Chooses which stats source SetInformation reads and which fields it fills.
    /// </summary>
    public enum ProfileType
    {
        MultiTop,
        RankMatch,
        FriendMatch,
        RoomMatch,
    }

    [SerializeField] Text _name;
    [SerializeField] Text _playerId;
    [SerializeField] Text _total;
    [SerializeField] Text _chain;
    [SerializeField] Text _maxChain;
    [SerializeField] Text _point;
    [SerializeField] Image _chara;
    [SerializeField] Image _rank;
    [SerializeField] CardItemDeformed _defCard;

    public void SetInformation(ProfileType displayType)
    {
        var common = SingletonMonoBehaviour<UserDataRepository>.Instance.common;
        if (_name != null)
        {
            _name.text = common.Name;
        }
        if (_chara != null)
        {
            // Subscribe starts the texture load and this method does not wait for it, so the image
            // may appear after it returns.
            SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(common.GetCostumePath(), ImageSize.M, _chara).Subscribe();
        }
        if (_defCard != null)
        {
            _defCard.SetImformation(common.GetLeaderCardMaster());
        }
        switch (displayType)
        {
            case ProfileType.MultiTop:
                // In this case the current-streak and point fields are left untouched, even when
                // those widgets are assigned.
                var detailStatus = SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleUserDataModel;
                if (_total != null)
                {
                    // The localized text is a format string whose {0} receives the win count.
                    _total.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalTotalNumberOfVictories"), detailStatus.Win);
                }
                if (_maxChain != null)
                {
                    _maxChain.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalMaximumNumberOfContests"), detailStatus.MaxWinningStreak);
                }
                break;
            case ProfileType.RankMatch:
                var rankMatchStatus = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchStatus;
                if (_total != null)
                {
                    _total.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalTotalNumberOfVictories"), rankMatchStatus.Win);
                }
                if (_chain != null)
                {
                    // The current streak uses a fixed format string instead of a localized key: a
                    // streak of 5 gives "5連勝中".
                    _chain.text = string.Format("{0}連勝中", rankMatchStatus.WinningStreak);
                }
                if (_maxChain != null)
                {
                    _maxChain.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalMaximumNumberOfContests"), rankMatchStatus.MaxWinningStreak);
                }
                if (_point != null)
                {
                    _point.text = string.Format("{0}pt", rankMatchStatus.Point);
                }
                if (_rank != null)
                {
                    // A title equal to god in any letter case uses the title alone, e.g. God gives
                    // Rank/God.png. Any other title gets the rank appended: a title T with rank 2
                    // gives Rank/T_2.png.
                    string path = rankMatchStatus.Title.ToLower().Equals("god") ? string.Format("Rank/{0}.png", rankMatchStatus.Title) : string.Format("Rank/{0}_{1}.png", rankMatchStatus.Title, rankMatchStatus.Rank);
                    SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.UnSpecified, _rank).Subscribe();
                }
                break;
            // Friend and room match fall through to one case and read the same multiStatusModel.
            case ProfileType.FriendMatch:
            case ProfileType.RoomMatch:
                var multiStatusModel = SingletonMonoBehaviour<UserDataRepository>.Instance.multiStatusModel;
                if (_total != null)
                {
                    _total.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalTotalNumberOfVictories"), multiStatusModel.Win);
                }
                if (_chain != null)
                {
                    _chain.text = string.Format("{0}連勝中", multiStatusModel.WinningStreak);
                }
                if (_maxChain != null)
                {
                    _maxChain.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_InterpersonalMaximumNumberOfContests"), multiStatusModel.MaxWinningStreak);
                }
                break;
        }
    }
}
