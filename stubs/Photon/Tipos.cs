// Stand-in for Photon's shared types: ExitGames.Client.Photon (Hashtable, DebugLevel,
// ConnectionProtocol), Photon.Realtime (Player, Room, RoomOptions, DisconnectCause, AppSettings),
// Photon.Chat (ChatAppSettings, ChatClient), and the empty namespaces that the game imports.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object chave]
        {
            // Photon's DisconnectCause has many more values than the two defined here.
            get => TryGetValue(chave, out var v) ? v : null;
            set => base[chave] = value;
        }
    }

    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }
    public enum ConnectionProtocol { Udp, Tcp, WebSocket, WebSocketSecure }
}

namespace ExitGames.Client.Photon.StructWrapping { internal static class Vazio { } }
namespace Photon.Pun.UtilityScripts { internal static class Vazio { } }
namespace ScriptableObjectArchitecture { internal static class Vazio { } }

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; set; } = "";
        /// <summary>Assigned directly, the table stays on this client.</summary>
        public Hashtable CustomProperties { get; set; } = new Hashtable();
    }

    public class Room
    {
        public string Name { get; internal set; }
    }

    public class RoomOptions
    {
        public int PlayerTtl { get; set; }
    }

    public enum DisconnectCause { ExceptionOnConnect, ServerTimeout }

    public class AppSettings
    {
        public string AppIdRealtime { get; set; }
        public string AppIdChat { get; set; }
        public string AppVersion { get; set; }
        public string FixedRegion { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string ProxyServer { get; set; }
        public ConnectionProtocol Protocol { get; set; }
        public bool EnableProtocolFallback { get; set; }
        public DebugLevel NetworkLogging { get; set; }
        public bool IsBestRegion => string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => string.IsNullOrEmpty(Server);
    }
}

namespace Photon.Chat
{
    public class ChatAppSettings
    {
        public string AppIdChat { get; set; }
        public string AppVersion { get; set; }
        public string FixedRegion { get; set; }
        public DebugLevel NetworkLogging { get; set; }
        public ConnectionProtocol Protocol { get; set; }
        public bool EnableProtocolFallback { get; set; }
        public string Server { get; set; }
        public ushort Port { get; set; }
        public string ProxyServer { get; set; }
    }

    /// <summary>
    /// ChatClient has no members here, while Photon's connects to the chat service, subscribes to
    /// channels and sends messages.
    /// </summary>
    public class ChatClient { }
}

namespace Photon.Chat.Demo
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>Stand-in for the chat demo's window: it shows the channel that it is given.</summary>
    public class ChatGui : MonoBehaviour
    {
        public void ShowChannel(string channelName)
        {
            // This only writes the name into a child Text named Canal, and Transform.Find makes
            // that child when it is missing. Photon's demo window looks the channel up in its
            // ChatClient and shows the channel's messages.
            transform.Find("Canal").GetComponent<Text>().text = channelName;
        }
    }
}
