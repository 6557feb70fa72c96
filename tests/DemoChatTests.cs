/*
 * Checks the chat demo on a headless host and the chat settings. Clicking the channel selector
 * must open that channel in the chat panel. The AppId checker must show its warning only while the
 * Chat AppId setting is empty. AppSettings must turn into the expected chat settings.
 */
using Photon.Chat.Demo;
using Photon.Pun;
using Photon.Realtime;
using Xunit;

/// <summary>The Photon chat demo's parts (D1–D3).</summary>
public class DemoChatTests
{
    [Fact]
    public void D1_D2_seletor_mostra_o_canal_e_o_aviso_segue_o_AppId()
    {
        using var jogador = new Jogador("", "DemoChat");
        jogador.Esperar("Canal_judo/Label: judo");
        jogador.Executar("click Canal_judo");
        jogador.Esperar("ChatGui/Canal: judo");
        // With the default settings the run must print no warning line at all.
        Assert.DoesNotContain(jogador.Linhas, l => l.Contains("WARNING"));

        // Sem Chat AppId nas configurações, o aviso aparece; com ele, some.
        var ajustes = PhotonNetwork.PhotonServerSettings.AppSettings;
        ajustes.AppIdChat = "";
        UnityEngine.Motor.Reiniciar();
        var verificador = new UnityEngine.GameObject("v").AddComponent<ChatAppIdCheckerUI>();
        verificador.Description = verificador.gameObject.AddComponent<UnityEngine.UI.Text>();
        verificador.Update();
        Assert.Contains("Chat AppId", verificador.Description.text);
        ajustes.AppIdChat = "judo-chat";
        verificador.Update();
        Assert.Equal("", verificador.Description.text);
    }

    [Fact]
    public void D3_configuracao_do_chat_vem_das_configuracoes_do_app()
    {
        var ajustes = new AppSettings { AppIdChat = "c", AppVersion = "5", FixedRegion = "sa", Server = "127.0.0.1", Port = 70000 };
        var chat = ajustes.GetChatSettings();
        // Port 70000 does not fit an unsigned 16-bit value; 70000 − 65536 = 4464 is what remains.
        Assert.Equal(("c", "5", "sa", "127.0.0.1", (ushort)4464), (chat.AppIdChat, chat.AppVersion, chat.FixedRegion, chat.Server, chat.Port));
        ajustes.FixedRegion = "";
        ajustes.Server = "";
        chat = ajustes.GetChatSettings();
        // Empty region and server strings come back as null, not as empty strings.
        Assert.Null(chat.FixedRegion);
        Assert.Null(chat.Server);
    }
}
