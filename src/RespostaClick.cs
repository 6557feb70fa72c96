/*
 * Turns a single left click on one of four answer objects into a score while the board is waiting
 * for an answer: it stops the answer timer and passes GameBoard whether answer 1 to 4 is correct.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class RespostaClick : MonoBehaviour, IPointerDownHandler
 {
    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignored unless the left button went down in this frame; double clicks are ignored too.
        if (Input.GetKeyDown(KeyCode.Mouse0)==false) return;
        if (eventData.clickCount > 1) return;

        if (GameBoard.Instancia.isRepondendo() == true) {


            RespTimer.Instancia.Finalizar();

            // The first matching name wins; a click that matches none of the four has already
            // stopped the timer and scores nothing.
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Resposta01")) != -1) { GameBoard.Instancia.SetPontuacao(GameBoard.Instancia.GetRespostaCorreta(1)); return; }
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Resposta02")) != -1) { GameBoard.Instancia.SetPontuacao(GameBoard.Instancia.GetRespostaCorreta(2)); return; }
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Resposta03")) != -1) { GameBoard.Instancia.SetPontuacao(GameBoard.Instancia.GetRespostaCorreta(3)); return; }
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Resposta04")) != -1) { GameBoard.Instancia.SetPontuacao(GameBoard.Instancia.GetRespostaCorreta(4)); return; }


        }
    }
}
