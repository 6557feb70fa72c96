/*
 * Times an answer: Iniciar starts the count, Finalizar stops it, and once Tempo seconds pass or
 * Escape is pressed it stops and reports a failed answer to GameBoard. Tempo defaults to 30 in
 * Awake and is replaced in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Photon.Pun;
using Photon.Realtime;

public class RespTimer : MonoBehaviour
{
    public static RespTimer Instancia { get; private set; }

    bool TimerOn { get; set; }
    DateTime Inicio { get; set; }
    int Tempo { get; set; }

    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(gameObject);
            return;
        }
        Instancia = this;
        TimerOn = false;
        Tempo = 30;
    }

    void Start()
    {
        // The network timer setting plus 3 seconds; for example, 20 gives 23.
        Tempo = GestorDeRede.Instancia.GetTimer()+3;
    }

    public void Iniciar()
    {
        Inicio = DateTime.Now;
        TimerOn = true;
    }

    public void Finalizar()
    {
        TimerOn = false;
    }

    void TempoFim()
    {
        GameBoard.Instancia.SetPontuacao(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (TimerOn)
        {
            TimeSpan interval = DateTime.Now - Inicio;
            // Escape forces a timeout.
            if (Input.GetKeyDown(KeyCode.Escape) || interval.TotalSeconds >= Tempo)
            {
                TimerOn = false;
                TempoFim();
            }
        }
    }
}
