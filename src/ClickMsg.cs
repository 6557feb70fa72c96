/*
 * Closes an incoming chat message when it is clicked, when Escape is pressed, or automatically
 * once it has been shown for a while. The timer starts the first frame the message text is seen
 * active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickMsg : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject GameChat;

    [SerializeField]
    private Text ChatTexto;

    /// <summary>
    /// Set while the auto-close countdown is running. It is cleared on every close so that the next
    /// message starts a new countdown.
    /// </summary>
    private Boolean timerOn = false;
    private DateTime tempoInicial;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.clickCount > 1)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            FecharConversa();
        }
    }

    void FecharConversa()
    {
        try
        {
            ChatTexto.gameObject.SetActive(false);
            GameChat.SetActive(false);
            timerOn = false;
        }
        catch
        {
            // If hiding fails, the timer is still stopped, so Update does not keep retrying the
            // close on every frame.
            timerOn = false;
        }


    }

    void Update()
    {
        if (ChatTexto.gameObject.activeSelf && !timerOn) //Timer do fechamento automatico da mensagem
        {
            tempoInicial = DateTime.Now;
            timerOn = true;
        }

        if (timerOn)
        {
            TimeSpan T = DateTime.Now - tempoInicial; // tempo sem entrada no timer

            if (Input.GetKeyDown(KeyCode.Escape) || T.Seconds >= 30) // fechamento da mensagem por 30s ou pelo click
            {
                timerOn = false;
                FecharConversa();
            }

        }
    }
}
