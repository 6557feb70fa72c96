using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Botões do Lobby (Criar Área, Entrar, Começar) e respostas da Photon para a área: lista de
/// judocas, dono da área, área cheia e jogo em andamento.
/// </summary>
public class ControleLobby : MonoBehaviourPunCallbacks
{
    [SerializeField] Text _nickname;
    [SerializeField] GameObject _btnComecar;

    #region Botoes
    public void CriarArea()
    {
        GestorDeRede.Instancia.MudaNick(_nickname.text);
        GestorDeRede.Instancia.CriaSala(GestorDeRede.Instancia.GetCreateSala());
    }

    public void Entrar()
    {
        GestorDeRede.Instancia.MudaNick(_nickname.text);
        GestorDeRede.Instancia.EntraSala(GestorDeRede.Instancia.GetCreateSala());
    }

    // Só o dono da área começa o jogo
    public void Comecar()
    {
        if (GestorDeRede.Instancia.DonoDaSala())
        {
            GestorDeRede.Instancia.ComecaJogo("Principal", true);
        }
    }
    #endregion

    public override void OnJoinedRoom()
    {
        GestorDeRede.Instancia.SetAvatar();

        if (PhotonNetwork.PlayerList.Length > 4)
        {
            GestorDeRede.Instancia.SalaCheia();
            return;
        }

        // Jogo em andamento: o primeiro jogador marcou GameOn ao começar
        if (PhotonNetwork.PlayerList[0].CustomProperties["GameOn"] != null)
        {
            GestorDeRede.Instancia.ComecaJogo("Principal", false, true);
            return;
        }

        AtualizaLista();
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        GestorDeRede.Instancia.AreaExistente();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        AtualizaLista();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        AtualizaLista();
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        AtualizaLista();
    }

    private void AtualizaLista()
    {
        if (PhotonNetwork.CurrentRoom == null) return;
        GestorDeRede.Instancia.ListaDeJogadores();
        _btnComecar.SetActive(GestorDeRede.Instancia.DonoDaSala());
    }
}
