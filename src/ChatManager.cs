/*
 * Sends short chat messages to every player in the room and shows messages received from others.
 * Enviar logs the message locally and broadcasts it. EnviarRPC shows it on every client except the
 * sender's, with a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class ChatManager : MonoBehaviourPunCallbacks
{
    [SerializeField]
    private GameObject GameChat;

    [SerializeField]
    private GameObject GameInput;

    [SerializeField]
    private Text GameInputTxt;

    [SerializeField]
    private Text ChatTexto;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region CHAT
    public void StartChat()
    {
        GameChat.SetActive(true);
        GameInput.SetActive(true);
        GameInputTxt.text = "";
    }

    public void CancelChat()
    {
        GameChat.SetActive(false);
    }

    public void Enviar()
    {
        // The sender's ID goes with the message so that receivers can tell their own message apart
        // from others'.
        int juador1Id = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        string texto = GameInputTxt.text;

        GameInput.SetActive(false);
        GameChat.SetActive(false);

        // Registrar LOG na tela
        GameManager.Instancia.SetChatLog(juador1Id, texto);

        this.photonView.RPC("EnviarRPC", RpcTarget.All, juador1Id, texto);
    }

    [PunRPC]
    void EnviarRPC(int ator, string texto)
    {
        // Every client clears the input label, including the sender.
        GameInputTxt.text = "";

        int juador1Id = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // The sender already logged the text in Enviar, so on the sender's client no bubble and no
        // sound are shown.
        if (ator == juador1Id)
        {
            return;
        }

        SoundManager.Instancia.PlaySound("CHAT", 0);

        GameChat.SetActive(true);
        ChatTexto.gameObject.SetActive(true);
        ChatTexto.text = texto;
    }

    public void LimparChat()
    {
        GameInput.SetActive(false);
        GameChat.SetActive(false);
    }

    #endregion
}
