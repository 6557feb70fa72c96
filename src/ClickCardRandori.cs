/*
 * Handles clicks in the randori power-card panel. The three card slots select which of the local
 * player's active cards is chosen. The change button swaps the chosen card for the next one in the
 * player's deck that neither other slot holds, then redraws the panels. The send button submits
 * the randori while one is in progress. The targets are found by searching the names of the 2D
 * colliders under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickCardRandori : MonoBehaviour, IPointerDownHandler
{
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
        // Clicks after the first in a multi-click are ignored, so a double click acts once.
        if (eventData.clickCount > 1)
        {
            return;
        }

        // Only the left button pressed on this frame acts.
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Collider2D[] hovered = Physics2D.OverlapPointAll(Input.mousePosition);
            var hoveredColliders = hovered.ToList();

            // Slot 0, 1 or 2 of the local player (judoca 0) is recorded as selected. Only the
            // matching imgSel highlight stays on.
            if (hoveredColliders.FindIndex(x => x.name.Contains("Card0101")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 0;
                PowerCard01.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard02.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard03.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hoveredColliders.FindIndex(x => x.name.Contains("Card0102")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 1;
                PowerCard02.transform.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard01.transform.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard03.transform.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hoveredColliders.FindIndex(x => x.name.Contains("Card0103")) != -1)
            {
                GameManager.Instancia.GetJudoca(0).SelPowerCard = 2;
                PowerCard03.transform.transform.Find("imgSel").gameObject.SetActive(true);
                PowerCard01.transform.transform.Find("imgSel").gameObject.SetActive(false);
                PowerCard02.transform.transform.Find("imgSel").gameObject.SetActive(false);
            }

            if (hoveredColliders.FindIndex(x => x.name.Contains("imgChange01")) != -1)
            {
                Judoca player1 = GameManager.Instancia.GetJudoca(0);
                int aux = player1.PowerCardsAtivos[GameManager.Instancia.GetJudoca(0).SelPowerCard];
                // Both the chosen slot's current card and the cards of the other two slots are
                // excluded. The chosen slot's own entry is replaced by 999, so it never blocks the
                // search.
                int aux1 = player1.SelPowerCard == 0 ? 999 : player1.PowerCardsAtivos[0];
                int aux2 = player1.SelPowerCard == 1 ? 999 : player1.PowerCardsAtivos[1];
                int aux3 = player1.SelPowerCard == 2 ? 999 : player1.PowerCardsAtivos[2];
                bool contine = false;

                // Steps forward through the deck, wrapping to 0, until an index not held by
                // another slot is found. For example, with 5 cards, actives [1,2,3] and slot 0
                // chosen, it visits 2, 3 and then takes 4. With exactly 3 cards it comes back to
                // the chosen slot's own card.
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

                // After the index is stored, the randori view and the active-card panel are
                // redrawn, and the opponents' cards are reloaded from RandoriCard.
                PowerCardManager.Instancia.MostrarAtivosRandori01(null);
                PowerCardManager.Instancia.MostrarAtivos(0);

                // Mostra as cartas selecionadas
                RandoriCard.Instancia.CarregarCardsAtivos(RandoriCard.Instancia.Adversario01Ori, RandoriCard.Instancia.Adversario02Ori);
            }

            // Once the bout has ended, its last second shows the bow on the button but plays nothing.
            if (hoveredColliders.FindIndex(x => x.name.Contains("imgSend01")) != -1 && GameManager.Instancia.isRandori)
            {
                // Only acts while GameManager reports a randori in progress.
                RandoriCard.Instancia.SendRandori(false);
            }
        }
    }
}
