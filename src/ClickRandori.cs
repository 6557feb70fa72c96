/*
 * Handles clicks on the pre-randori setup screen. The player picks the randori type (dice or card)
 * and one of three active power-card slots, and the change button cycles the chosen slot to
 * another card from the deck. Type buttons are matched among the UI objects under the pointer.
 * Card slots and the change button are matched among the 2D colliders under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickRandori : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject TipoCard;
    [SerializeField]
    private GameObject TipoDado;

    [SerializeField]
    private GameObject CheckCard;
    [SerializeField]
    private GameObject CheckDado;

    [SerializeField]
    private GameObject PowerCard01;
    [SerializeField]
    private GameObject PowerCard02;
    [SerializeField]
    private GameObject PowerCard03;
    [SerializeField]
    private GameObject ChangeCard;
    [SerializeField]
    private GameObject SendCard;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only the first click of a multi-click acts.
        if (eventData.clickCount > 1)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // The 2D colliders are matched against the card and change buttons. eventData.hovered
            // holds the UI objects used for the type buttons.
            Collider2D[] hovered = Physics2D.OverlapPointAll(Input.mousePosition);
            var hoveredUI = eventData.hovered.ToList();

            // "imgTipoRandori" is also contained in "imgTipoRandoriCard", so clicking the card
            // type first sets 'D' here. The next check then sets 'C', so it must stay after this
            // one.
            if (hoveredUI.FindIndex(x => x.name.Contains("imgTipoRandori")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).TipoRandori = 'D';
                CheckCard.SetActive(false);
                CheckDado.SetActive(true);
            }
            if (hoveredUI.FindIndex(x => x.name.Contains("imgTipoRandoriCard")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).TipoRandori = 'C';
                CheckCard.SetActive(true);
                CheckDado.SetActive(false);

            }


            if (hovered.ToList().FindIndex(x => x.name.Contains("CP01")) != -1)
            {
                // Records slot 0, 1 or 2 as the local player's choice and leaves only that slot's
                // imgSel highlight on.
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 0;
                PowerCard01.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard02.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard03.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hovered.ToList().FindIndex(x => x.name.Contains("CP02")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 1;
                PowerCard02.transform.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard01.transform.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard03.transform.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hovered.ToList().FindIndex(x => x.name.Contains("CP03")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 2;
                PowerCard03.transform.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard01.transform.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard02.transform.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hovered.ToList().FindIndex(x => x.name.Contains("imgChange")) != -1)
            {
                // Changing cards is refused once a randori is in progress.
                if (GameManager.Instancia.isRandori)
                {
                    return;
                }

                Judoca player1 = GameManager.Instancia.GetJudoca(0);
                int aux = player1.PowerCardsAtivos[GameManager.Instancia.GetJudoca(0).SelPowerCard];
                // The chosen slot's own entry becomes 999 so it never blocks the search. The other
                // two slots' cards are skipped.
                int aux1 = player1.SelPowerCard == 0 ? 999 : player1.PowerCardsAtivos[0];
                int aux2 = player1.SelPowerCard == 1 ? 999 : player1.PowerCardsAtivos[1];
                int aux3 = player1.SelPowerCard == 2 ? 999 : player1.PowerCardsAtivos[2];
                bool contine = false;

                // Wraps past the end of the deck to index 0. For example, with 4 cards, actives
                // [3,0,1] and slot 0 chosen, it goes 3→0 (taken) →1 (taken) →2.
                while (!contine) // repetir se encontar outra
                {
                    aux++;
                    if (aux >= player1.JogPowerCards.Count()) // Ajuste de loop na lista dos cards
                    {
                        aux = 0;
                    }
                    if (aux != aux1 && aux != aux2 && aux != aux3)
                    {
                        contine = true;
                    }
                }
                // Configura o indice no player
                player1.PowerCardsAtivos[GameManager.Instancia.GetJudoca(0).SelPowerCard] = aux;

                // Only the active-card panel is redrawn here.
                PowerCardManager.Instancia.MostrarAtivos(0);
            }
        }
    }
}
