/*
 * Closes the game message. A click hides it at once. While GameManager flags a message as shown,
 * Escape or ten seconds past msgTime also hides it.
 */
using Photon.Pun;
using ScriptableObjectArchitecture;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MsgClick : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        GameManager.Instancia.msgOk = false;
        GameManager.Instancia.SetMsg(false, "", 99);
    }

    private void Update()
    {
        if (GameManager.Instancia.msgOk)
        {
            TimeSpan duracao = DateTime.Now - GameManager.Instancia.msgTime;
            int tempo = 10;
            if (Input.GetKeyDown(KeyCode.Escape) || (duracao.Seconds >= tempo))
            {
                GameManager.Instancia.msgOk = false;
                GameManager.Instancia.SetMsg(false, "", 99);
            }
        }
    }
}
