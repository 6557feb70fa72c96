using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Game jobs (scene Principal) through the hosts as players run them.</summary>
public class JogoTests
{
    /// <summary>The server's data with AREA01's regular stock all in one category.</summary>
    public static JObject Dados(string catqde = "0,32,0,0,0,0", string cfgVlrNum = "1")
    {
        var dados = Servidor.Dados();
        dados["configuracoes"][0]["CfgVlrNum"] = cfgVlrNum;
        var areas = JObject.Parse((string)dados["configuracoes"][2]["CfgVlrStr"]);
        areas["areas"][0]["catqde"] = catqde;
        dados["configuracoes"][2]["CfgVlrStr"] = areas.ToString();
        return dados;
    }

    /// <summary>A board of sorte-ou-revés tiles whose only sorte card has that result.</summary>
    public static JObject SoSorte(string resultado)
    {
        var dados = Dados("0,0,0,0,0,32");
        ((JArray)dados["cartas"]).Where(c => (string)c["SorteReves"] != "" && (string)c["SorteReves"] != resultado).ToList().ForEach(c => c.Remove());
        return dados;
    }

    [Fact]
    public void G1_a_G6_e_G22_tabuleiro_vez_dado_passos_carta_resposta_e_estatisticas()
    {
        using var servidor = new Servidor(Dados());
        using var ana = Jogador.Solo();
        // G1: 32 tatames, "?" nos quatro do meio, placar e avatar; a partida é registrada
        Assert.Equal(28, ana.Linhas.Count(l => l.StartsWith("Tat") && l.EndsWith(": Fundamentos")));
        Assert.All(new[] { "Tat12", "Tat13", "Tat20", "Tat21" }, t => Assert.Contains(t + ": ?", ana.Linhas));
        Assert.Contains("Jogador_01/Nome: Ana", ana.Linhas);
        Assert.Contains("Jogador_01/Classe: SENIOR", ana.Linhas);
        Assert.Contains("MeuAvatar (imagem): Avatar/avatar03", ana.Linhas);
        servidor.Esperar("stats: gamestat/create GbJudoca=[\"Ana\"]");
        // G2: a vez
        Assert.Contains("Dado [mostra]", ana.Linhas);
        Assert.Contains("som: HAJIME", ana.Linhas);
        // G3, G4: dado e passos até o valor
        var marca = ana.Marca;
        int dado = ana.Dado();
        Assert.InRange(dado, 1, 6);
        // Passos recusados (NO): para cima fora do tabuleiro; de volta a um tatame já andado
        var recusa = ana.Executar("click PadUp");
        Assert.Contains("som: NO", ana.Linhas.Skip(recusa));
        var andados = new System.Collections.Generic.HashSet<string>();
        if (dado >= 2)
        {
            andados.Add("Tat01");
            ana.Executar("click PadRight", "click PadRight", "click PadRight");
            recusa = ana.Executar("click PadLeft");
            Assert.Contains("som: NO", ana.Linhas.Skip(recusa));
            Assert.Equal((0, 2), ana.Posicao());
            dado -= 2;
        }
        var tatame = dado == 0 ? "Tat03" : ana.Andar(dado, andados);
        dado = int.Parse(ana.Ultima("Passos: ").Split(": ")[1]);
        Assert.Contains("Passos: " + dado, ana.Linhas.Skip(marca));
        // G5: a carta da categoria do tatame final, da classe do jogador
        ana.Esperar("Card/Categoria: Fundamentos", marca);
        ana.Esperar("Card/Classe: SENIOR", marca);
        ana.Esperar("Card/SemImagem/Pergunta: ", marca);
        // G6: certa e rápida dá ippon; o painel fecha em 3 s e a vez volta
        ana.Responder(true, marca);
        ana.Esperar("MsgPanel/Msg: IPPON", marca);
        ana.Esperar("Jogador_01/Ippon/Ponto: 1", marca);
        ana.Esperar("PointPanel/PointImage (imagem): Images/ippon", marca);
        ana.Esperar("PointPanel [esconde]", marca);
        ana.Esperar("Rodape: SUA VEZ", marca);
        // G22: o detalhe da rodada e o placar
        var det = servidor.Esperar("GbPonto=ippon");
        Assert.Contains("GbCategoria=Fundamentos GbClasse=SENIOR", det);
        Assert.Contains("GbDado=" + dado, det);
        Assert.Contains("GbTatame=" + tatame, det);
        Assert.Matches("GbCardIdf=[1-9]", det);
        servidor.Esperar("\"jogplacar01\":\"1100-" + tatame);
    }
}

/// <summary>Rules that the solo jobs rest on, each through a player's host.</summary>
public class JogoSoloTests
{
    static readonly System.Collections.Generic.HashSet<string> Surpresa = new System.Collections.Generic.HashSet<string> { "Tat12", "Tat13", "Tat20", "Tat21" };

    static int Jogada(Jogador ana)
    {
        ana.Esperar("Rodape: SUA VEZ", ana.Linhas.LastIndexOf("PointPanel [esconde]") + 1);
        return ana.Jogada(Surpresa);
    }

    static string Placar(Jogador j) => string.Join(" ", new[] { "Ippon", "Wazari", "Shido" }.Select(p => j.Ultima("Jogador_01/" + p + "/Ponto: ").Split(": ")[1]));

    [Fact]
    public void G6_G7_pontos_pelo_tempo_wazari_em_dobro_shido_em_triplo_e_tempo_esgotado()
    {
        using var servidor = new Servidor(JogoTests.Dados());
        using var ana = Jogador.Solo();
        var cartas = ana.Ultima("PainelPowerCards/CP01/Power01: ");
        var marca = Jogada(ana);
        ana.Responder(true, marca, 6);
        ana.Esperar("som: WAZARI", marca);
        ana.Esperar("PointPanel/PointImage (imagem): Images/wazari", marca);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.Equal("0 1 0", Placar(ana));
        Assert.NotEqual(cartas, ana.Ultima("PainelPowerCards/CP01/Power01: "));

        marca = Jogada(ana);
        ana.Responder(true, marca, 6);
        ana.Esperar("PointPanel/PointImage (imagem): Images/ippon", marca);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.Equal("1 0 0", Placar(ana));

        marca = Jogada(ana);
        ana.Responder(false, marca);
        ana.Esperar("som: SHIDO", marca);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.Equal("1 0 1", Placar(ana));

        // G7: sem resposta no tempo da classe (Sênior 7 s + 3), shido
        marca = Jogada(ana);
        ana.EsperarRespostas(marca);
        ana.Esperar("som: SHIDO", marca, 20);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.Equal("1 0 2", Placar(ana));

        // O terceiro shido tira um ippon
        marca = Jogada(ana);
        ana.Responder(false, marca);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.Equal("0 0 0", Placar(ana));
    }

    [Fact]
    public void G8_sorte_ou_reves_troca_o_resultado_da_resposta()
    {
        using var servidor = new Servidor(JogoTests.SoSorte("shido"));
        using var ana = Jogador.Solo();
        var marca = Jogada(ana);
        ana.Esperar("Card/SemImagem/Pergunta: Revés! Você levou um shido.", marca);
        ana.Esperar("CardResposta/Resposta01/Text: Sorte ou Revés", marca);
        ana.Responder(true, marca);
        ana.Esperar("MsgPanel/Msg: SHIDO", marca);
        ana.Esperar("Jogador_01/Shido/Ponto: 1", marca);
    }

    [Fact]
    public void G4_G6_G14_G16_maita_e_sem_saida_encerram_o_movimento_e_paineis_fecham_no_clique_e_no_Escape()
    {
        using var servidor = new Servidor(JogoTests.Dados());
        using var ana = Jogador.Solo();
        ana.Esperar("MsgPanel/Msg: Clique no DADO para jogar");
        var marca = ana.Executar("click MsgPanel");
        Assert.Contains("MsgPanel [esconde]", ana.Linhas.Skip(marca));
        ana.Dado();
        marca = ana.Executar("key Escape");
        Assert.Contains("MsgPanel [esconde]", ana.Linhas.Skip(marca));
        marca = ana.Executar("click Maita");
        ana.Esperar("Card/Categoria: maita", marca);
        ana.Esperar("Card/Classe: GERAL", marca);
        ana.Responder(true, marca);
        ana.Esperar("PointPanel [mostra]", marca);
        marca = ana.Executar("click PointImage");
        Assert.Contains("PointPanel [esconde]", ana.Linhas.Skip(marca));
        // G4: um passo recusado num tatame sem saída encerra o movimento com uma carta maita
        for (int i = 0; i < 12; i++)
        {
            ana.Esperar("som: HAJIME", ana.Linhas.LastIndexOf("PointPanel [esconde]") + 1);
            marca = ana.Marca;
            int dado = ana.Dado();
            var rota = ana.Rota(dado - 1, semSaida: true);
            if (rota == null)
            {
                ana.Andar(dado, Surpresa);
                ana.Responder(true, marca);
                ana.Esperar("PointPanel [mostra]", marca);
                marca = ana.Executar("key Escape");
                Assert.Contains("PointPanel [esconde]", ana.Linhas.Skip(marca));
                continue;
            }
            rota.ForEach(seta => ana.Executar("click " + seta));
            ana.Esperar("MsgPanel/Msg: Sem saída", marca);
            ana.Esperar("Card [mostra]", marca);
            Assert.Equal("Card/Categoria: maita", ana.Ultima("Card/Categoria: "));
            return;
        }
        Assert.Fail("nenhum dado levou a um tatame sem saída");
    }

    [Fact]
    public void G10_G11_G12_G14_sozinho_o_tatame_surpresa_da_uma_carta_ou_uma_luta_contra_o_Master_Bot()
    {
        using var servidor = new Servidor(JogoTests.Dados());
        using var ana = Jogador.Solo();
        for (int i = 0; i < 40; i++)
        {
            ana.Esperar("som: HAJIME", ana.Linhas.LastIndexOf("PointPanel [esconde]") + 1);
            int dado = ana.Dado();
            var marca = ana.Marca;
            var alvo = Surpresa.FirstOrDefault(s => ana.Rota(dado, Surpresa, s) != null);
            ana.Andar(dado, Surpresa, alvo);
            ana.Esperar("Passos: 0", marca);
            System.Threading.Thread.Sleep(500);
            if (!ana.Linhas.Skip(marca).Contains("som: SHIAI"))
            {
                // Errada: sem ippons a faixa preta não encerra a partida antes de uma luta
                ana.Responder(false, marca);
                ana.Esperar("PointPanel [mostra]", marca);
                marca = ana.Executar("click PointImage");
                if (alvo == null) continue;
                // A volta ao início não abre outra carta na vez seguinte
                ana.Esperar("Status: Lin: 01 Col: 00", marca);
                ana.Esperar("som: HAJIME", marca);
                System.Threading.Thread.Sleep(1000);
                Assert.DoesNotContain("Card [mostra]", ana.Linhas.Skip(marca));
                continue;
            }
            ana.Esperar("MsgPanel/Msg: Ana x Master Bot", marca);
            if (ana.Linhas.Skip(marca).Contains("AreaRandoriCard [mostra]"))
            {
                // G12: o robô joga a carta dele a cada carta de Ana, até o fim da luta
                for (int r = marca; !ana.Linhas.Skip(marca).Contains("AreaRandoriCard/imgSend01 (imagem): Images/rei");)
                {
                    ana.Esperar(r == marca ? "AreaRandoriCard [mostra]" : "AreaRandoriCard/imgSend01 [mostra]", r);
                    r = ana.Executar("click Card0102", "click imgSend01");
                    ana.Esperar("AreaRandoriCard/CardPlay02 [mostra]", r);
                }
                ana.Esperar("AreaRandoriCard [esconde]", marca, 20);
                ana.Esperar("PointPanel [mostra]", marca);
                Assert.Contains(ana.Ultima("MsgPanel/Msg: "), new[] { "MsgPanel/Msg: IPPON", "MsgPanel/Msg: SHIDO" });
                ana.Esperar("PointPanel [esconde]", marca);
                continue;
            }
            // G11: o robô joga o dado e responde sozinho; G14: Maita encerra a luta
            for (int rodada = 0; rodada < 2; rodada++)
            {
                var r = ana.Executar("click Dado01");
                ana.Esperar("AreaRandori/JudocaRandori02/Dado02 [mostra]", r);
                bool robo = ana.Esperar("/Responder0", r).Contains("Responder02");
                var q = ana.Executar(robo ? "click Responder02" : "click Responder01");
                if (!robo) ana.Responder(false, q);
                ana.Esperar(robo ? "Responder02 [esconde]" : "Responder01 [esconde]", q, 20);
                if (robo)
                {
                    Assert.Contains(ana.Linhas.Skip(q), l => l.StartsWith("AreaRandori/JudocaRandori02/Placar/"));
                    break;
                }
            }
            marca = ana.Executar("click Maita");
            ana.Esperar("som: GACHI", marca);
            ana.Esperar("AreaRandori [esconde]", marca, 20);
            ana.Esperar("Status: Lin: 01 Col: 00", marca);
            return;
        }
        Assert.Fail("nenhuma luta de dados contra o Master Bot");
    }

    [Fact]
    public void G17_G18_G20_G21_som_volume_jogador_parado_novo_jogo_e_fechar()
    {
        using var servidor = new Servidor(JogoTests.Dados());
        using var ana = Jogador.Solo();
        // G17: o som desliga e religa; o volume da música fica para o próximo jogo
        var marca = ana.Executar("click Som");
        Assert.Contains("som mudo: fundo", ana.Linhas.Skip(marca));
        ana.Dado();
        Assert.DoesNotContain("som: DADO", ana.Linhas.Skip(marca));
        marca = ana.Executar("click Som", "slide Volume 0.7");
        Assert.Contains("som: fundo", ana.Linhas.Skip(marca));
        Assert.Contains("volume fundo: 0.7", ana.Linhas.Skip(marca));
        // G20: novo jogo, mais de uma vez, com tabuleiro novo e o volume guardado
        for (int i = 0; i < 2; i++)
        {
            marca = ana.Executar("click NovoJogo");
            ana.Esperar("Rodape: SUA VEZ", marca);
            Assert.Equal(32, ana.Linhas.Skip(marca).Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^Tat..: (Fundamentos|\\?)$")));
            Assert.Contains("volume fundo: 0.7", ana.Linhas.Skip(marca));
        }
        // G18: sem jogar o dado em 20 s, a vez passa
        marca = ana.Marca;
        ana.Esperar("som: HAJIME", marca + 1, 30);
        // G21: fechar
        ana.Enviar("click Fechar");
        ana.Esperar("Application.Quit");
    }

    [Fact]
    public void G22_sem_SaveData_nada_e_enviado()
    {
        using var servidor = new Servidor(JogoTests.Dados(cfgVlrNum: "0"));
        using var ana = Jogador.Solo();
        var marca = Jogada(ana);
        ana.Responder(true, marca);
        ana.Esperar("PointPanel [esconde]", marca);
        Assert.DoesNotContain(servidor.Linhas, l => l.StartsWith("stats:"));
    }
}

public class PowerCardTests
{
    static readonly string[] Tecnicas = { "moroteseoinage", "uchimata", "taiotoshi", "taniotoshi", "osotogari", "uranage", "sotomakikomi", "yokoshihogatame", "tateshihogatame", "kesagatame" };

    /// <summary>
    /// The change's rule: the next of the ten cards, wrapping, that the other two slots do not hold;
    /// <paramref name="falha"/> leaves out the slot numbered as the card instead of the selected one.
    /// </summary>
    static int Troca(int[] ativos, int slot, bool falha)
    {
        int carta = ativos[slot];
        do carta = (carta + 1) % Tecnicas.Length;
        while (Enumerable.Range(0, 3).Any(k => k != (falha ? ativos[slot] : slot) && ativos[k] == carta));
        return carta;
    }

    /// <summary>
    /// Changes cards, slot by slot, up to a change that leaving out the wrong slot would get wrong;
    /// after each one the three technique images follow the rule.
    /// </summary>
    internal static void TrocarCartas(Jogador j, string[] selecao, string trocar, string[] imagens)
    {
        int[] Ativos() => imagens.Select(i => System.Array.IndexOf(Tecnicas, j.Ultima(i).Split('/').Last())).ToArray();
        var caminhos = new System.Collections.Generic.Queue<(int[] ativos, int[] slots)>();
        caminhos.Enqueue((Ativos(), new int[0]));
        var vistos = new System.Collections.Generic.HashSet<string>();
        int[] plano = null;
        while (plano == null)
        {
            var (ativos, slots) = caminhos.Dequeue();
            for (int s = 0; s < 3 && plano == null; s++)
            {
                var proximo = (int[])ativos.Clone();
                proximo[s] = Troca(ativos, s, false);
                if (proximo[s] != Troca(ativos, s, true)) plano = slots.Append(s).ToArray();
                else if (vistos.Add(string.Join(",", proximo))) caminhos.Enqueue((proximo, slots.Append(s).ToArray()));
            }
        }
        var esperado = Ativos();
        foreach (var s in plano)
        {
            esperado[s] = Troca(esperado, s, false);
            j.Executar("click " + selecao[s], "click " + trocar);
            for (int t = 0; t < 100 && !Ativos().SequenceEqual(esperado); t++) System.Threading.Thread.Sleep(100);
            Assert.Equal(esperado, Ativos());
        }
    }

    [Fact]
    public void G13_cartas_ativas_selecao_troca_e_tipo_de_luta()
    {
        using var servidor = new Servidor(JogoTests.Dados());
        using var ana = Jogador.Solo();
        ana.Esperar("PainelPowerCards/CP03/Power03: ");
        var imagem = ana.Ultima("PainelPowerCards/CP02/Panel/ImgTecnicaCP02 (imagem): ");
        var marca = ana.Executar("click CP02");
        Assert.Contains("PainelPowerCards/CP02/imgSel [mostra]", ana.Linhas.Skip(marca));
        marca = ana.Executar("click imgChange");
        ana.Esperar("PainelPowerCards/CP02/Panel/ImgTecnicaCP02 (imagem): ", marca);
        Assert.NotEqual(imagem, ana.Ultima("PainelPowerCards/CP02/Panel/ImgTecnicaCP02 (imagem): "));
        // A troca pula as cartas dos outros dois espaços, qualquer que seja o número da carta
        TrocarCartas(ana, new[] { "CP01", "CP02", "CP03" }, "imgChange", new[] { 1, 2, 3 }.Select(i => "PainelPowerCards/CP0" + i + "/Panel/ImgTecnicaCP0" + i + " (imagem): ").ToArray());
        marca = ana.Executar("click imgTipoRandori");
        Assert.Contains("PainelPowerCards/CheckDado [mostra]", ana.Linhas.Skip(marca));
        marca = ana.Executar("click imgTipoRandoriCard");
        Assert.Contains("PainelPowerCards/CheckCard [mostra]", ana.Linhas.Skip(marca));
    }
}
