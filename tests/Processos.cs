using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

// Xunit: one game at a time, since every test uses the server stand-in's fixed ports.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A program of the repository run as a player or server would run it, read line by line.</summary>
public class Processo : IDisposable
{
    public static readonly string Raiz = Subir(AppContext.BaseDirectory);
    static readonly string Config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";

    static string Subir(string pasta) => File.Exists(Path.Combine(pasta, "Judo.slnx")) ? pasta : Subir(Path.GetDirectoryName(pasta.TrimEnd('/')));

    readonly Process processo;
    readonly List<string> linhas = new List<string>();

    public Processo(string projeto, string argumentos)
    {
        var dll = Path.Combine(Raiz, projeto, "bin", Config, "net10.0", Path.GetFileName(projeto) + ".dll");
        processo = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + argumentos)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            StandardOutputEncoding = System.Text.Encoding.UTF8,
        });
        processo.OutputDataReceived += (_, e) => { if (e.Data != null) lock (linhas) linhas.Add(e.Data); };
        processo.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (linhas) linhas.Add("stderr: " + e.Data); };
        processo.BeginOutputReadLine();
        processo.BeginErrorReadLine();
    }

    public List<string> Linhas { get { lock (linhas) return linhas.ToList(); } }
    public int Marca => Linhas.Count;

    public void Enviar(params string[] entrada)
    {
        foreach (var l in entrada) processo.StandardInput.WriteLine(l);
        processo.StandardInput.Flush();
    }

    /// <summary>The first line from <paramref name="desde"/> on that holds the text.</summary>
    public string Esperar(string trecho, int desde = 0, int segundos = 30)
    {
        var i = Indice(trecho, desde, segundos);
        return Linhas[i];
    }

    /// <summary>Where that line is.</summary>
    public int Indice(string trecho, int desde = 0, int segundos = 30)
    {
        var fim = DateTime.Now.AddSeconds(segundos);
        while (DateTime.Now < fim)
        {
            var i = Linhas.Skip(desde).ToList().FindIndex(x => x.Contains(trecho));
            if (i >= 0) return desde + i;
            Thread.Sleep(50);
        }
        throw new TimeoutException("sem \"" + trecho + "\"; últimas linhas:\n" + string.Join("\n", Linhas.Skip(Math.Max(desde, Linhas.Count - 40))));
    }

    /// <summary>Runs the lines and waits until the host has passed them and shown their frame.</summary>
    public int Executar(params string[] entrada)
    {
        var marca = Marca;
        Enviar(entrada);
        Enviar("wait 0.1");
        Esperar("> wait 0.1", marca);
        Thread.Sleep(150);
        return marca;
    }

    public string Ultima(string inicio, int desde = 0) => Linhas.Skip(desde).LastOrDefault(l => l.StartsWith(inicio));

    public void Dispose()
    {
        try { processo.StandardInput.Close(); if (!processo.WaitForExit(3000)) processo.Kill(true); } catch (Exception) { }
    }
}

/// <summary>The server stand-in on its default ports, with its data file or a changed copy.</summary>
public class Servidor : Processo
{
    public static JObject Dados() => JObject.Parse(File.ReadAllText(Path.Combine(Raiz, "stubs", "Server", "dados.json")));

    public Servidor(JObject dados = null) : base("stubs/Server", Argumentos(dados))
    {
        Esperar("Servidor:");
    }

    static string Argumentos(JObject dados)
    {
        if (dados == null) return "";
        var arquivo = Path.Combine(Path.GetTempPath(), "judo-dados-" + Guid.NewGuid() + ".json");
        File.WriteAllText(arquivo, dados.ToString());
        return "5055 5080 \"" + arquivo + "\"";
    }
}

/// <summary>One player's host.</summary>
public class Jogador : Processo
{
    public readonly string Nome;

    public Jogador(string nome, string cena = "") : base("Host", cena)
    {
        Nome = nome;
    }

    /// <summary>Lobby: nickname, avatar (dropdown index), area and class, then create or enter.</summary>
    public void Area(bool criar, int avatar = 0, int area = 0, int classe = 1)
    {
        Esperar("Log: Conexão bem sucedida!");
        Executar("type Nickname " + Nome, "choose Avatar " + avatar, "choose Area " + area, "choose Classe " + classe, criar ? "click CriarArea" : "click Entrar");
    }

    /// <summary>Rolls the dice on the player's turn and returns its face.</summary>
    public int Dado()
    {
        var marca = Marca;
        Enviar("click Dado");
        Esperar("Rodape: " + Nome + " está jogando", marca);
        return int.Parse(Ultima("Dado (imagem): Images/dado0", marca).Substring("Dado (imagem): Images/dado0".Length));
    }

    static readonly string[] Grade =
    {
        "01 01 03 04 05 05 07 08", "02 02 03 04 06 06 07 08", "09 10 11 11 13 14 15 15", "09 10 12 12 13 14 16 16",
        "17 17 19 20 21 21 23 24", "18 18 19 20 22 22 23 24", "25 26 27 27 29 30 31 31", "25 26 28 28 29 30 32 32",
    };

    public static string Peca(int lin, int col) => lin < 0 || col < 0 || lin > 7 || col > 7 ? null : "Tat" + Grade[lin].Split(' ')[col];

    /// <summary>The fighter's cell, from the last status line ("Lin: 01 Col: 00" is row 0, off the board).</summary>
    public (int lin, int col) Posicao()
    {
        var s = Ultima("Status: Lin: ");
        return (int.Parse(s.Substring(13, 2)) - 1, int.Parse(s.Substring(21, 2)) - 1);
    }

    /// <summary>
    /// Arrows that walk <paramref name="passos"/> new tiles from the fighter's cell, as PadClick
    /// counts them, avoiding the given tiles (but ending on <paramref name="alvo"/> when given).
    /// With <paramref name="semSaida"/>, at most that many tiles to a cell with no way out, as
    /// GameBoard.GetConsegueMover sees it, and then the refused arrow.
    /// </summary>
    public List<string> Rota(int passos, ISet<string> evitar = null, string alvo = null, bool semSaida = false)
    {
        evitar ??= new HashSet<string>();
        var (lin, col) = Posicao();
        var inicio = Peca(lin, col);
        var caminho = new HashSet<string>(inicio == null ? new[] { "Tat12", "Tat13", "Tat20", "Tat21" } : new[] { inicio });
        var rota = new List<string>();
        var setas = new[] { ("PadRight", 0, 1), ("PadDown", 1, 0), ("PadLeft", 0, -1), ("PadUp", -1, 0) };
        string Vizinha(int l, int c, int dl, int dc) => Peca(l + dl, c + dc) == Peca(l, c) ? Peca(l + 2 * dl, c + 2 * dc) : Peca(l + dl, c + dc);
        bool Busca(int l, int c, string atual, int feitos)
        {
            if (semSaida && feitos > 0 && setas.All(s => Vizinha(l, c, s.Item2, s.Item3) is not string p || caminho.Contains(p)))
            {
                rota.Add(setas.First(s => Peca(l + s.Item2, c + s.Item3) != atual).Item1);
                return true;
            }
            if (feitos == passos) return !semSaida && (alvo == null || atual == alvo);
            if (rota.Count >= 14) return false;
            foreach (var (seta, dl, dc) in setas)
            {
                var p = Peca(l + dl, c + dc);
                if (p == null || (atual == null && dl != 0)) continue;
                bool nova = p != atual;
                if (nova && (caminho.Contains(p) || (evitar.Contains(p) && !(p == alvo && feitos + 1 == passos)))) continue;
                if (!nova && rota.Count > 0 && Math.Abs(Array.FindIndex(setas, x => x.Item1 == rota[^1]) - Array.FindIndex(setas, x => x.Item1 == seta)) == 2) continue;
                rota.Add(seta);
                if (nova) caminho.Add(p);
                if (Busca(l + dl, c + dc, p, feitos + (nova ? 1 : 0))) return true;
                rota.RemoveAt(rota.Count - 1);
                if (nova) caminho.Remove(p);
            }
            return false;
        }
        return Busca(lin, col, inicio, 0) ? rota : null;
    }

    /// <summary>Walks the dice's tiles (see Rota); returns the last tile.</summary>
    public string Andar(int passos, ISet<string> evitar = null, string alvo = null)
    {
        var rota = Rota(passos, evitar, alvo) ?? throw new InvalidOperationException("sem rota de " + passos + " a partir de " + Posicao());
        foreach (var seta in rota) Executar("click " + seta);
        var (lin, col) = Posicao();
        return Peca(lin, col);
    }

    /// <summary>Creates the area alone and starts: the first turn is the player's.</summary>
    public static Jogador Solo(string nome = "Ana", int classe = 3)
    {
        var j = new Jogador(nome);
        j.Area(true, avatar: 2, classe: classe);
        j.Esperar("PanelPrincipal/Comecar [mostra]");
        j.Enviar("click Comecar");
        j.Esperar("Rodape: SUA VEZ");
        return j;
    }

    /// <summary>The four answers shown, as text or as images (each card's end clears them).</summary>
    public void EsperarRespostas(int desde)
    {
        var fim = DateTime.Now.AddSeconds(30);
        while (!Linhas.Skip(desde).Any(l => (l.StartsWith("CardResposta/Resposta04/Text: ") && l.Length > 30)
            || (l.StartsWith("CardResposta/Resposta04/Image (imagem): ") && !l.EndsWith("Images/nenhuma"))))
        {
            if (DateTime.Now > fim) throw new TimeoutException("sem as respostas; últimas linhas:\n" + string.Join("\n", Linhas.Skip(Math.Max(desde, Linhas.Count - 40))));
            Thread.Sleep(50);
        }
    }

    /// <summary>A turn: dice, the walk, the card; returns where its output starts.</summary>
    public int Jogada(ISet<string> evitar = null, string alvo = null)
    {
        var marca = Marca;
        Andar(Dado(), evitar, alvo);
        return marca;
    }

    /// <summary>Waits for the answers and clicks the right one (or a wrong one), after some seconds.</summary>
    public void Responder(bool certa, int desde, int segundos = 0)
    {
        EsperarRespostas(desde);
        Thread.Sleep(300 + 1000 * segundos);
        var resposta = Enumerable.Range(1, 4).First(i => (Ultima("CardResposta/Resposta0" + i + "/Correto:") == "CardResposta/Resposta0" + i + "/Correto: S") == certa);
        Enviar("click Resposta0" + resposta);
    }
}

/// <summary>Two players in one area, Ana the owner; the game started and Ana in turn.</summary>
public class Dupla : IDisposable
{
    public readonly Servidor Servidor;
    public readonly Jogador Ana, Bia;
    public int MarcaBia;

    public Dupla(JObject dados = null)
    {
        Servidor = new Servidor(dados);
        Ana = new Jogador("Ana");
        Bia = new Jogador("Bia");
        Ana.Area(true, avatar: 2, classe: 3);
        Ana.Esperar("PanelPrincipal/Comecar [mostra]");
        Bia.Area(false, avatar: 4, classe: 3);
        Ana.Esperar("GestorDeRede/Jogador02/Nick: 2 - Bia");
        Ana.Enviar("click Comecar");
        Ana.Esperar("Rodape: SUA VEZ");
        Bia.Esperar("Rodape: Ana está jogando");
    }

    public static string Tatame(Jogador j) => Jogador.Peca(j.Posicao().lin, j.Posicao().col);

    public void Dispose()
    {
        Ana.Dispose();
        Bia.Dispose();
        Servidor.Dispose();
    }
}
