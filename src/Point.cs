/*
 * Advances the board to its next step. Once InicializarPoint arms it, a single left click by the
 * current player, Escape, or three seconds elapsed calls GameBoard.SetProximo(false).
 */
using Photon.Pun;
using ScriptableObjectArchitecture;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Point : MonoBehaviourPunCallbacks, IPointerDownHandler
{
    private bool ativa;
    private DateTime inicio;

    public void OnPointerDown(PointerEventData eventData)
    {
        int localActor = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (eventData.clickCount > 1)
        {
            return;
        }

        if (localActor != GameManager.Instancia.jogadorAtual)
        {
            return;
        }

        bool isMouse0Down = Input.GetKeyDown(KeyCode.Mouse0);
        if (isMouse0Down)
        {
            // Disarming first stops Update from advancing a second time.
            ativa = false;
            ChamaProximo();
        }
    }

    private void ChamaProximo()
    {
        GameBoard.Instancia.SetProximo(false);
    }

    public void InicializarPoint()
    {
        ativa = true;
        inicio = DateTime.Now;
    }

    private void Update()
    {
        if (ativa)
        {
            TimeSpan duracao = DateTime.Now - inicio;
            int tempo = 3;
            // The armed timer lets any player's Escape advance, unlike a click, which only the
            // current player can use.
            if (Input.GetKeyDown(KeyCode.Escape) || (duracao.Seconds >= tempo))
            {
                ativa = false;
                ChamaProximo();
            }
        }
    }
}
