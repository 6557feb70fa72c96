// Stand-in for Photon.Pun (PhotonNetwork, PhotonView, MonoBehaviourPunCallbacks, RpcTarget, PunRPC):
// a client of the relay in stubs/Server, one JSON object a line over TCP. Values keep their .NET
// types across the network; received messages run in the frame loop, and wait while a scene loads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public enum RpcTarget { All, AllBuffered }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public class ServerSettings
    {
        public AppSettings AppSettings { get; set; }
    }

    public class PhotonView
    {
        internal GameObject dono;
        public void RPC(string methodName, RpcTarget target, params object[] parameters) => PhotonNetwork.EnviarRPC(dono, methodName, target, parameters ?? new object[0]);
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        PhotonView _view;
        public PhotonView photonView => _view ?? (_view = new PhotonView { dono = gameObject });
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }

    public static class PhotonNetwork
    {
        static ServerSettings _settings;
        static StreamWriter escritor;
        static readonly ConcurrentQueue<Action> recebidas = new ConcurrentQueue<Action>();
        static readonly List<Player> jogadores = new List<Player>();
        static int mestre;

        public static ServerSettings PhotonServerSettings => _settings ?? (_settings = new ServerSettings
        {
            AppSettings = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(Path.Combine(Resources.Pasta, "PhotonServerSettings.json")))
        });

        public static Player LocalPlayer { get; private set; } = new Player();
        public static Room CurrentRoom { get; private set; }
        public static Player[] PlayerList => jogadores.OrderBy(j => j.ActorNumber).ToArray();
        public static bool IsMasterClient => CurrentRoom != null && LocalPlayer.ActorNumber == mestre;

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set { LocalPlayer.NickName = value; if (CurrentRoom != null) Enviar(new JObject { ["op"] = "nick", ["nick"] = value }); }
        }

        public static bool ConnectUsingSettings()
        {
            var s = PhotonServerSettings.AppSettings;
            Motor.AntesDoUpdate = Despachar;
            try
            {
                var tcp = new TcpClient();
                tcp.Connect(s.Server, s.Port);
                escritor = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                new Thread(Ler) { IsBackground = true }.Start(new StreamReader(tcp.GetStream()));
                recebidas.Enqueue(() => Avisar(c => c.OnConnectedToMaster()));
                return true;
            }
            catch (Exception)
            {
                recebidas.Enqueue(() => Avisar(c => c.OnDisconnected(DisconnectCause.ExceptionOnConnect)));
                return false;
            }
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null) => Entrar("criar", roomName);
        public static bool JoinRoom(string roomName) => Entrar("entrar", roomName);

        static bool Entrar(string op, string sala) =>
            Enviar(new JObject { ["op"] = op, ["sala"] = sala, ["nick"] = LocalPlayer.NickName, ["props"] = Valor.Tabela(LocalPlayer.CustomProperties) });

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (CurrentRoom == null) return false;
            Enviar(new JObject { ["op"] = "sair" });
            CurrentRoom = null;
            jogadores.Clear();
            recebidas.Enqueue(() => Avisar(c => c.OnLeftRoom()));
            return true;
        }

        /// <summary>Merges the keys here and sends only those keys.</summary>
        public static bool SetPlayerCustomProperties(Hashtable propriedades)
        {
            foreach (var p in propriedades) LocalPlayer.CustomProperties[p.Key] = p.Value;
            Enviar(new JObject { ["op"] = "props", ["props"] = Valor.Tabela(propriedades) });
            recebidas.Enqueue(() => Avisar(c => c.OnPlayerPropertiesUpdate(LocalPlayer, propriedades)));
            return true;
        }

        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        internal static void EnviarRPC(GameObject view, string metodo, RpcTarget alvo, object[] args)
        {
            // Sent first, then run here: the RPCs that it sends while it runs follow it.
            Enviar(new JObject { ["op"] = "rpc", ["view"] = view.name, ["metodo"] = metodo, ["buffer"] = alvo == RpcTarget.AllBuffered, ["args"] = new JArray(args.Select(Valor.Codificar)) });
            Executar(view, metodo, args);
        }

        static void Executar(GameObject view, string metodo, object[] args)
        {
            foreach (var c in view.GetComponents<Component>())
            {
                var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == metodo && x.GetCustomAttribute<PunRPC>() != null);
                if (m == null) continue;
                var ps = m.GetParameters();
                var valores = ps.Select((p, i) => i < args.Length && args[i] != null && !p.ParameterType.IsInstanceOfType(args[i])
                    ? Convert.ChangeType(args[i], p.ParameterType) : (i < args.Length ? args[i] : p.DefaultValue)).ToArray();
                // As PUN does, an RPC method that returns IEnumerator runs as a coroutine.
                Motor.Proteger(() => { if (m.Invoke(c, valores) is System.Collections.IEnumerator rotina) ((MonoBehaviour)c).StartCoroutine(rotina); });
            }
        }

        static bool Enviar(JObject msg)
        {
            try { escritor.WriteLine(msg.ToString(Formatting.None)); return true; }
            catch (Exception) { return false; }
        }

        static void Ler(object leitor)
        {
            try
            {
                string linha;
                while ((linha = ((StreamReader)leitor).ReadLine()) != null)
                {
                    var msg = JObject.Parse(linha);
                    recebidas.Enqueue(() => Receber(msg));
                }
            }
            catch (Exception) { }
            recebidas.Enqueue(() => Avisar(c => c.OnDisconnected(DisconnectCause.ServerTimeout)));
        }

        /// <summary>Runs the received messages in the frame loop; they wait while a scene loads.</summary>
        static void Despachar()
        {
            while (!Motor.CenaPendente && recebidas.TryDequeue(out var acao)) acao();
        }

        static void Avisar(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var c in Motor.Componentes<MonoBehaviourPunCallbacks>()) Motor.Proteger(() => callback(c));
        }

        static Player Jogador(JToken j) => new Player { ActorNumber = (int)j["ator"], NickName = (string)j["nick"], CustomProperties = Valor.Tabela((JArray)j["props"]) };

        static void Receber(JObject msg)
        {
            var ator = (int?)msg["ator"] ?? 0;
            var outro = jogadores.FirstOrDefault(j => j.ActorNumber == ator);
            switch ((string)msg["op"])
            {
                case "entrou":
                    CurrentRoom = new Room { Name = (string)msg["sala"] };
                    LocalPlayer.ActorNumber = ator;
                    mestre = (int)msg["mestre"];
                    jogadores.Clear();
                    jogadores.Add(LocalPlayer);
                    jogadores.AddRange(msg["jogadores"].Select(Jogador).Where(j => j.ActorNumber != ator));
                    Avisar(c => c.OnJoinedRoom());
                    break;
                case "falhou":
                    if ((bool)msg["criar"]) Avisar(c => c.OnCreateRoomFailed((short)msg["codigo"], (string)msg["mensagem"]));
                    else Avisar(c => c.OnJoinRoomFailed((short)msg["codigo"], (string)msg["mensagem"]));
                    break;
                case "chegou":
                    var novo = Jogador(msg["jogador"]);
                    jogadores.Add(novo);
                    Avisar(c => c.OnPlayerEnteredRoom(novo));
                    break;
                case "saiu":
                    mestre = (int)msg["mestre"];
                    if (outro == null) break;
                    jogadores.Remove(outro);
                    Avisar(c => c.OnPlayerLeftRoom(outro));
                    break;
                case "nick":
                    if (outro != null) outro.NickName = (string)msg["nick"];
                    break;
                case "props":
                    if (outro == null) break;
                    var props = Valor.Tabela((JArray)msg["props"]);
                    foreach (var p in props) outro.CustomProperties[p.Key] = p.Value;
                    Avisar(c => c.OnPlayerPropertiesUpdate(outro, props));
                    break;
                case "rpc":
                    var view = Motor.Objeto((string)msg["view"]);
                    if (view != null) Executar(view, (string)msg["metodo"], msg["args"].Select(Valor.Decodificar).ToArray());
                    break;
            }
        }
    }

    /// <summary>A value with its .NET type, so that an int stays an int across the network.</summary>
    static class Valor
    {
        public static JToken Codificar(object v) => v switch
        {
            null => new JObject { ["t"] = "n" },
            int i => new JObject { ["t"] = "i", ["v"] = i },
            bool b => new JObject { ["t"] = "b", ["v"] = b },
            string s => new JObject { ["t"] = "s", ["v"] = s },
            int[] a => new JObject { ["t"] = "ia", ["v"] = new JArray(a) },
            float f => new JObject { ["t"] = "f", ["v"] = f },
            double d => new JObject { ["t"] = "d", ["v"] = d },
            char ch => new JObject { ["t"] = "c", ["v"] = ch.ToString() },
            _ => new JObject { ["t"] = "s", ["v"] = v.ToString() },
        };

        public static object Decodificar(JToken j) => (string)j["t"] switch
        {
            "i" => (int)j["v"],
            "b" => (bool)j["v"],
            "s" => (string)j["v"],
            "ia" => j["v"].Select(x => (int)x).ToArray(),
            "f" => (float)j["v"],
            "d" => (double)j["v"],
            "c" => ((string)j["v"])[0],
            _ => null,
        };

        public static JArray Tabela(Hashtable t) => new JArray(t.Select(p => new JArray(p.Key.ToString(), Codificar(p.Value))));

        public static Hashtable Tabela(JArray a)
        {
            var t = new Hashtable();
            foreach (var p in a ?? new JArray()) t[(string)p[0]] = Decodificar(p[1]);
            return t;
        }
    }
}
