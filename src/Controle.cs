/*
 * Handles the in-game controls: the background-music volume slider, the version and room label,
 * quit, restart and the chat history panel. Awake keeps one instance and fills the label and
 * slider.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Controle : MonoBehaviourPunCallbacks
{
    [SerializeField]
    private Slider _sliderVolume;
    [SerializeField]
    private Text _versao;

    //Chat Historico
    [SerializeField]
    private GameObject _panelChat;
    [SerializeField]
    private Text _panelChatTxt;

    public static Controle Instancia { get; private set; }

    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instancia = this;
        // Shows the version and room name held by GestorDeRede.
        _versao.text = "Judô Gameboard - " + GestorDeRede.Instancia.Versao + " - " + GestorDeRede.Instancia.GetNomeSala();

        SetSlider();
    }

    void Start()
    {

    }

    //Configurar slider LobbyPanel
    public void SetSlider()
    {
        // The slider starts at the current background-music volume, so moving it does not cause a
        // jump.
        _sliderVolume.value = SoundManager.Instancia.audioLoop.volume;
    }

    //Slider change
    public void SliderChange()
    {
        SoundManager.Instancia.audioLoop.volume = _sliderVolume.value;
        // The new volume is also stored on GestorDeRede.
        GestorDeRede.Instancia.VolumeFundo = SoundManager.Instancia.audioLoop.volume;
    }

    #region Botoes
    //Botão Fechar
    public void Fechar()
    {
        // Quitting is blocked while a randori is in progress.
        if (GameManager.Instancia.isRandori)
        {
            return; //botao nao habilitado
        }
        Application.Quit();
    }

    public void Restart()
    {
        // Restarts through GestorDeRede with the scene name "Principal".
        GestorDeRede.Instancia.ComecaJogo("Principal", false, false);
    }

    public void VerChatHistor()
    {
        _panelChat.SetActive(true);
        // The header is followed by the full log that GameManager keeps. ClickChatHis closes the
        // panel.
        _panelChatTxt.text = "HISTÓRICO DO CHAT\n\n" + GameManager.Instancia.GetChatLog();
    }

    #endregion
}
