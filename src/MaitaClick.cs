/*
 * Handles a press on the maita control. A left click this frame over an object whose name contains
 * "Maita" calls DadoControle.SetInicioJogada(true, 30). It then ends the randori round, or ends
 * the board turn through Finaliza(true).
 */
using Photon.Pun;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class MaitaClick : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        bool isMouse0Down = Input.GetKeyDown(KeyCode.Mouse0);

        if (!isMouse0Down) { return; }

        int i = eventData.hovered.ToList().FindIndex(x => x.name.Contains("Maita"));

        if (i != -1)
        {
            DadoControle.Instancia.SetInicioJogada(true, 30);
            if (GameManager.Instancia.isRandori)
            {
                Randori.Instancia.Maita();
            }
            else
            {
                PadClick.Instancia.Finaliza(true);
            }
        }
    }
}
