// Stand-in for TNet's TNManager (Tasharen Networking, the multiplayer client): one local player and no server. Channel
// calls are answered locally: a created channel is joined by the local player alone (its host) at the start of the next
// frame, when isJoiningChannel turns false and onJoinChannel is called. Nothing is sent over the network.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace TNet
{
    public static class TNManager
    {
        static readonly Dictionary<int, Channel> s_Joined = new Dictionary<int, Channel>();
        static readonly List<Player> s_NoPlayers = new List<Player>();
        static Player s_Player = new Player(1, "Guest");
        static int s_NextChannelID = 1;
        static int s_PendingJoins;

        /// <summary>The local player.</summary>
        public static Player player => s_Player;

        /// <summary>The id of the channel joined last (0 before any).</summary>
        public static int lastChannelID { get; private set; }

        /// <summary>True from a channel call until it is answered (the start of the next frame).</summary>
        public static bool isJoiningChannel => s_PendingJoins > 0;

        /// <summary>Stand-in hook: the channel made by the last CreateChannel call (its settings as given), or null.</summary>
        public static Channel lastCreatedChannel { get; private set; }

        /// <summary>Stand-in hook: called when a join is answered (channel id, success, error message or null).</summary>
        public static Action<int, bool, string> onJoinChannel;

        /// <summary>The joined channel with this id, or null.</summary>
        public static Channel GetChannel(int channelID) => s_Joined.TryGetValue(channelID, out var c) ? c : null;

        /// <summary>The other players in the channel (the local player is not listed); none when not in it.</summary>
        public static List<Player> GetPlayers(int channelID) => GetChannel(channelID)?.players ?? s_NoPlayers;

        /// <summary>True when the local player hosts the joined channel with this id.</summary>
        public static bool IsHosting(int channelID) => GetChannel(channelID)?.host == s_Player;

        /// <summary>Creates a channel and joins it; the join is answered at the start of the next frame.</summary>
        public static void CreateChannel(string levelName, bool persistent, int playerLimit, string password, bool leaveCurrentChannel)
        {
            var channel = new Channel(s_NextChannelID++, levelName, password, persistent, playerLimit, s_Player);
            lastCreatedChannel = channel;
            s_PendingJoins++;
            Frames.RunOnMainThread(() =>
            {
                s_PendingJoins--;
                if (leaveCurrentChannel) s_Joined.Clear();
                s_Joined[channel.id] = channel;
                lastChannelID = channel.id;
                onJoinChannel?.Invoke(channel.id, true, null);
            });
        }

        /// <summary>Stand-in hook: forgets all channels, callbacks and pending joins (between tests).</summary>
        public static void ResetStandIn()
        {
            s_Joined.Clear();
            s_Player = new Player(1, "Guest");
            s_NextChannelID = 1;
            s_PendingJoins = 0;
            lastChannelID = 0;
            lastCreatedChannel = null;
            onJoinChannel = null;
        }
    }
}
