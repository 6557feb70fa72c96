/*
 * Runs a networked card bout between two fighters over Photon RPCs, and each client keeps its own
 * copy of the fields. Iniciar broadcasts ZerarRPC, which resets scores and play state on every
 * client. Each fighter then broadcasts its active card set, and the play controls appear once both
 * sets have arrived. A play goes from SetJogou to SetJogouRPC; when both fighters have played, the
 * first fighter's client scores the exchange in VerVencedor and broadcasts it. Every client
 * tallies the result, animates the played cards in Update and then shows the referee call in
 * Pontuacao, while a six-second round timer makes a fighter who has not played send a card. A
 * deciding score ends the bout through Finalizar and VoltarRPC.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using System;

public class RandoriCard : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Awake destroys any later copy, so the static calls reach the first instance that registered.
    /// </summary>
    public static RandoriCard Instancia { get; private set; }

    [SerializeField] private GameObject AreaRandori;
    [SerializeField] private GameObject Judoca01;
    [SerializeField] private GameObject Judoca02;
    [SerializeField] private GameObject txtTimer01;
    [SerializeField] private GameObject change;
    [SerializeField] private GameObject send;
    [SerializeField] private GameObject ArbitroCentral;
    [SerializeField] private GameObject PosFinal;

    /// <summary>
    /// Card animation state set by Mover and consumed by Update.
    /// </summary>
    private Vector3 _startMarker01, _startMarker02, _endMarker;
    private float _speed, _startTime, _speedInicial = 200, _distPadrao = 280, _journeyLength01, _journeyLength02;
    private bool _mover;
    private GameObject _objeto01, _objeto02;

    /// <summary>
    /// Card sets for the two display panels, 01 for the Judoca01 panel and 02 for the other;
    /// CarregarAtivo swaps the sides on the second fighter's client.
    /// </summary>
    public int[] PowerCardsAtivos01 = new int[3];
    public int[] PowerCardsAtivos02 = new int[3];
    /// <summary>
    /// Fighter IDs in the order ZerarRPC received them, the same on every client, unlike the
    /// display order that IniciarCPL builds.
    /// </summary>
    public int Adversario01Ori, Adversario02Ori;
    /// <summary>
    /// Bot card set, reset to {0, 1, 2} for each bout and used as the opponent's set in a solo
    /// bout.
    /// </summary>
    public int[] PowerCardsAtivosBoot = new int[3];

    /// <summary>
    /// Per-fighter play flags in network order: index 0 is the first fighter and index 1 the
    /// second.
    /// </summary>
    bool[] jogou = new bool[2];

    /// <summary>
    /// Elapsed whole seconds and card index for each fighter's play, where -1 means no play this
    /// round.
    /// </summary>
    int[] jogouTime = new int[] { -1, -1 };
    int[] jogouPowerCard = new int[] { -1, -1 };
    Judoca judocaBot = new Judoca();

    /// <summary>
    /// Set by SetJogouCtrlPRC and read by VerShidoRPC to find out who has not played.
    /// </summary>
    public bool Jogou01, Jogou02;

    /// <summary>
    /// Score counters by display side, so on the second fighter's client the 01 counters belong to
    /// that fighter.
    /// </summary>
    int Ippon01, Wazari01, Shido01;
    int Ippon02, Wazari02, Shido02;

    /// <summary>
    /// Stays 0 until a deciding score, then holds the winner in network order (1 or 2), which
    /// Finalizar maps to an ID.
    /// </summary>
    public int vencedorOk = 0;
    int _vencedor;
    string _pto;
    bool _hansoku;
    /// <summary>
    /// Set by VerShidoRPC to the fighter who has not played (1 or 2), who then gets the SHIDO in
    /// VerVencedor.
    /// </summary>
    int shido;

    /// <summary>
    /// Mute state of the main music loop, saved in ZerarRPC and restored in VoltarRPC.
    /// </summary>
    bool loopSoundMute;

    DateTime inicio, inicio01;
    TimeSpan intervalo;

    bool startTime01;

    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(gameObject);
            return;
        }
        Instancia = this;
        loopSoundMute = false;
    }

    public void Iniciar(int adversario)
    {
        // An ID of 0 becomes 90, which ZerarRPC treats as the marker for a solo bout against the
        // bot.
        if(adversario == 0)  adversario = 90;

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // The caller's own ID goes first, so the caller becomes the first fighter in network
        // order.
        photonView.RPC("ZerarRPC", RpcTarget.All, meuID, adversario);
    }

    /// <summary>
    /// Runs on every client and resets all bout and round state before it lays out the area.
    /// </summary>
    [PunRPC]
    private void ZerarRPC(int adversario1,int adversario2)
    {
        Jogou01 = false;
        Jogou02 = false;
        

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        GameManager.Instancia.GetJudoca().PowerCardsRandori.Clear();

        inicio01 = DateTime.Now;
        startTime01 = true;
        inicio = DateTime.Now;

        GameManager.Instancia.SetMsg(true, "SHIAI");
        SoundManager.Instancia.PlaySound("SHIAI");
        GameManager.Instancia.isRandori = true;
        // Solo mode turns on when either ID is 90; only VoltarRPC clears it.
        if (adversario1 == 90 || adversario2 == 90) GameManager.Instancia.isRandoriSolo = true;

        // Saves the main loop's mute state before muting it, so the end of the bout can restore
        // it.
        loopSoundMute = SoundManager.Instancia.audioLoop.mute;
        SoundManager.Instancia.audioLoop.mute = true;

        SoundManager.Instancia.randoriAudioLoop.mute = !SoundManager.Instancia.isOn();

        Ippon01 = 0;
        Wazari01 = 0;
        Shido01 = 0;
        Ippon02 = 0;
        Wazari02 = 0;
        Shido02 = 0;
        vencedorOk = 0;
        _vencedor = 0;
        _pto = "";
        _hansoku = false;
        shido = 0;

        jogou[0] = false;
        jogou[1] = false;
        jogouTime[0] = -1;
        jogouTime[1] = -1;
        jogouPowerCard[0] = -1;
        jogouPowerCard[1] = -1;

        // The bot's set sums to 3, which passes the non-zero check in CarregarAtivo.
        PowerCardsAtivosBoot = new int[] { 0, 1, 2 };
        // The fighters' cards are shown again only once both of this bout's loadouts arrive.
        PowerCardsAtivos01 = new int[3];
        PowerCardsAtivos02 = new int[3];

        // Shows the zeroed scores straight away.
        ShowPlacar();

        IniciarCPL(adversario1, adversario2);

    }

    /// <summary>
    /// Builds this client's view with its own fighter on the Judoca01 panel when that fighter is
    /// the second one.
    /// </summary>
    private void IniciarCPL(int adversario1, int adversario2)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        var Adversario01 = adversario1;
        var Adversario02 = adversario2;

        // Example: for IDs 5 and 7, client 7 gets Adversario01 = 7 and Adversario02 = 5, while
        // client 5 and any spectators keep 5 and 7.
        if (meuID == adversario2)
        {
            Adversario02 = adversario1;
            Adversario01 = adversario2;
        }
        else
        {
            Adversario01 = adversario1;
            Adversario02 = adversario2;
        }

        // The network order is kept apart from the display order, for the ID checks and the side
        // mapping.
        Adversario01Ori = adversario1;
        Adversario02Ori = adversario2;

        GameManager.Instancia.SetLimpaDados();

        Judoca01.transform.Find("Nome").GetComponent<Text>().text = GameManager.Instancia.GetNome(Adversario01);
        Judoca02.transform.Find("Nome").GetComponent<Text>().text = GameManager.Instancia.GetNome(Adversario02);

        var nomeImg = GestorDeRede.Instancia.GetAvatar(Adversario01);
        Judoca01.transform.Find("JudRandori").GetComponent<Image>().sprite = Resources.Load<Sprite>(nomeImg);

        nomeImg = GestorDeRede.Instancia.GetAvatar(Adversario02);
        Judoca02.transform.Find("JudRandori").GetComponent<Image>().sprite = Resources.Load<Sprite>(nomeImg);

        send.GetComponent<RawImage>().texture = Resources.Load<Sprite>("Images/playcard").texture;

        // The matchup message appears only when the area is not already open.
        if (!AreaRandori.activeSelf)
        {
            GameManager.Instancia.SetMsg(true, GameManager.Instancia.GetNome(Adversario01) + " x " + GameManager.Instancia.GetNome(Adversario02));
        }

        GameManager.Instancia.SetDadoOFF();

        AreaRandori.SetActive(true);
        // Every client that received ZerarRPC broadcasts from here; CarregarAtivo overwrites the
        // sets rather than adding to them, so repeated arrivals leave the same result.
        CarregarCardsAtivos(adversario1, adversario2);
    }

    public void SetSendActive(bool active)
    {
        send.SetActive(active);
    }

    public void CarregarCardsAtivos(int adversario1, int adversario2)
    {
        photonView.RPC("CarregarCardsAtivosRPC", RpcTarget.All, adversario1,adversario2);
    }

    /// <summary>
    /// Each fighter shows its own set, then broadcasts it tagged 1 or 2 by its network position;
    /// spectators send nothing.
    /// </summary>
    [PunRPC]
    private void CarregarCardsAtivosRPC(int judoca01, int judoca02)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (meuID == judoca01 || meuID == judoca02)
        {
            PowerCardManager.Instancia.MostrarAtivosRandori01();
        }

        Judoca judoca_ = GameManager.Instancia.GetJudoca();

        if (meuID == judoca01)
        {
            photonView.RPC("CarregarAtivo", RpcTarget.All, 1, judoca_.PowerCardsAtivos);
        }
        if (meuID == judoca02)
        {
            photonView.RPC("CarregarAtivo", RpcTarget.All, 2, judoca_.PowerCardsAtivos);
        }
    }

    /// <summary>
    /// Places a received set on the correct display side. Example: a set tagged 1 lands in
    /// PowerCardsAtivos02 on the second fighter's client and in PowerCardsAtivos01 everywhere else.
    /// </summary>
    [PunRPC]
    private void CarregarAtivo(int judoca, int[] powerCardsAtivos)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if(judoca == 1)
        {
            if(meuID == Instancia.Adversario02Ori)
                PowerCardsAtivos02 = powerCardsAtivos;
            else
                PowerCardsAtivos01 = powerCardsAtivos;

            // In solo mode the opponent side gets the bot set when the first fighter's set
            // arrives.
            if (GameManager.Instancia.isRandoriSolo)
            {
                PowerCardsAtivos02 = PowerCardsAtivosBoot;
            }
        }
        else
        {
            if (meuID == Instancia.Adversario02Ori)
                PowerCardsAtivos01 = powerCardsAtivos;
            else
                PowerCardsAtivos02 = powerCardsAtivos;
        }

        // ZerarRPC zeroed both arrays, so the cards are shown only after both sets have arrived
        // with a non-zero sum.
        if (PowerCardsAtivos01.Sum(x => x) > 0)
        {
            if (PowerCardsAtivos02.Sum(x => x) > 0)
            {
                photonView.RPC("MostrarAtivos", RpcTarget.All);
            }
        }
    }

    [PunRPC]
    private void MostrarAtivos()
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        change.SetActive(true);
        send.SetActive(true);
        // Spectators see the cards but do not get the change and send controls.
        if (meuID != Adversario01Ori && meuID != Adversario02Ori)
        {
            change.SetActive(false);
            send.SetActive(false);
        }

        PowerCardManager.Instancia.MostrarAtivosRandori01(PowerCardsAtivos01);
        PowerCardManager.Instancia.MostrarAtivosRandori02(PowerCardsAtivos02);
    }

    /// <summary>
    /// Runs on every client after a referee call and opens a new round: the timer restarts and the
    /// play state clears.
    /// </summary>
    private void RestartTimer()
    {
        inicio01 = DateTime.Now;
        startTime01 = true;

        _vencedor = 0;
        _pto = "";
        shido = 0;

        Jogou01 = false;
        Jogou02 = false;

        // Every client calls this from Pontuacao, so each one clears its own plays; an RPC to all
        // would clear a card that a faster fighter has already played for the next round.
        SetJogouRPC(1, false, 0, 0);
        SetJogouRPC(2, false, 0, 0);

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // Only the fighters get the send control back.
        if (meuID != Adversario01Ori && meuID != Adversario02Ori)
        {
            send.SetActive(false);
        }
        if (meuID ==  Adversario01Ori || meuID == Adversario02Ori)
        {
            send.SetActive(true);
        }

        PowerCardManager.Instancia.SetPosOriginal();
    }

    public void SetPlacarRandori(int vencedor, string pontAux)
    {
        photonView.RPC("SetPlacarRandoriRPC", RpcTarget.All, vencedor, pontAux);
    }

    /// <summary>
    /// Receives the winner in network order and maps it to the display side of this client before
    /// it counts the point.
    /// </summary>
    [PunRPC]
    private void SetPlacarRandoriRPC(int vencedor, string pontAux)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        int vencedorOri = vencedor;
        // Example: on the second fighter's client, vencedor 2 maps to side 1, the client's own
        // panel.
        if (vencedor == 2 && meuID == Adversario02Ori) vencedorOri = 1;
        if (vencedor == 1 && meuID == Adversario02Ori) vencedorOri = 2;

        _vencedor = vencedor;
        _pto = pontAux;

        if (vencedorOri == 1)
        {
            // AWASETE changes a held wazari into a full ippon.
            if (pontAux.ToUpper() == "AWASETE")
            {
                Wazari01 = 0;
                Ippon01 = 1;
            }
            if (pontAux.ToUpper() == "IPPON") Ippon01 += 1;
            if (pontAux.ToUpper() == "WAZARI") Wazari01 += 1;
            if (pontAux.ToUpper() == "SHIDO") Shido01 += 1;
            // A third shido gives the opponent an ippon.
            if (Shido01 == 3) Ippon02 = 1;
        }
        else
        {
            if (pontAux.ToUpper() == "AWASETE")
            {
                Wazari02 = 0;
                Ippon02 = 1;
            }
            if (pontAux.ToUpper() == "IPPON") Ippon02 += 1;
            if (pontAux.ToUpper() == "WAZARI") Wazari02 += 1;
            if (pontAux.ToUpper() == "SHIDO") Shido02 += 1; ;
            if (Shido02 == 3) Ippon01 = 1;
        }

        // For hansoku, vencedor named the penalized fighter, so the winner flips to the other one
        // and the point becomes IPPON.
        if(Shido01 == 3 || Shido02 == 3)
        {
            _hansoku = true;
            _vencedor = vencedor == 1 ? 2 : 1;
            _pto = "IPPON";
        }

        // Mover starts the card animation, and Update then runs Pontuacao or Finalizar when it
        // ends.
        Mover();

        ShowPlacar();
    }

    private void ShowPlacar()
    {
        var obj = Judoca01.transform.Find("Placar").Find("Pontos");
        // Ippon and wazari counts appear as one text, for example "1 0".
        obj.GetComponent<Text>().text = Ippon01 +" "+ Wazari01;

        obj = Judoca02.transform.Find("Placar").Find("Pontos");
        obj.GetComponent<Text>().text = Ippon02 + " " + Wazari02;

        obj = Judoca01.transform.Find("Placar").Find("Shido");
        var txt = obj.Find("ShidoTxt").GetComponent<Text>();
        txt.text = Shido01.ToString();

        obj = Judoca02.transform.Find("Placar").Find("Shido");
        txt = obj.Find("ShidoTxt").GetComponent<Text>();
        txt.text = Shido02.ToString();
    }

    public void AreaView(bool valor)
    {
        photonView.RPC("AreaViewRPC", RpcTarget.All, valor);
    }

    [PunRPC]
    private void AreaViewRPC(bool valor)
    {
        AreaRandori.SetActive(valor);
    }

    /// <summary>
    /// Only the first fighter's client continues, so Voltar is broadcast once; it maps winner 1 or
    /// 2 to that fighter's ID.
    /// </summary>
    private void Finalizar(int vencedor)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if (meuID != Adversario01Ori) return;

        int jogador = 0;
        if (vencedor == 1)
        {
            jogador = Adversario01Ori;
        }
        else
        {
            jogador = Adversario02Ori;
        }
        Voltar(jogador);
    }

    public void SetActive(bool ativo)
    {
        photonView.RPC("SetActiveRPC", RpcTarget.All, ativo);
    }

    [PunRPC]
    private void SetActiveRPC(bool ativo)
    {
        ArbitroCentral.SetActive(ativo);
    }

    public void Voltar(int vencedor)
    {
        int perdedor = 0;
            // If vencedor matches neither fighter, perdedor stays 0.
            if (vencedor == Adversario01Ori) perdedor = Adversario02Ori;
            if (vencedor == Adversario02Ori) perdedor = Adversario01Ori;
            photonView.RPC("VoltarRPC", RpcTarget.All,vencedor,perdedor);
    }

    /// <summary>
    /// PUN runs an RPC that returns IEnumerator as a coroutine, so every client waits here
    /// independently.
    /// </summary>
    [PunRPC]
    private IEnumerator VoltarRPC(int vencedor, int perdedor)
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if (meuID == Adversario01Ori || meuID == Adversario02Ori)
        {
            send.SetActive(true);
        }

        SoundManager.Instancia.randoriAudioLoop.mute = true;
        // Restores the main loop to the mute state saved in ZerarRPC.
        SoundManager.Instancia.audioLoop.mute = loopSoundMute;
        GameManager.Instancia.isRandori = false;
        GameManager.Instancia.isRandoriSolo = false;

        // Waits one second on every client before the area closes.
        yield return new WaitForSeconds(1);

        // Each client broadcasts these closing calls.
        SetActive(false);
        AreaView(false);
        // Board progress and placing are handled by the first fighter's client alone, so each is
        // done once.
        if (meuID == Adversario01Ori)
        {
            GameBoard.Instancia.SetProximo(false);
        }

        if (meuID == vencedor)
        {
            GameManager.Instancia.GetJudoca().SetPowerCard(true,"");
        }
        if (meuID == perdedor)
        {
            GameManager.Instancia.GetJudoca().SetPowerCard(false, "");
        }
        PowerCardManager.Instancia.MostrarAtivos(0);
       
        if(meuID == Adversario01Ori)
        {
            GameManager.Instancia.SetPlacar("IPPON", false, vencedor);
            GameManager.Instancia.SetPlacar("SHIDO", false, perdedor);
            GameBoard.Instancia.SetJudocaPosInicio(Adversario01Ori);
            GameBoard.Instancia.SetJudocaPosInicio(Adversario02Ori);
        }
    }

    public bool GetJogou(int jogador)
    {
        // jogador must be 1 or 2, or the index goes outside the array.
        return jogou[(jogador - 1)];
    }

    public void LimparArea()
    {
        photonView.RPC("LimparAreaRPC", RpcTarget.All);
    }

    [PunRPC]
    private void LimparAreaRPC()
    {
        ArbitroCentral.SetActive(false);
    }

    public void SetJogouCtrl(int jogador)
    {
        photonView.RPC("SetJogouCtrlPRC", RpcTarget.All, jogador);
    }

    [PunRPC]
    private void SetJogouCtrlPRC(int jogador)
    {
        if (jogador == 1) Jogou01 = true;
        if (jogador == 2) Jogou02 = true;
    }

    /// <summary>
    /// A play stops the local round timer and sends the elapsed time rounded to whole seconds;
    /// intervalo is updated in Update.
    /// </summary>
    public void SetJogou(int jogador, bool jogou, int powerCard)
    {
        if (jogou == true) startTime01 = false;

        photonView.RPC("SetJogouRPC", RpcTarget.All, jogador, jogou, Convert.ToInt32(intervalo.TotalSeconds), powerCard);
    }

    [PunRPC]
    private void SetJogouRPC(int jogador, bool jogouParm, int seconds, int powerCard)
    {
        jogou[(jogador - 1)] = jogouParm;

        // Clearing a play also resets its time and card to -1.
        if (jogouParm == false)
        {
            jogouTime[(jogador - 1)] = -1;
            jogouPowerCard[(jogador - 1)] = -1;
            return;
        }

        // Each play broadcasts a call that hides the referee image.
        LimparArea();

        jogouTime[(jogador - 1)] = seconds;
        jogouPowerCard[(jogador - 1)] = powerCard;

        // Once both fighters have played, a bout that is already decided only animates the cards;
        // otherwise the round is scored.
        if (GetJogou(1) && GetJogou(2))
        {
            if(vencedorOk > 0)
            {
                Mover();
                return;
            }
            VerVencedor();
        }
    }

    /// <summary>
    /// Only the first fighter's client scores, so the random bonuses are rolled once and shared
    /// through SetPlacarRandori.
    /// </summary>
    private void VerVencedor()
    {
        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // On this client the display sides match the network order, so Wazari01 belongs to fighter
        // 1.
        if (meuID != Adversario01Ori) return;

        int tempo01 = jogouTime[0];
        int tempo02 = jogouTime[1];

        int[] values01 = PowerCardManager.Instancia.GetPowerCard(1, jogouPowerCard[0]);
        int[] values02 = PowerCardManager.Instancia.GetPowerCard(2, jogouPowerCard[1]);

        // The fighter with fewer elapsed seconds gets two bonuses and the slower one gets one.
        // Random.Range with ints excludes the maximum, giving +5..9 and +3..5 against +8..19; a
        // tie counts fighter 2 as faster.
        if (tempo02 > tempo01)
        {
            values02[0] += UnityEngine.Random.Range(8, 20);
            values01[1] += UnityEngine.Random.Range(5, 10);
            values01[2] += UnityEngine.Random.Range(3, 6);
        }
        else
        {
            values01[0] += UnityEngine.Random.Range(8, 20);
            values02[1] += UnityEngine.Random.Range(5, 10);
            values02[2] += UnityEngine.Random.Range(3, 6);
        }

        int result01 = values01.Sum(x => x);
        int result02 = values02.Sum(x => x);

        int Vencedor = 0;
        string pto = "";

        // A pending shido replaces the card comparison, and Vencedor then names the penalized
        // fighter.
        if (shido > 0)
        {
            pto = "SHIDO";
            Vencedor = shido;
        }
        else
        {
            // Example: sums of 40 and 25 differ by 15, which gives WAZARI to fighter 1 (or AWASETE
            // if that fighter already holds one wazari); a gap above 20 gives IPPON, and a gap of
            // 5 or less gives EMPATE with Vencedor 0.
            if (Math.Abs(result01 - result02) <= 5)
            {
                pto = "EMPATE";
            }
            else
            {
                bool ajuste = false;
                if (result01 > result02)
                {
                    Vencedor = 1;
                    if (Wazari01 == 1) ajuste = true;
                }
                else
                {
                    Vencedor = 2;
                    if (Wazari02 == 1) ajuste = true;
                }

                if (Math.Abs(result01 - result02) > 20)
                {
                    pto = "IPPON";
                }
                else
                {
                    pto = "WAZARI";
                    if (ajuste) pto = "AWASETE";
                }
            }
        }

        SetPlacarRandori(Vencedor, pto);
    }

    /// <summary>
    /// Reads the broadcast result, shows the referee image and plays the call sounds, then waits
    /// before starting the next round.
    /// </summary>
    private IEnumerator Pontuacao()
    {
        int Vencedor = _vencedor;
        string pto = _pto;

        Texture txt = CarregaImagem(Vencedor,pto);

        ArbitroCentral.SetActive(true);
        ArbitroCentral.GetComponent<RawImage>().texture = txt;
        if (pto == "EMPATE")
        {
            SoundManager.Instancia.PlaySound("MATTE");
        }
        if (pto == "SHIDO")
        {
            if(_hansoku == false) SoundManager.Instancia.PlaySound("SHIDO");
        }
        if (pto == "WAZARI")
        {
            SoundManager.Instancia.PlaySound("WAZARI");
        }
        // Hansoku enters here even though _pto was set to IPPON, and it plays the shido and
        // hansoku calls instead of the ippon call.
        if (pto == "IPPON" || pto == "AWASETE" || _hansoku)
        {
            if (pto == "AWASETE")
            {
                SoundManager.Instancia.PlaySound("WAZARI",1000);
                SoundManager.Instancia.PlaySound("AWASETE",1000);
            }
            if (_hansoku)
            {
                SoundManager.Instancia.PlaySound("SHIDO", 1000);
                SoundManager.Instancia.PlaySound("hansoku", 2000);
            }
            else
                SoundManager.Instancia.PlaySound("IPPON",2000);
            
            SoundManager.Instancia.PlaySound("SOREMADE", 1000);
            SoundManager.Instancia.PlaySound("GACHI", 1000);

            // From now on, the next completed play or timer check only animates the cards, and
            // Update then ends the bout through Finalizar.
            vencedorOk = Vencedor;

            send.GetComponent<RawImage>().texture = Resources.Load<Sprite>("Images/rei").texture;
        }

        // Waits two seconds so the referee call stays on screen before the next round.
        yield return new WaitForSeconds(2);
        RestartTimer();
    }

    /// <summary>
    /// Picks the referee image for the winner's display side; pto values other than those listed
    /// return null.
    /// </summary>
    private Texture CarregaImagem(int vencedor, string pto)
    {
        Texture img = null;

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        int vencedorOri = vencedor;
        if (vencedor == 2 && meuID == Adversario02Ori) vencedorOri = 1;
        if (vencedor == 1 && meuID == Adversario02Ori) vencedorOri = 2;

        if (pto == "EMPATE")
        {
            img = Resources.Load<Sprite>("Images/matte").texture;
        }
        if (pto == "SHIDO")
        {
            if (vencedorOri == 1)
                img = Resources.Load<Sprite>("Images/shido02").texture;
            else
                img = Resources.Load<Sprite>("Images/shido").texture;
        }
        if (pto == "WAZARI")
        {
            if (vencedorOri == 1)
                img = Resources.Load<Sprite>("Images/wazari").texture;
            else
                img = Resources.Load<Sprite>("Images/wazari02").texture;
        }
        
        if (pto == "IPPON" || pto == "AWASETE")
        {
            if (vencedorOri == 1)
                img = Resources.Load<Sprite>("Images/ippon").texture;
            else
                img = Resources.Load<Sprite>("Images/ippon02").texture;

            if (vencedorOri == 1)
                img = Resources.Load<Sprite>("Images/gachi01").texture;
            else
                img = Resources.Load<Sprite>("Images/gachi02").texture;
        }

        return img;
    }

    /// <summary>
    /// Called from Update while the round timer is at 6 seconds or more.
    /// </summary>
    private void VerificarTimer()
    {
        if(vencedorOk > 0)
        {
            startTime01 = false;
            Mover();
            return;
        }

        photonView.RPC("VerShidoRPC", RpcTarget.All);
    }

    [PunRPC]
    private void VerShidoRPC()
    {
        // While nobody has played, the timer has no effect.
        if (Jogou01 == false && Jogou02 == false) return;

        // shido names the fighter who has not played.
        if (Jogou01 == true && Jogou02 == false) shido = 2;
        if (Jogou02 == true && Jogou01 == false) shido = 1;

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if (meuID != Adversario01Ori && meuID != Adversario02Ori) return;

        // Only the fighter who has not played goes on, and that fighter's client sends its
        // selected card automatically.
        if (meuID == Adversario01Ori && Jogou01) return;
        if (meuID == Adversario02Ori && Jogou02) return;

        if (Jogou01 && !Jogou02 && meuID == Adversario02Ori ) SendRandori(true);
        if (Jogou02 && !Jogou01 && meuID == Adversario01Ori) SendRandori(true);
    }

    public void SendRandori(bool shido = false)
    {

        // In solo mode the bot plays its card first.
        if (GameManager.Instancia.isRandoriSolo)
            Instancia.SendBot();

        var meuID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // Records the selected card from the local fighter's active set.
        int powerCard = GameManager.Instancia.GetJudoca().SelPowerCard;
        GameManager.Instancia.GetJudoca().AddPowerCardRandori(GameManager.Instancia.GetJudoca().PowerCardsAtivos[powerCard]);

        PowerCardManager.Instancia.PlayCard(meuID, 0);

        if (meuID == Instancia.Adversario01Ori)
        {
            Instancia.SetJogouCtrl(1);
            // GetJogou reads this client's flag, so a second send in the same round stops before
            // the play is broadcast again.
            if (Instancia.GetJogou(1)) return;
            Instancia.SetJogou(1, true, powerCard);
        }
        if (meuID == Instancia.Adversario02Ori)
        {
            Instancia.SetJogouCtrl(2);
            if (Instancia.GetJogou(2)) return;
            Instancia.SetJogou(2, true, powerCard);
        }

        Instancia.SetSendActive(false);
    }

    private void Mover()
    {
        _startTime = Time.time;

        _endMarker = PosFinal.transform.position;
        _startMarker01 = PowerCardManager.Instancia.CardPlay01.transform.position;
        _startMarker02 = PowerCardManager.Instancia.CardPlay02.transform.position;
        _journeyLength01 = Vector3.Distance(_startMarker01, _endMarker);
        _journeyLength02 = Vector3.Distance(_startMarker02, _endMarker);

        // The speed scales with card 1's path, so that path always takes 280/200 = 1.4 s to
        // finish; Update stops it at 0.9 of the way, after about 1.26 s.
        _speed = _speedInicial * _journeyLength01 / _distPadrao;

        _mover = true;

        _objeto01 = PowerCardManager.Instancia.CardPlay01;
        _objeto02 = PowerCardManager.Instancia.CardPlay02;
    }

    /// <summary>
    /// The bot always plays card index 2 as fighter 2.
    /// </summary>
    public void SendBot()
    {
        int valor = 2;
        PowerCardManager.Instancia.PlayCard(2, valor);

        if (Instancia.GetJogou(2)) return;

        Instancia.SetJogou(2, true,valor);
    }

    // Update is called once per frame
    void Update()
    {
        if (startTime01)
        {
            intervalo = DateTime.Now - inicio01;
            // Shows the elapsed whole seconds with two digits, for example "03".
            txtTimer01.GetComponent<Text>().text = Convert.ToInt32(intervalo.TotalSeconds).ToString().PadLeft(2, '0');
            if (intervalo.TotalSeconds >= 6)
            {
                VerificarTimer();
            }
        }

        if (_mover)
        {
            float distCovered = (Time.time - _startTime) * _speed;
            float journeyFraction01 = distCovered / _journeyLength01;
            // Card 2 shares card 1's speed, so it can reach its end earlier or later than card 1.
            float journeyFraction02 = distCovered / _journeyLength02;
            _objeto01.transform.position = Vector3.Lerp(_startMarker01, _endMarker, journeyFraction01);
            _objeto02.transform.position = Vector3.Lerp(_startMarker02, _endMarker, journeyFraction02);

            // Only card 1's progress decides when the animation stops.
            if(journeyFraction01 >= 0.9f)
            {
                _mover = false;
                PowerCardManager.Instancia.CardPlay01.SetActive(false);
                PowerCardManager.Instancia.CardPlay02.SetActive(false);
                if (vencedorOk > 0 )
                {
                    Finalizar(vencedorOk);
                    return;
                }
                StartCoroutine(Pontuacao());
            }

        }

    }
}
