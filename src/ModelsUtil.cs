/*
 * Extension helpers that decide whether a card is shown under a category filter and what number it
 * sorts by. Each filter is a map from category to option key to on or off. User-card overloads
 * resolve the card's master record and reuse the master logic, except for Num, which only the user
 * card holds.
 */
using System.Linq;
using System.Collections.Generic;

public static class ModelsUtil
{
    /// <summary>
    /// フィルターをかけた時に表示対象になるかどうかを判定する。
    /// </summary>
    /// <param name="model">カードマスター</param>
    /// <param name="filter">フィルター</param>
    public static bool GetFilterResult(this MasterCardModel model, Dictionary<FilterCategory, Dictionary<int, bool>> filter)
    {
        // The method returns false at the first category that rejects the card, so reaching the
        // end means every category passed.
        var result = true;

        // Element, race and rarity are shifted down by one to match the filter keys, while cost
        // and level are used as they are; for example, Element 2 looks up key 1.
        var elementId = model.Element - 1;
        // A category applies only if it is present with at least one option on, so an all-off
        // category passes every card. A card whose key is absent also passes, and a null filter
        // throws.
        if (filter.ContainsKey(FilterCategory.Element) &&
            filter[FilterCategory.Element].Any(x => x.Value == true) &&
            filter[FilterCategory.Element].ContainsKey(elementId) &&
            !filter[FilterCategory.Element][elementId])
        {
            return false;
        }

        var raceId = model.Race - 1;
        if (filter.ContainsKey(FilterCategory.Race) &&
            filter[FilterCategory.Race].Any(x => x.Value == true) &&
            filter[FilterCategory.Race].ContainsKey(raceId) &&
            !filter[FilterCategory.Race][raceId])
        {
            return false;
        }

        var cost = model.Cost;
        if (filter.ContainsKey(FilterCategory.Cost) &&
            filter[FilterCategory.Cost].Any(x => x.Value == true) &&
            filter[FilterCategory.Cost].ContainsKey(cost) &&
            !filter[FilterCategory.Cost][cost])
        {
            return false;
        }

        var rarityId = model.Rarity - 1;
        if (filter.ContainsKey(FilterCategory.Rarity) &&
            filter[FilterCategory.Rarity].Any(x => x.Value == true) &&
            filter[FilterCategory.Rarity].ContainsKey(rarityId) &&
            !filter[FilterCategory.Rarity][rarityId])
        {
            return false;
        }

        var level = model.Level;
        if (filter.ContainsKey(FilterCategory.Level) &&
            filter[FilterCategory.Level].Any(x => x.Value == true) &&
            filter[FilterCategory.Level].ContainsKey(level) &&
            !filter[FilterCategory.Level][level])
        {
            return false;
        }

        return result;
    }

    /// <summary>
    /// フィルターをかけた時に表示対象になるかどうかを判定する。
    /// </summary>
    /// <param name="model">カード情報</param>
    /// <param name="filter">フィルター</param>
    public static bool GetFilterResult(this UserCardModel model, Dictionary<FilterCategory, Dictionary<int, bool>> filter)
    {
        return GetFilterResult(model.GetCardMaster(), filter);
    }

    public static int GetSortResult(this MasterCardModel model, SortCategory category, int optionalUserNum = 0)
    {
        // Returns the raw field for the category, falls back to CardId for any other category, and
        // for Num returns optionalUserNum, which is 0 when omitted.
        switch (category)
        {
            case SortCategory.Element:
                return model.Element;
            case SortCategory.Cost:
                return model.Cost;
            case SortCategory.Power:
                return model.Power;
            case SortCategory.Rarity:
                return model.Rarity;
            case SortCategory.Race:
                return model.Race;
            case SortCategory.Num:
                return optionalUserNum;
            case SortCategory.Level:
                return model.Level;
            default:
                return model.CardId;
        }
    }

    /// <summary>
    /// This is not an extension method, so it must be called as ModelsUtil.GetSortResult(card,
    /// category).
    /// </summary>
    public static int GetSortResult(UserCardModel model, SortCategory category)
    {
        // NOTE: マスター非依存のものだけ列挙する
        if (category == SortCategory.Num)
        {
            return model.Num;
        }

        return GetSortResult(model.GetCardMaster(), category);
    }

    private static bool ContainsKey<T, U, V>(Dictionary<T, Dictionary<U, V>> self, T key1, U key2)
    {
        // Short-circuiting skips self[key1] when key1 is absent, because that indexer would throw
        // KeyNotFoundException.
        return self.ContainsKey(key1) && self[key1].ContainsKey(key2);
    }
}
