// Stand-in for TNet's Channel and Player (Tasharen Networking): a channel keeps the settings it was created with, its
// host and the other players in it (none here, as no one else can join).
using System.Collections.Generic;

namespace TNet
{
    public class Channel
    {
        public readonly int id;
        /// <summary>The level name given at creation (the game puts its settings string here).</summary>
        public readonly string level;
        public readonly string password;
        public readonly bool persistent;
        public readonly int playerLimit;
        public readonly Player host;
        /// <summary>The players in the channel other than the local one.</summary>
        public readonly List<Player> players = new List<Player>();

        public Channel(int id, string level, string password, bool persistent, int playerLimit, Player host)
        {
            this.id = id;
            this.level = level;
            this.password = password;
            this.persistent = persistent;
            this.playerLimit = playerLimit;
            this.host = host;
        }
    }

    public class Player
    {
        public readonly int id;
        public string name;

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
