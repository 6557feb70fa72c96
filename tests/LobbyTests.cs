using System.Linq;
using Xunit;

/// <summary>Lobby jobs (L1–L8), each through the hosts as a player runs them.</summary>
public class LobbyTests
{
    [Fact]
    public void L1_inicio_carrega_configuracao_conecta_e_preenche_as_listas()
    {
        using var servidor = new Servidor();
        using var ana = new Jogador("Ana");
        ana.Esperar("Log: Conexão bem sucedida!");
        Assert.Contains("GestorDeRede/Avatar: avatar01, avatar02, avatar03, avatar04, avatar05, avatar06, avatar07, avatar08, avatar09", ana.Linhas);
        Assert.Contains("GestorDeRede/Area: AREA 01, AREA 02, AREA 03", ana.Linhas);
        Assert.Contains("GestorDeRede/Classe: Surpresa, Infantil, Juvenil, Sênior", ana.Linhas);
    }

    [Fact]
    public void L2_versao_diferente_mostra_aviso_e_so_conecta_depois_do_ok()
    {
        var dados = Servidor.Dados();
        dados["configuracoes"][0]["CfgVlrStr"] = "Versão 4.00";
        // Sem a configuração das áreas (17) a área ainda é criada, com o estoque e os tempos padrão
        ((Newtonsoft.Json.Linq.JArray)dados["configuracoes"]).RemoveAt(2);
        using var servidor = new Servidor(dados);
        using var ana = new Jogador("Ana");
        ana.Esperar("GestorDeRede/PanelMsg [mostra]");
        ana.Executar("wait 1");
        Assert.DoesNotContain("Log: Conexão bem sucedida!", ana.Linhas);
        ana.Enviar("click OkVersao");
        ana.Area(true);
        ana.Esperar("GestorDeRede/Jogador01/Nick: 1 - Ana");
    }

    [Fact]
    public void L3_a_L6_nick_avatar_criar_entrar_e_comecar()
    {
        using var servidor = new Servidor();
        using var ana = new Jogador("Ana");
        using var bia = new Jogador("");
        ana.Area(true, avatar: 2);
        ana.Esperar("GestorDeRede/Jogador01/Nick: 1 - Ana");
        ana.Esperar("PanelPrincipal/Comecar [mostra]");
        // Entrar numa área que não existe não leva a lugar nenhum
        bia.Area(false, avatar: 4, area: 2);
        Assert.DoesNotContain(bia.Linhas, l => l.StartsWith("GestorDeRede/Jogador01"));
        bia.Executar("choose Area 0", "click Entrar");
        // L3: nickname vazio vira JudocaNN do avatar; o avatar escolhido chega aos outros
        ana.Esperar("GestorDeRede/Jogador02/Nick: 2 - Judoca05");
        ana.Esperar("GestorDeRede/Jogador02/Foto (imagem): Avatar/avatar05");
        bia.Esperar("GestorDeRede/Jogador01/Foto (imagem): Avatar/avatar03");
        Assert.DoesNotContain("PanelPrincipal/Comecar [mostra]", bia.Linhas);

        // L4: criar uma área que já existe
        using (var caio = new Jogador("Caio"))
        {
            caio.Area(true);
            caio.Esperar("GestorDeRede/Msg: Área em jogo! Clique em ENTRAR");
        }

        // L6: só o dono começa; todos abrem o jogo
        bia.Executar("click Comecar");
        ana.Executar("click Comecar");
        ana.Esperar("Rodape: SUA VEZ");
        bia.Esperar("Rodape: Ana está jogando");

        // L6/G23: quem entra com o jogo em andamento recebe o tabuleiro e os placares
        using var caio2 = new Jogador("Caio");
        caio2.Area(false);
        caio2.Esperar("MeuNome: Caio");
        var tatame = ana.Ultima("Tat05: ");
        caio2.Esperar(tatame);
        caio2.Esperar("Jogador_01/Ippon/Ponto: 0");
    }

    [Fact]
    public void L5_quinto_jogador_encontra_a_area_cheia()
    {
        using var servidor = new Servidor();
        var jogadores = Enumerable.Range(1, 5).Select(i => new Jogador("J" + i)).ToList();
        try
        {
            for (int i = 0; i < 4; i++)
            {
                jogadores[i].Area(i == 0);
                jogadores[0].Esperar("GestorDeRede/Jogador0" + (i + 1) + "/Nick: " + (i + 1) + " - J" + (i + 1));
            }
            jogadores[4].Area(false);
            jogadores[4].Esperar("GestorDeRede/Msg: Área cheia !!!");
            // L6: com a área desfalcada de J2, J3 e J4 também abrem o jogo
            jogadores[1].Enviar("click SairArea");
            servidor.Esperar("relay: AREA01 ator 2 saiu");
            jogadores[0].Executar("click Comecar");
            jogadores[0].Esperar("Rodape: SUA VEZ");
            jogadores[2].Esperar("Rodape: J1 está jogando");
            jogadores[3].Esperar("Rodape: J1 está jogando");
            // O judoca de quem saiu não fica no primeiro tatame
            jogadores[0].Dado();
            var passo = jogadores[0].Executar("click PadRight");
            Assert.Contains("Status: Lin: 01 Col: 01", jogadores[0].Linhas.Skip(passo));
            Assert.DoesNotContain("som: SHIAI", jogadores[0].Linhas.Skip(passo));
        }
        finally { jogadores.ForEach(j => j.Dispose()); }
    }

    [Fact]
    public void L7_L8_instrucoes_abrem_e_fecham_e_sair_encerra()
    {
        using var ana = new Jogador("Ana");
        ana.Executar("click Manual");
        Assert.Contains("PanelInstrucoes [mostra]", ana.Linhas);
        Assert.Contains(ana.Linhas, l => l.StartsWith("PanelInstrucoes/Texto: Digite seu nickname\\n"));
        ana.Executar("click FecharManual");
        Assert.Contains("PanelPrincipal [mostra]", ana.Linhas);
        ana.Enviar("click Sair");
        ana.Esperar("Application.Quit");
    }
}
