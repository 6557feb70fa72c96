/*
 * Drives the two dice and the two answer buttons of a Randori round. While Randori.responderOn is
 * set, a click acts only on an answer button that matches respondendo and that this player may
 * use, and it then calls Perguntar. Otherwise, with dadoOn set and no answer under way, a click
 * starts the animation of a die that is not yet marked ok. Update steps the running animations on
 * one shared 100 ms tick, stores each result in Dado01 or Dado02 and calls FimDados. In solo mode,
 * finishing die 1 also sets die 2.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using System.Threading;

public class DadoRandoriClick : MonoBehaviour, IPointerDownHandler
{
    private bool jogar01 = false;
    private bool jogar02 = false;
    private int i1 = 0;
    private int i2 = 0;
    private float proximaFace = 0;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Input.GetKeyDown(KeyCode.Mouse0)) return;
        if (eventData.clickCount > 1) return;

        if (Randori.Instancia.responderOn)
        {
            // Button 1 counts only for player 1 when respondendo is 1; button 2 counts for player
            // 2, or for anyone in solo mode, when respondendo is 2.
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Responder01")) != -1 && Randori.Instancia.quemSou == 1 && Randori.Instancia.respondendo == 1)
            {
                Randori.Instancia.responderOn = false;
                Randori.Instancia.Perguntar();
                return;
            }
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Responder02")) != -1)
            {
                if (Randori.Instancia.quemSou == 2 || GameManager.Instancia.isRandoriSolo)
                {
                    if (Randori.Instancia.respondendo == 2)
                    {
                        Randori.Instancia.responderOn = false;
                        Randori.Instancia.Perguntar();
                        return;
                    }
                }
            }
            // While answers are open, every other click ends here, so no die can be rolled.
            return;
        }

        if (!Randori.Instancia.dadoOn) return;

        // Verifica se deste q está dentro da Área do Dado
        if (!GameBoard.Instancia.isRepondendo())
        {
            GameManager.Instancia.SetMsg(false, "");
            GameManager.Instancia.SetMsg(false, "");

            // Each die is checked on its own, and a die already marked ok cannot be started again.
            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Dado01")) != -1 && !Randori.Instancia.dado01ok)
            {
                // Random.Range with ints gives 5 to 9 animation faces.
                i1 = Random.Range(5, 10);
                jogar01 = true;
                SoundManager.Instancia.PlaySound("DADO");
            }

            if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Dado02")) != -1 && !Randori.Instancia.dado02ok)
            {
                i2 = Random.Range(5, 10);
                jogar02 = true;
                SoundManager.Instancia.PlaySound("DADO");
            }
        }


    }

    private void Update()
    {
        // A new face every 100 ms, without holding up the frame.
        if (Time.time < proximaFace) return;

        if (jogar01)
        {
            i1--;
            int dado = Random.Range(1, 7);
            string varDado = "dado0" + dado;
            transform.Find("JudocaRandori01").Find("Dado01").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + varDado);
            proximaFace = Time.time + 0.1f;
            if (i1 <= 0)
            {
                jogar01 = false;
                Randori.Instancia.Dado01 = dado;
                Randori.Instancia.FimDados(1);

                if (GameManager.Instancia.isRandoriSolo)
                {
                    // Redraws until the value differs, so die 2 never ties die 1: with die 1 at 4,
                    // a draw of 4 is rejected and a following 2 is kept. Die 2 is set at once,
                    // with no animation.
                    int dado2 = dado;
                    while (dado2 == dado)
                    {
                        dado2 = Random.Range(1, 7);
                    }
                    string varDado2 = "dado0" + dado2;
                    transform.Find("JudocaRandori02").Find("Dado02").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + varDado2);

                    Randori.Instancia.AtivaDado02();
                    Randori.Instancia.Dado02 = dado2;
                    // Stops any die 2 animation already running, so it cannot overwrite the value
                    // just set.
                    jogar02 = false;
                    Randori.Instancia.FimDados(2);
                }
            }
        }

        if (jogar02)
        {
            i2--;
            int dado = Random.Range(1, 7);
            string varDado = "dado0" + dado;
            transform.Find("JudocaRandori02").Find("Dado02").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + varDado);
            proximaFace = Time.time + 0.1f;
            if (i2 <= 0)
            {
                // The last face drawn is the result, so the face shown and the stored value match.
                Randori.Instancia.Dado02 = dado;
                jogar02 = false;
                Randori.Instancia.FimDados(2);
            }
        }
    }
}
