// The host: does Unity's part for one player. It registers the scenes, loads Lobby (or the scene
// named as argument), runs about 30 frames a second and takes one input line at a time:
//   click NAME | key KEY | type NAME TEXT | choose NAME INDEX | slide NAME VALUE | wait SECONDS
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Cenas.Registrar();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Lobby");

        var linhas = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) linhas.Add(l); linhas.CompleteAdding(); }) { IsBackground = true }.Start();

        var relogio = Stopwatch.StartNew();
        double esperarAte = 0;
        while (!Motor.Encerrado)
        {
            var inicio = relogio.Elapsed.TotalSeconds;
            if (inicio >= esperarAte)
            {
                if (linhas.TryTake(out var linha)) esperarAte = inicio + Executar(linha);
                else if (linhas.IsCompleted) break;
            }
            Motor.Quadro();
            var resto = 1.0 / 30 - (relogio.Elapsed.TotalSeconds - inicio);
            if (resto > 0) Thread.Sleep(TimeSpan.FromSeconds(resto));
        }
        Motor.Descarregar();
        return 0;
    }

    /// <summary>Runs one input line; returns the seconds to wait before the next one.</summary>
    public static double Executar(string linha)
    {
        var partes = linha.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length == 0 || partes[0].StartsWith("#")) return 0;
        Motor.Escrever("> " + linha.Trim());
        var go = partes.Length > 1 ? GameObject.Find(partes[1]) : null;
        switch (partes[0])
        {
            case "wait":
                return double.Parse(partes[1], CultureInfo.InvariantCulture);
            case "key":
                Input.Pressionar(Enum.Parse<KeyCode>(partes[1]));
                return 0;
        }
        if (go == null)
        {
            Motor.Escrever("host: " + (partes.Length > 1 ? partes[1] : "?") + " não está na tela");
            return 0;
        }
        switch (partes[0])
        {
            case "click": Clicar(go); break;
            case "type": go.GetComponent<Text>().text = partes.Length > 2 ? partes[2] : ""; break;
            case "choose":
                var dd = go.GetComponent<Dropdown>();
                dd.value = int.Parse(partes[2]);
                Motor.Escrever(partes[1] + ": " + dd.options[dd.value].text);
                break;
            case "slide":
                var s = go.GetComponent<Slider>();
                s.value = float.Parse(partes[2], CultureInfo.InvariantCulture);
                Motor.Proteger(() => s.onValueChanged.Invoke());
                break;
            default:
                Motor.Escrever("host: comando desconhecido " + partes[0]);
                break;
        }
        return 0;
    }

    static T Acima<T>(GameObject go) where T : class
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var c = t.gameObject.GetComponents<T>().FirstOrDefault(x => !(x is Behaviour b) || b.enabled);
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>A left click on the object, as Unity's event system passes it on.</summary>
    public static void Clicar(GameObject go)
    {
        var dados = new PointerEventData { clickCount = 1 };
        for (var t = go.transform; t != null; t = t.parent) dados.hovered.Add(t.gameObject);
        Input.Pressionar(KeyCode.Mouse0);
        Input.mousePosition = go.transform.position;
        var baixo = Acima<IPointerDownHandler>(go);
        if (baixo != null)
        {
            Motor.Proteger(() => baixo.OnPointerDown(dados));
            foreach (var cima in ((Component)baixo).gameObject.GetComponents<IPointerUpHandler>()) Motor.Proteger(() => cima.OnPointerUp(dados));
        }
        var clique = Acima<IPointerClickHandler>(go);
        if (clique != null) Motor.Proteger(() => clique.OnPointerClick(dados));
        var botao = Acima<Button>(go);
        if (botao != null) Motor.Proteger(() => botao.onClick.Invoke());
    }
}
