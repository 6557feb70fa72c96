// Stand-in for the Photon cloud and the game's web service, both on 127.0.0.1.
//   dotnet run --project stubs/Server -- [relay port 5055] [web port 5080] [data file dados.json]
// The relay keeps rooms, actor numbers, the master client, nicknames, custom properties, and passes
// RPCs to the room's other players (AllBuffered ones kept and replayed to later joiners), one JSON
// object a line over TCP. The web service answers the paths that the game posts to from the data
// file; the stats calls keep what they get, write one line each and answer an id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class Jogador
{
    public int Ator;
    public string Nick = "";
    public JArray Props = new JArray();
    public StreamWriter Escritor;
    public Sala Sala;
}

class Sala
{
    public string Nome;
    public int ProximoAtor = 1;
    public List<Jogador> Jogadores = new List<Jogador>();
    public List<JObject> Buffer = new List<JObject>();
    public int Mestre => Jogadores.Count == 0 ? 0 : Jogadores.Min(j => j.Ator);
}

static class Program
{
    static readonly object trava = new object();
    static readonly Dictionary<string, Sala> salas = new Dictionary<string, Sala>();
    static JObject dados;
    static int proximoJogo = 1;
    static readonly List<string> estatisticas = new List<string>();

    static void Main(string[] args)
    {
        int portaRelay = args.Length > 0 ? int.Parse(args[0]) : 5055;
        int portaWeb = args.Length > 1 ? int.Parse(args[1]) : 5080;
        string arquivo = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "dados.json");
        dados = JObject.Parse(File.ReadAllText(arquivo));

        var relay = new TcpListener(IPAddress.Loopback, portaRelay);
        relay.Start();
        var web = new HttpListener();
        web.Prefixes.Add("http://127.0.0.1:" + portaWeb + "/");
        web.Start();
        new Thread(() => { while (true) { var c = relay.AcceptTcpClient(); new Thread(() => Conexao(c)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        Escrever("Servidor: relay 127.0.0.1:" + portaRelay + ", web http://127.0.0.1:" + portaWeb);
        while (true)
        {
            var ctx = web.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
        }
    }

    static void Escrever(string linha)
    {
        lock (trava) { Console.WriteLine(linha); Console.Out.Flush(); }
    }

    // ===== relay =====

    static void Conexao(TcpClient cliente)
    {
        var j = new Jogador { Escritor = new StreamWriter(cliente.GetStream()) { AutoFlush = true } };
        var leitor = new StreamReader(cliente.GetStream());
        try
        {
            string linha;
            while ((linha = leitor.ReadLine()) != null)
                lock (trava) Receber(j, JObject.Parse(linha));
        }
        catch (Exception) { }
        // The player leaves the room as soon as the connection ends. Photon instead keeps a player
        // inactive for the room's PlayerTtl.
        lock (trava) Sair(j);
        cliente.Close();
    }

    static void Mandar(Jogador j, JObject msg)
    {
        try { j.Escritor.WriteLine(msg.ToString(Formatting.None)); } catch (Exception) { }
    }

    static JObject Descricao(Jogador j) => new JObject { ["ator"] = j.Ator, ["nick"] = j.Nick, ["props"] = j.Props };

    static void Receber(Jogador j, JObject msg)
    {
        var op = (string)msg["op"];
        switch (op)
        {
            case "criar":
            case "entrar":
                var nome = (string)msg["sala"];
                salas.TryGetValue(nome, out var sala);
                if (op == "criar" && sala != null) { Mandar(j, new JObject { ["op"] = "falhou", ["criar"] = true, ["codigo"] = 32766, ["mensagem"] = "A game with the specified id already exist." }); return; }
                if (op == "entrar" && sala == null) { Mandar(j, new JObject { ["op"] = "falhou", ["criar"] = false, ["codigo"] = 32758, ["mensagem"] = "Game does not exist" }); return; }
                if (sala == null) salas[nome] = sala = new Sala { Nome = nome };
                Sair(j);
                j.Ator = sala.ProximoAtor++;
                j.Nick = (string)msg["nick"] ?? "";
                j.Props = (JArray)msg["props"] ?? new JArray();
                j.Sala = sala;
                foreach (var outro in sala.Jogadores) Mandar(outro, new JObject { ["op"] = "chegou", ["jogador"] = Descricao(j) });
                sala.Jogadores.Add(j);
                Mandar(j, new JObject { ["op"] = "entrou", ["sala"] = nome, ["ator"] = j.Ator, ["mestre"] = sala.Mestre, ["jogadores"] = new JArray(sala.Jogadores.Select(Descricao)) });
                foreach (var rpc in sala.Buffer) Mandar(j, rpc);
                Escrever("relay: " + nome + " ator " + j.Ator + " (" + j.Nick + ") entrou");
                break;
            case "sair":
                Sair(j);
                break;
            case "nick":
                j.Nick = (string)msg["nick"];
                ParaOutros(j, new JObject { ["op"] = "nick", ["ator"] = j.Ator, ["nick"] = j.Nick });
                break;
            case "props":
                foreach (JArray p in msg["props"])
                {
                    var antigo = j.Props.FirstOrDefault(x => (string)x[0] == (string)p[0]);
                    if (antigo != null) antigo.Remove();
                    j.Props.Add(p);
                }
                ParaOutros(j, new JObject { ["op"] = "props", ["ator"] = j.Ator, ["props"] = msg["props"] });
                break;
            case "rpc":
                var envio = new JObject { ["op"] = "rpc", ["view"] = msg["view"], ["metodo"] = msg["metodo"], ["args"] = msg["args"] };
                // Buffered RPCs stay in the room until the room is removed, even after their
                // sender leaves. By default, Photon removes a leaving player's cached events.
                if ((bool?)msg["buffer"] == true) j.Sala?.Buffer.Add(envio);
                ParaOutros(j, envio);
                break;
        }
    }

    static void ParaOutros(Jogador j, JObject msg)
    {
        if (j.Sala == null) return;
        foreach (var outro in j.Sala.Jogadores) if (outro != j) Mandar(outro, msg);
    }

    static void Sair(Jogador j)
    {
        var sala = j.Sala;
        if (sala == null) return;
        sala.Jogadores.Remove(j);
        j.Sala = null;
        Escrever("relay: " + sala.Nome + " ator " + j.Ator + " saiu");
        foreach (var outro in sala.Jogadores) Mandar(outro, new JObject { ["op"] = "saiu", ["ator"] = j.Ator, ["mestre"] = sala.Mestre });
        if (sala.Jogadores.Count == 0) salas.Remove(sala.Nome);
    }

    // ===== web service =====

    static void Atender(HttpListenerContext ctx)
    {
        string corpo;
        using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) corpo = r.ReadToEnd();
        var form = System.Web.HttpUtility.ParseQueryString(corpo);
        string resposta;
        int status = 200;
        try { resposta = Responder(ctx.Request.Url.AbsolutePath.ToLowerInvariant(), form); }
        catch (Exception e) { resposta = e.Message; status = 500; }
        if (resposta == null) { status = 404; resposta = "nao encontrado"; }
        var bytes = Encoding.UTF8.GetBytes(resposta);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    static int Int(System.Collections.Specialized.NameValueCollection form, string campo) => int.TryParse(form[campo], out var v) ? v : 0;

    static string Responder(string caminho, System.Collections.Specialized.NameValueCollection form)
    {
        switch (caminho)
        {
            case "/api/configuracao/find":
                return dados["configuracoes"].FirstOrDefault(c => (int)c["EmpIdf"] == Int(form, "EmpIdf") && (int)c["CfgIdf"] == Int(form, "CfgIdf"))?.ToString(Formatting.None);
            case "/api/judocardcat/findall":
                return dados["categorias"].ToString(Formatting.None);
            case "/api/judocard/findallonline":
                return new JArray(dados["cartas"].Where(c => (string)c["OnLine"] != "N")).ToString(Formatting.None);
            case "/api/judocard/findimggen":
                int idf = Int(form, "Idf");
                string img = form["ImgNom"] ?? "";
                // A card without an image gets its folder's generic one, "nenhuma".
                var achadas = new JArray(dados["cartas"].Where(c => idf != 0 ? (int)c["Idf"] == idf : (string)c["ImgNom"] == img).Select(c => c.DeepClone()));
                foreach (var c in achadas) if (string.IsNullOrEmpty((string)c["ImgNom"])) c["ImgNom"] = "nenhuma";
                return achadas.ToString(Formatting.None);
            case "/api/judocardresp/findallnome":
                return new JArray(dados["respostas"].Where(r => (int)r["CardIdf"] == Int(form, "Idf"))).ToString(Formatting.None);
        }
        if (!caminho.StartsWith("/api/gamestat")) return null;

        // Estatísticas: guarda o que chega, escreve uma linha e responde o id.
        int id = Int(form, "GbIdf");
        var linha = "stats: " + caminho.Substring(5) + " " + string.Join(" ", form.AllKeys.Where(k => k != null).Select(k => k + "=" + form[k]));
        lock (trava)
        {
            if (caminho == "/api/gamestat/create") id = proximoJogo++;
            estatisticas.Add(linha);
        }
        Escrever(linha + (caminho == "/api/gamestat/create" ? " -> " + id : ""));
        return id.ToString();
    }
}
