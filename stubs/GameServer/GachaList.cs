// Stand-in for the game's server API (part of the server stand-in): the gacha list (gachas?embed=items,currencies), which
// the home banners and the gacha top page read; the gacha rows are the server's state.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // {product_id, type (1 gacha, 2 deck), name, banner paths, details[], pickup_cards[]}
        public JArray Gachas = new JArray(new JObject
        {
            ["product_id"] = 1, ["type"] = 1, ["name"] = "スタンダードパック", ["banner_img_path"] = "gacha/gacha_001.png", ["combo_path"] = "",
            ["details"] = new JArray(), ["pickup_cards"] = new JArray(), ["rotating_banner_img_path"] = new JArray(), ["main_rotating_banner_img_path"] = "",
        });

        void AddGachaListRoutes()
        {
            Route("GET", "gachas", r =>
            {
                var reply = new JObject { ["gachas"] = Gachas };
                if (r.Embeds.Contains("currencies")) reply["currencies"] = r.Player.CurrencyList();
                if (r.Embeds.Contains("items")) reply["items"] = new JArray();
                return reply;
            });
        }
    }
}
