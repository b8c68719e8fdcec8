// Stands in for the game's server: what it keeps of one player account, in memory only.
using System.Collections.Generic;

namespace GameServer
{
    internal sealed class Account
    {
        /// <summary>The account id issued at activation; the game sends it as "aid".</summary>
        public string Id;

        /// <summary>The contact id issued with the account; others see the player under it.</summary>
        public string ContactId;

        /// <summary>The player's share code, issued when first asked for; null until then.</summary>
        public string Code;

        /// <summary>What the player last reported of itself (AdvertisingEvent).</summary>
        public long Level, Score, HitCount, MatchTime, ClientTime;
        public string Language, AdId;

        /// <summary>Social network name to the token the player connected with.</summary>
        public readonly Dictionary<string, string> Links = new Dictionary<string, string>();

        /// <summary>Backups by request path (te + category).</summary>
        public readonly Dictionary<string, Backup> Backups = new Dictionary<string, Backup>();

        /// <summary>Share codes of other players this player has redeemed.</summary>
        public readonly HashSet<string> Redeemed = new HashSet<string>();

        /// <summary>What polling hands to the player: an entry for each redemption of its code, until it expires.</summary>
        public readonly List<Timing> Timings = new List<Timing>();

        public sealed class Backup
        {
            public byte[] Content;
            public string Md5;
            public long Version;
            public string ContentType;
        }

        /// <summary>One TimingInfo of the game: "ex" expiry (unix seconds), "tid", "tc" (what it grants), "nc".</summary>
        public sealed class Timing
        {
            public long Expiry;
            public long TraceId;
            public string Category;
            public string NodeCode;
        }
    }
}
