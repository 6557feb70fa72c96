/*
 * Mirrors each player's die roll on the other clients and runs a turn timer kept on every client.
 * DadosJudoca sends the local player's "ID" and result to all clients. Every other client shows a
 * die on that player's scoreboard entry, and Update replays faces that end on the sent number.
 * SetInicioJogada resets the timer everywhere. When the timer runs out, the client for which
 * DonoDaSala() is true calls VerificarJogadorRPC directly, which calls SetProximo(true) and
 * restarts the timer for all.
 */
using System.Collections;
using UnityEngine;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Threading;


using Photon.Pun;

using UnityEngine.UI;
using System;

public class DadoControle : MonoBehaviourPunCallbacks
{

    public static DadoControle Instancia { get; private set; }

    private bool jogarAdv = false;
    private int i;
    private int numFinal;
    private GameObject judoca;
    private float proximaFace = 0;
    private int timeCtrl = 20;

    private bool ctrlJogada = false;
    private DateTime inicioJogada = DateTime.Now;
    private TimeSpan intervalo;

    /// <summary>
    /// Keeps a single instance: a later copy destroys its whole GameObject, so Instancia stays on
    /// the first one.
    /// </summary>
    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Instancia = this;
        }
    }

    /// <summary>
    /// Sent to all clients, the caller included, so each resets inicioJogada to its own clock when
    /// the RPC arrives; time is the number of seconds before the check.
    /// </summary>
    public void SetInicioJogada(bool onoff, int time = 20)
    {
        photonView.RPC("SetInicioJogadaRPC", RpcTarget.All, onoff, time);
    }

    [PunRPC]
    private void SetInicioJogadaRPC(bool onoff, int time)
    {
        timeCtrl = time;

        inicioJogada = DateTime.Now;
        ctrlJogada = onoff;
        // Only a non-default length shows the checking footer, so the 20-second restart from
        // VerificarJogadorRPC shows none; stopping the timer names the current player instead.
        if (onoff && time != 20)
        {
            GameBoard.Instancia.SetRodape("(" + time + ") Verificando jogadores ativos...");
        }

        if (!onoff)
        {
            GameBoard.Instancia.SetRodape(GameManager.Instancia.GetNome(GameManager.Instancia.jogadorAtual) + " está jogando");
        }
    }

    public void DadosJudoca(int num)
    {
        int ID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        photonView.RPC("DadosJudocaRPC", RpcTarget.All, ID, num);
    }

    [PunRPC]
    private void DadosJudocaRPC(int ator, int num)
    {
        // The roller has already animated its own die in DadoClick, so only the other clients
        // replay it.
        if ((int)PhotonNetwork.LocalPlayer.CustomProperties["ID"] == ator) return;

        numFinal = num;
        judoca = GameManager.Instancia.GetPlacar(ator);
        judoca.transform.Find("Dado").gameObject.SetActive(true);
        // Replay 10 faces; the last one shows the real result sent by the roller.
        i = 10;
        this.jogarAdv = true;

        SoundManager.Instancia.PlaySound("DADO");
    }

    [PunRPC]
    private void VerificarJogadorRPC()
    {
        GameBoard.Instancia.SetProximo(true);
        // Restarts the 20-second timer, so the check repeats until a call with false, such as the
        // one DadoClick makes after a roll.
        SetInicioJogada(true);
    }

    // Update is called once per frame
    void Update()
    {
        // A new face every 100 ms, without holding up the frame.
        if (jogarAdv && Time.time >= proximaFace)
        {
            i--;
            int dado = UnityEngine.Random.Range(1, 7);
            // With i set to 10, the ticks take it from 9 down to 0; the tenth tick reaches 0 and
            // shows numFinal after nine random faces, about one second in all.
            if (i <= 0)
            {
                dado = numFinal;
            }
            string varDado = "dado0" + dado;
            judoca.transform.Find("Dado").GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Images/" + varDado);
            proximaFace = Time.time + 0.1f;
            if (i <= 0)
            {
                jogarAdv = false;
            }
        }

        if (ctrlJogada)
        {
            // Measured with DateTime from when this client received the RPC, not with Time.time.
            intervalo = DateTime.Now - inicioJogada;
            if (intervalo.TotalSeconds >= timeCtrl)
            {
                // Cleared before the check, so each timer start leads to only one check, which
                // only the room's owner makes, so the turn passes once.
                ctrlJogada = false;
                if (GestorDeRede.Instancia.DonoDaSala()) VerificarJogadorRPC();
            }
        }
    }
}
