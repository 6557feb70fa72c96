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
        var fim = DateTime.Now.AddSeconds(segundos);
        while (DateTime.Now < fim)
        {
            var l = Linhas.Skip(desde).FirstOrDefault(x => x.Contains(trecho));
            if (l != null) return l;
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

    /// <summary>Clicks the arrow until the step counter reaches the dice, or the step is refused.</summary>
    public void Andar(string seta, int passos)
    {
        for (int i = 0; i < 16; i++)
        {
            var marca = Executar("click " + seta);
            var contagem = Linhas.LastOrDefault(l => l.StartsWith("Passos: "));
            if (contagem == "Passos: " + passos || Linhas.Skip(marca).Any(l => l == "som: NO")) return;
        }
    }

    /// <summary>Waits for the answers and clicks the right one (or a wrong one).</summary>
    public void Responder(bool certa, int desde)
    {
        Esperar("CardResposta/Resposta04/Correto:", desde);
        Thread.Sleep(1500);
        var resposta = Enumerable.Range(1, 4).First(i => (Ultima("CardResposta/Resposta0" + i + "/Correto:", desde) == "CardResposta/Resposta0" + i + "/Correto: S") == certa);
        Enviar("click Resposta0" + resposta);
    }
}
