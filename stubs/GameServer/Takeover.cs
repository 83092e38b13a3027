// Stand-in for the game's server API (part of the server stand-in): account takeover codes and serial codes,
// computed from the server's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public string TakeoverCode; // issued on request, good for one takeover
    }

    public sealed partial class GameServer
    {
        public Dictionary<string, int[]> SerialCodes = new Dictionary<string, int[]>(); // code -> card ids it grants
        public HashSet<string> UsedSerialCodes = new HashSet<string>();

        void AddTakeoverRoutes()
        {
            // The player's takeover code; 12 characters, so the client never takes it for a 9-character serial code.
            Route("GET", "auth/takeover", r =>
            {
                var p = r.Player;
                p.TakeoverCode ??= Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
                return new JObject { ["auth"] = new JObject { ["takeover_code"] = p.TakeoverCode } };
            });
            // Moves the player owning the code to this device's uuid, in place of the device's own player.
            Route("POST", "auth/takeover", r =>
            {
                var device = r.Player;
                var code = r.Form.GetValueOrDefault("takeover_code");
                var from = Players.Values.FirstOrDefault(p => !string.IsNullOrEmpty(code) && p.TakeoverCode == code)
                    ?? throw new ApiError(404, "The takeover code is not valid.");
                if (from == device) throw new ApiError(400, "This account is already on this device.");
                Players.Remove(from.Uuid);
                from.Uuid = device.Uuid;
                from.TakeoverCode = from.SessionId = null;
                Players[device.Uuid] = from;
                return new JObject();
            });
            Route("GET", "serialcode/{kind}/{code}", r =>
            {
                var p = Collector(r);
                var code = r.Params["code"];
                if (UsedSerialCodes.Contains(code)) throw new ApiError(409, "This serial code has already been used.");
                if (!SerialCodes.TryGetValue(code, out var cards)) throw new ApiError(404, "The serial code is not valid.");
                UsedSerialCodes.Add(code);
                return new JObject { ["serialcode"] = new JArray(cards.Select(id =>
                {
                    var owned = p.Collection.GetValueOrDefault(id);
                    p.Collection[id] = owned + 1;
                    return new JObject { ["card_id"] = id, ["new"] = owned == 0 ? 1 : 0 };
                })) };
            });
        }
    }
}
