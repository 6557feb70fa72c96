/*
 * Closes the chat history panel when it is clicked, when Escape is pressed, or after it has been
 * open for 120 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickChatHis : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject _panelChat;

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
            Fechar();
        }
    }

    void Fechar()
    {
        try
        {
            _panelChat.SetActive(false);
            timerOn = false;
        }
        catch
        {
            timerOn = false;
        }
    }

    void Update()
    {
        // The timer starts on the first frame the panel is seen open. Fechar clears timerOn, so
        // the timer starts again the next time the panel opens.
        if (_panelChat.activeSelf && !timerOn)
        {
            tempoInicial = DateTime.Now;
            timerOn = true;
        }

        if (timerOn)
        {
            TimeSpan T = DateTime.Now - tempoInicial;

            // TotalSeconds measures the whole time the panel has been open since it was seen
            // opening.
            if (Input.GetKeyDown(KeyCode.Escape) || T.TotalSeconds >= 120)
            {
                timerOn = false;
                Fechar();
            }
        }
    }
}
