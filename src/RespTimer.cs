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
        // The network timer plus 3 seconds. The 30 set in Awake applies only until Start runs.
        Tempo = GestorDeRede.Instancia.GetTimer()+3;
    }

    public void Iniciar()
    {
        Inicio = DateTime.Now;
        // Blocks the main thread for one second. Inicio was set before the pause, so this second
        // counts against the answer time.
        System.Threading.Thread.Sleep(1000);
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
            // interval.Seconds is the 0–59 seconds part, not the total time. A limit of 60 or more
            // never fires, and Escape forces a timeout.
            if (Input.GetKeyDown(KeyCode.Escape) || interval.Seconds >= Tempo)
            {
                TimerOn = false;
                TempoFim();
            }
        }
    }
}
