// Stand-in for the game's server API (part of the server stand-in): the lessons, each opened by clearing the one it
// names, and their results: a lesson is cleared by winning its battle (type 23, the lesson id as target), and its
// reward is given on the first clear.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public HashSet<int> ClearedLessons = new HashSet<int>();
    }

    public sealed partial class GameServer
    {
        // id, title, description, the lesson to clear first (0 none), reward: free gems
        public readonly List<(int Id, string Title, string Description, int After, int Gems)> Lessons = new List<(int, string, string, int, int)>
        {
            (1, "カードを出そう", "ユニットを出して攻撃する基本を学びます。", 0, 10),
            (2, "トリガーを使おう", "トリガーでユニットを強くする方法を学びます。", 1, 20),
        };

        void AddLessonRoutes()
        {
            Route("GET", "lesson", r => new JObject { ["lesson"] = new JArray(Lessons.Select(l => new JObject
            {
                ["lesson_id"] = l.Id, ["title"] = l.Title, ["thumbnail_img_path"] = $"lesson/lesson_{l.Id:D3}.png", ["description"] = l.Description,
                ["release_condition_id"] = l.After, ["item_type"] = 11, ["item_id"] = 0, ["num"] = l.Gems, ["status"] = LessonStatus(r.Player, l.Id, l.After),
            })) });
            Route("GET", "lesson/result/{id}", r =>
            {
                var player = r.Player;
                var id = int.Parse(r.Params["id"]);
                var lesson = Lessons.FirstOrDefault(l => l.Id == id);
                if (lesson.Id == 0 || LessonStatus(player, id, lesson.After) == 0) throw new ApiError(404, "Unknown lesson.");
                var battle = Battles.Values.LastOrDefault(b => b.Type == 23 && b.Target == id.ToString() && b.First.UserId == Uid(player) && b.Over);
                var reward = new JArray();
                var opened = new JArray();
                if (battle != null && battle.Winner == battle.First.UserId && player.ClearedLessons.Add(id))
                {
                    player.Currencies[11] += lesson.Gems;
                    reward.Add(new JObject { ["item_type"] = 11, ["item_id"] = 0, ["num"] = lesson.Gems, ["text"] = "ジェム" });
                    foreach (var l in Lessons.Where(l => l.After == id)) opened.Add(l.Id);
                }
                return new JObject { ["lesson"] = new JObject { ["reward"] = reward, ["new"] = opened } };
            });
        }

        // 0 locked, 1 open, 2 cleared
        static int LessonStatus(Player p, int id, int after) => p.ClearedLessons.Contains(id) ? 2 : after == 0 || p.ClearedLessons.Contains(after) ? 1 : 0;
    }
}
