// Stand-in for the game's HTTP API server: one player's record, keyed by the uuid the client registers with (its auth key).
using System.Collections.Generic;

namespace GameServer
{
    public class Player
    {
        public int Id;
        public string Uuid;
        public string Nickname;
        public int Level = 1;
        public int Exp;
        public int Coins;
        public int Boxes;
        public List<string> Avatars = new List<string>();
        public string SelectedHero;
        /// <summary>The device info fields posted at registration.</summary>
        public Dictionary<string, string> Device = new Dictionary<string, string>();
    }
}
