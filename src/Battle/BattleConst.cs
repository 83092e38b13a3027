/*
 * Constants shared by the battle code: API error codes, sound effect keys, a skill timing key,
 * element colour palettes and layer names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public static class BattleConst
    {
        public static class ApiExceptionCode
        {
            public const int BattleSkillTargetRequired = 90000;
            public const int NotMeetsTheRequirementsToSkill = 90001;
            public const int NotEnoughCostToSkill = 90002;
        }

        public static class SE
        {
            public const string Summon = "SE_75";
            public const string LegendRareSummon = "SE_76";
            public const string Trigger = "SE_77";
            public const string HandSelection = "SE_78";
            public const string Button = "SE_79";
            public const string BattleIn = "SE_116";
        }

        public static class SkillTiming
        {
            public const string OnTriggerUse = "on_trigger_use";
        }

        /// <summary>
        /// Indexed by element number 0 to 6 as the line comments show; each 0–255 channel is
        /// divided by 255 to give Unity's 0–1 colour range.
        /// </summary>
        public static List<Color> ELEMENT_COLOR = new List<Color>()
        {
            new Color(255f/255f, 255f/255f, 255f/255f, 255f/255f),  // 無 白
	        new Color(230f/255f, 0f/255f, 18f/255f, 255f/255f),     // 火 赤
	        new Color(0f/255f, 104f/255f, 183f/255f, 255f/255f),    // 水 青
	        new Color(243f/255f, 152f/255f, 0f/255f, 255f/255f),    // 風 黄色
	        new Color(34f/255f, 172f/255f, 56f/255f, 255f/255f),    // 木 緑
	        new Color(183f/255f, 170f/255f, 0f/255f, 255f/255f),    // 土 金
	        new Color(96f/255f, 25f/255f, 134f/255f, 255f/255f)     // 闇 紫
	    };

        /// <summary>
        /// Lighter versions of the same seven colours, in the same order;
        /// BattleCardItem.GetElementColor reads this list.
        /// </summary>
        public static List<Color> ELEMENT_COLOR_LIGHT = new List<Color>()
        {
            new Color(255f/255f, 255f/255f, 255f/255f, 255f/255f),  // 無 白
	        new Color(255f/255f, 184f/255f, 190f/255f, 255f/255f),  // 火 赤
	        new Color(174f/255f, 220f/255f, 255f/255f, 255f/255f),  // 水 青
	        new Color(255f/255f, 207f/255f, 127f/255f, 255f/255f),  // 風 黄色
	        new Color(173f/255f, 255f/255f, 186f/255f, 255f/255f),  // 木 緑
	        new Color(248f/255f, 255f/255f, 139f/255f, 255f/255f),  // 土 金
	        new Color(214f/255f, 173f/255f, 236f/255f, 255f/255f)   // 闇 紫
	    };

        /// <summary>
        /// Passed to LayerMask.NameToLayer, so they must match layer names defined in the project;
        /// otherwise NameToLayer returns -1.
        /// </summary>
        public static string BATTLE_FIELD_LAYER = "BattleField";
        public static string BATTLE_FIELD_UI = "BattleUI";
        public static string PARTICLES_LAYER = "BattleEffect";
    }
}
