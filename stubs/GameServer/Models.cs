// Stand-in for the game's HTTP API server: the catalog entries it serves (heroes, box and coin bundles, news).
using System.Collections.Generic;

namespace GameServer
{
    public class HeroEntry
    {
        public string Id;
        public string Rank;
        public int SkinId;
        public Dictionary<string, int> Bonus = new Dictionary<string, int>();
        public bool Hidden;
    }

    /// <summary>Count is every box the bundle gives, Bonus included.</summary>
    public class BoxBundle
    {
        public string Id;
        public int Count;
        public int Bonus;
        public int Price;
    }

    public class CoinBundle
    {
        public string Id;
        public int Coins;
        public string Price;
        public string Channel;
        public bool RemovesAds;
    }

    public class NewsItem
    {
        public string Url;
        public int Version;
    }
}
