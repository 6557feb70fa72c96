/*
 * Plays whole matches between two headless hosts, Ana and Bia, by sending clicks and typed text
 * and waiting for the lines each host prints. Output is read from a mark, a line count taken at
 * some moment, so each wait or check sees only what followed an action. Turno plays one ordinary
 * turn and waits until the turn reaches the other player. Encontrar repeats turns until Ana lands
 * on Bia's tile, which starts a fight. Ana plays first, so the tests move the players in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Game jobs with two players' hosts.</summary>
public class DuplaTests
{
    /// <summary>
    /// The four "?" tiles; ordinary turns keep clear of them so that no card interrupts the turn.
    /// </summary>
    static readonly string[] Surpresas = { "Tat12", "Tat13", "Tat20", "Tat21" };

    /// <summary>The player in turn walks and answers right; returns where the turn's output starts.</summary>
    static int Turno(Jogador j, Jogador outro, string alvo = null)
    {
        // The other player's tile is avoided too, since ending a move there starts a fight instead
        // of a question.
        var evitar = new HashSet<string>(Surpresas) { Dupla.Tatame(outro) ?? "" };
        var marca = j.Marca;
        var marcaOutro = outro.Marca;
        int dado = j.Dado();
        // When this roll can reach the target, the walk ends there and the caller handles what
        // follows; no answer is given and the turn is not passed.
        if (alvo != null && j.Rota(dado, evitar, alvo) != null) { j.Andar(dado, evitar, alvo); return marca; }
        j.Andar(dado, evitar);
        j.Responder(true, marca);
        // After a right answer the point panel opens; clicking its image hands the turn on, which
        // the wait on the other host confirms.
        j.Esperar("PointPanel [mostra]", marca);
        j.Executar("click PointImage");
        outro.Esperar("Rodape: SUA VEZ", marcaOutro);
        return marca;
    }

    [Fact]
    public void G6_G10_G15_vez_volta_ao_primeiro_tatame_surpresa_e_chat()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        // G15: conversa e histórico
        ana.Executar("click Jogador_01/btnChat", "type ChatInput Olá Bia", "click Enviar");
        bia.Esperar("GameChat/ChatTexto: Olá Bia");
        bia.Esperar("som: CHAT");
        Assert.DoesNotContain("som: CHAT", ana.Linhas);
        // Executar returns the mark where the command's output starts, so Skip limits the check to
        // lines caused by the click.
        var marca = bia.Executar("click GameChat");
        Assert.Contains("GameChat [esconde]", bia.Linhas.Skip(marca));
        // Ana's receipt of Bia's message is searched from here later, to time how long it stays
        // open.
        var chatAna = ana.Marca;
        bia.Executar("click Jogador_02/btnChat", "type ChatInput Oi Ana", "click Enviar", "click ChatHistor");
        bia.Esperar("PanelChat/Historico: HISTÓRICO DO CHAT\\n\\nBia ");
        // Newest message first, each with an hour:minute stamp; the UI stub writes newlines as
        // backslash-n, so the pattern matches them literally, and $ makes Ana's line the last.
        Assert.Matches(@"Bia \d+:\d+: Oi Ana\\nAna \d+:\d+: Olá Bia\\n$", bia.Ultima("PanelChat/Historico: "));
        marca = bia.Executar("click PanelChat");
        Assert.Contains("PanelChat [esconde]", bia.Linhas.Skip(marca));

        // G6: Ana, Bia e a vez volta para Ana (o primeiro); G3: Bia vê o dado de Ana no placar dela
        Turno(ana, bia);
        Assert.Contains("Jogador_01/Dado [mostra]", bia.Linhas);
        Assert.Contains(bia.Linhas, l => l.StartsWith("Jogador_01/Dado/Face (imagem): Images/dado0"));
        Turno(bia, ana);
        // G10: terminar num "?" dá uma categoria sorteada e volta ao início quando a vez passa
        for (int i = 0; i < 6; i++)
        {
            marca = ana.Marca;
            var marcaBia = bia.Marca;
            int dado = ana.Dado();
            // The route avoids only Bia's tile, so other "?" tiles may lie on the way; the first
            // reachable Surpresas entry becomes the target, or null.
            var alvo = Surpresas.FirstOrDefault(s => ana.Rota(dado, new HashSet<string> { Dupla.Tatame(bia) ?? "" }, s) != null);
            if (alvo == null)
            {
                ana.Andar(dado, new HashSet<string>(Surpresas) { Dupla.Tatame(bia) ?? "" });
                ana.Responder(true, marca);
                ana.Esperar("PointPanel [esconde]", marca);
                bia.Esperar("Rodape: SUA VEZ", marcaBia);
                Turno(bia, ana);
                continue;
            }
            ana.Andar(dado, new HashSet<string> { Dupla.Tatame(bia) ?? "" }, alvo);
            ana.Esperar("Card [mostra]", marca);
            ana.Responder(true, marca);
            // The category is the text after the label: for the line "Card/Categoria: Gokyo",
            // Split(": ")[1] gives Gokyo.
            Assert.Contains(ana.Ultima("Card/Categoria: ").Split(": ")[1], new[] { "Fundamentos", "Gokyo", "Katamewaza", "Kihon" });
            // Lin 01 Col 00 is Ana's starting tile, so the "?" card sent her back to the start.
            ana.Esperar("Status: Lin: 01 Col: 00", marca);
            // G15: a mensagem que Ana não fechou fecha sozinha em 30 s
            ana.Esperar("GameChat [esconde]", ana.Indice("GameChat/ChatTexto: Oi Ana", chatAna), 30);
            // From Bia's turn on, no card may open on her screen; the one-second pause lets late
            // lines arrive before the negative check.
            marcaBia = bia.Indice("Rodape: SUA VEZ", marcaBia);
            // A volta de Ana ao início não abre uma carta para Bia
            System.Threading.Thread.Sleep(1000);
            Assert.DoesNotContain("Card [mostra]", bia.Linhas.Skip(marcaBia));
            return;
        }
        Assert.Fail("nenhum dado levou a um tatame \"?\"");
    }

    [Fact]
    public void G9_promocoes_ate_a_faixa_preta_encerram_a_partida_para_todos()
    {
        using var dupla = new Dupla(JogoTests.SoSorte("promocao"));
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        // Six rounds, then Ana's seventh turn at Jogada; the seven belts in faixas, blue to black,
        // match Ana's seven turns.
        for (int i = 0; i < 6; i++)
        {
            Turno(ana, bia);
            Turno(bia, ana);
        }
        var marcaBia = bia.Marca;
        var marca = ana.Jogada(new HashSet<string>(Surpresas) { Dupla.Tatame(bia) });
        ana.Responder(true, marca);
        ana.Esperar("som: OMEDETO", marca);
        var faixas = new[] { "azul", "amarela", "laranja", "verde", "roxa", "marrom", "preta" };
        // Assert.Equal on sequences needs exactly these seven image lines, in this order, among
        // all of Ana's belt images.
        Assert.Equal(faixas.Select(f => "PointPanel/PointImage (imagem): Images/Faixas/promocao" + f), ana.Linhas.Where(l => l.Contains("Images/Faixas/")));
        // O fim para todos: o avatar de quem venceu, SOREMADE e a música de cada um
        ana.Esperar("GameOver [mostra]", marca);
        ana.Esperar("GameOver/Panel/Vencedor (imagem): Avatar/avatar03", marca);
        ana.Esperar("som: SOREMADE", marca);
        ana.Esperar("som: vencedor", marca);
        bia.Esperar("GameOver/Panel/Vencedor (imagem): Avatar/avatar03", marcaBia);
        bia.Esperar("som: perdedor", marcaBia);
        Assert.DoesNotContain("som: perdedor", ana.Linhas);
        dupla.Servidor.Esperar("stats: gamestat/updatedatafim GbIdf=1");
        Assert.Contains(dupla.Servidor.Linhas, l => l.StartsWith("stats: gamestatdet/create ") && l.Contains("FAIXAFaixas/promocaoazul-F2"));
    }

    /// <summary>Ana walks until her move ends on Bia's tile; Bia plays between.</summary>
    static int Encontrar(Dupla dupla)
    {
        Turno(dupla.Ana, dupla.Bia);
        Turno(dupla.Bia, dupla.Ana);
        // Up to eight rounds; Bia's mark goes to dupla.MarcaBia each round so the caller can wait
        // for Bia's side of the fight from there.
        for (int i = 0; i < 8; i++)
        {
            var marca = dupla.Ana.Marca;
            dupla.MarcaBia = dupla.Bia.Marca;
            // Bia's tile is passed as the target, and the meeting is recognized by the SHIAI sound
            // after Ana's mark; otherwise Bia plays and the search goes on.
            if (Turno(dupla.Ana, dupla.Bia, Dupla.Tatame(dupla.Bia)) == marca && dupla.Ana.Linhas.Skip(marca).Contains("som: SHIAI")) return marca;
            Turno(dupla.Bia, dupla.Ana);
        }
        throw new System.Exception("Ana não chegou ao tatame de Bia");
    }

    [Fact]
    public void G4_o_tatame_de_outro_judoca_antes_do_ultimo_passo_e_recusado()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        Turno(ana, bia);
        Turno(bia, ana);
        for (int i = 0; i < 10; i++)
        {
            var marca = ana.Marca;
            var marcaBia = bia.Marca;
            int dado = ana.Dado();
            var tatameBia = Dupla.Tatame(bia);
            var evitar = new HashSet<string>(Surpresas) { tatameBia ?? "" };
            // Tries every step count below the roll for a route ending on Bia's tile: a roll of 4
            // tries 1, 2 and 3, and a roll of 1 tries none.
            var rota = tatameBia == null ? null : Enumerable.Range(1, dado - 1).Select(k => ana.Rota(k, evitar, tatameBia)).FirstOrDefault(r => r != null);
            if (rota != null)
            {
                // All arrows but the last are clicked first; the last click's mark lets the checks
                // see the NO sound and that Ana did not land on Bia's tile.
                rota.Take(rota.Count - 1).ToList().ForEach(seta => ana.Executar("click " + seta));
                var passo = ana.Executar("click " + rota.Last());
                Assert.Contains("som: NO", ana.Linhas.Skip(passo));
                Assert.NotEqual(tatameBia, Dupla.Tatame(ana));
                return;
            }
            ana.Andar(dado, evitar);
            ana.Responder(true, marca);
            ana.Esperar("PointPanel [mostra]", marca);
            ana.Executar("click PointImage");
            bia.Esperar("Rodape: SUA VEZ", marcaBia);
            Turno(bia, ana);
        }
        Assert.Fail("Ana não passou pelo tatame de Bia");
    }

    [Fact]
    public void G11_G21_luta_de_dados_melhor_de_tres_e_fechar_bloqueado()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        ana.Executar("click imgTipoRandori");
        Assert.Contains("PainelPowerCards/CheckDado [mostra]", ana.Linhas);
        var marca = Encontrar(dupla);
        ana.Esperar("AreaRandori [mostra]", marca);
        bia.Esperar("AreaRandori [mostra]", dupla.MarcaBia);
        // G21: não fecha durante a luta
        ana.Executar("click Fechar");
        Assert.DoesNotContain("Application.Quit", ana.Linhas);
        var placarAna = ana.Ultima("Jogador_01/Ippon/Ponto: ");
        for (int rodada = 0; rodada < 8 && !ana.Linhas.Skip(marca).Contains("AreaRandori/Gachi [mostra]"); rodada++)
        {
            var r = ana.Marca;
            var rb = bia.Marca;
            ana.Executar("click Dado01");
            bia.Executar("click Dado02");
            // After both rolls settle, the round's winner is whoever's Responder button appears on
            // their own host; no button means a tie and the dice are rolled again.
            System.Threading.Thread.Sleep(1500);
            var quem = ana.Linhas.Skip(r).Any(l => l == "AreaRandori/JudocaRandori01/Responder01 [mostra]") ? ana
                : bia.Linhas.Skip(rb).Any(l => l == "AreaRandori/JudocaRandori02/Responder02 [mostra]") ? bia : null;
            if (quem == null) { ana.Esperar("MsgPanel/Msg: Empate, jogue o dado novamente", r); continue; }
            var q = quem.Marca;
            quem.Enviar(quem == ana ? "click Responder01" : "click Responder02");
            quem.Responder(true, q);
            quem.Esperar("som: IPPON", q);
            System.Threading.Thread.Sleep(2500);
        }
        ana.Esperar("som: GACHI", marca);
        ana.Esperar("AreaRandori [esconde]", marca, 20);
        // Vencedor ippon e perdedor shido no tabuleiro; os dois voltam ao início
        var venceuAna = ana.Linhas.Skip(marca).Contains("AreaRandori/Gachi (imagem): Images/gachi01");
        (venceuAna ? ana : bia).Esperar((venceuAna ? "Jogador_01" : "Jogador_02") + "/Ippon/Ponto: ", marca);
        (venceuAna ? bia : ana).Esperar((venceuAna ? "Jogador_02" : "Jogador_01") + "/Shido/Ponto: 1", marca);
        ana.Esperar("Status: Lin: 01 Col: 00", marca);
        // The players return to different starting tiles, Ana to Lin 01 Col 00 and Bia to Lin 03
        // Col 09; Bia's wait starts where her fight area hid.
        bia.Esperar("Status: Lin: 03 Col: 09", bia.Indice("AreaRandori [esconde]", dupla.MarcaBia, 20));
    }

    [Fact]
    public void G14_maita_encerra_a_luta_de_dados_nos_dois_e_a_vez_segue()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        ana.Executar("click imgTipoRandori");
        var marca = Encontrar(dupla);
        bia.Esperar("AreaRandori [mostra]", dupla.MarcaBia);
        ana.Executar("click Dado01");
        bia.Executar("click Dado02");
        // Maita, sent right after both rolls, ends the fight; the area must hide on both hosts,
        // and Bia's full turn after it shows that play goes on.
        ana.Executar("click Maita");
        ana.Esperar("AreaRandori [esconde]", marca, 20);
        bia.Esperar("Rodape: SUA VEZ", bia.Indice("AreaRandori [esconde]", dupla.MarcaBia, 20));
        Turno(bia, ana);
    }

    [Fact]
    public void G12_luta_de_cartas_quem_nao_joga_em_6s_leva_shido_e_o_terceiro_e_hansoku()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        var marca = Encontrar(dupla);
        ana.Esperar("AreaRandoriCard [mostra]", marca);
        ana.Esperar("AreaRandoriCard/Card0101/Panel/ImgTecnica (imagem): ", marca);
        bia.Esperar("AreaRandoriCard/Card0101/Panel/ImgTecnica (imagem): ", dupla.MarcaBia);
        // G13 na luta: a troca pula as cartas dos outros dois espaços
        PowerCardTests.TrocarCartas(ana, new[] { "Card0101", "Card0102", "Card0103" }, "imgChange01", new[] { 1, 2, 3 }.Select(i => "AreaRandoriCard/Card010" + i + "/Panel/ImgTecnica (imagem): ").ToArray());
        for (int rodada = 1; rodada <= 3; rodada++)
        {
            var r = ana.Marca;
            // From the second round the search starts five lines before the round's mark, so a
            // send button shown just before it still counts; with r = 200 it starts at 195.
            ana.Esperar("AreaRandoriCard/imgSend01 [mostra]", rodada == 1 ? marca : r - 5);
            // Ana waits three seconds and plays card 0102 while Bia never plays, so each round
            // gives judoca 02 a Shido whose count equals the round number.
            System.Threading.Thread.Sleep(3000);
            ana.Executar("click Card0102", "click imgSend01");
            ana.Esperar("AreaRandoriCard/JudocaCard02/Placar/Shido/ShidoTxt: " + rodada, r, 20);
        }
        ana.Esperar("AreaRandoriCard/ArbitroCentral (imagem): Images/gachi01", marca, 20);
        ana.Esperar("som: hansoku (+2s)", marca);
        var fim = ana.Indice("AreaRandoriCard [esconde]", marca, 30);
        var fimBia = bia.Indice("AreaRandoriCard [esconde]", dupla.MarcaBia, 30);
        // O fim: ippon para quem venceu, shido para quem perdeu, cartas mudam, os dois no início
        ana.Esperar("MsgPanel/Msg: IPPON", fim);
        ana.Esperar("PainelPowerCards/CP01/Power01: ", fim);
        ana.Esperar("Status: Lin: 01 Col: 00", fim);
        bia.Esperar("MsgPanel/Msg: SHIDO", fimBia);
        bia.Esperar("Status: Lin: 03 Col: 09", fimBia);
    }

    [Fact]
    public void G19_G23_quem_chega_recebe_placares_e_o_dono_reenvia_o_tabuleiro()
    {
        using var dupla = new Dupla(JogoTests.Dados());
        var (ana, bia) = (dupla.Ana, dupla.Bia);
        Turno(ana, bia);
        var posicaoAna = ana.Ultima("Status: ");
        using var caio = new Jogador("Caio");
        caio.Area(false, classe: 3);
        caio.Esperar("MeuNome: Caio");
        caio.Esperar("Jogador_01/Ippon/Ponto: 1");
        caio.Esperar(ana.Ultima("Tat07: "));
        ana.Esperar("MsgPanel/Msg: Caio entrou!");
        // Só quem chega começa no início: Ana fica no tatame em que está
        ana.Executar("wait 0.5");
        Assert.Equal(posicaoAna, ana.Ultima("Status: "));
        // G19: o dono vê o botão e reenvia o tabuleiro; quem está na vez recebe o dado de novo
        ana.Esperar("Restart [mostra]");
        // Marks for all three hosts; after Restart and two seconds, at least one of them, the one
        // whose turn it is, must have heard HAJIME.
        var marcas = new[] { ana.Marca, bia.Marca, caio.Marca };
        ana.Executar("click Restart");
        System.Threading.Thread.Sleep(2000);
        Assert.Contains(new[] { ana, bia, caio }.Select((j, i) => j.Linhas.Skip(marcas[i]).Contains("som: HAJIME")), x => x);
        // G18: um jogador sai; a vez parada passa e o ausente é pulado com a contagem
        var marca = ana.Marca;
        var marcaCaio = caio.Marca;
        bia.Enviar("click Fechar");
        bia.Esperar("Application.Quit");
        ana.Esperar("Rodape: (3) Verificando jogadores ativos...", marca, 90);
        // Caio, que vem depois de quem saiu, não perde a vez: Bia, Caio, Ana, a contagem, Caio
        var vezCaio = caio.Indice("Rodape: SUA VEZ", caio.Indice("Rodape: (3) Verificando jogadores ativos...", marcaCaio, 90));
        // A vez passa uma vez só e fica com Caio
        caio.Executar("wait 1");
        // One second later Caio's last footer since his turn began must still be SUA VEZ, so the
        // turn moved only once; Ana sees Caio playing.
        Assert.Equal("Rodape: SUA VEZ", caio.Ultima("Rodape: ", vezCaio));
        Assert.Equal("Rodape: Caio está jogando", ana.Ultima("Rodape: "));
    }
}
