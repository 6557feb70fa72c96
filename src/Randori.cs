/*
 * Runs a networked two-player judo bout as a chain of Photon RPCs, with one shared instance per
 * scene. Iniciar broadcasts ZerarRPC, which resets scores and audio on every client and enters
 * IniciarCPL, where each competitor rolls a die. FimDados broadcasts each roll; once both values
 * are nonzero, the higher roller gets the answer button, and a tie rolls again.
 * SetPlacarRandoriRPC adds to the answering side's tally and then either starts the next round
 * through IniciarCPL or ends the bout with Finalizar. Finalizar shows the winner banner and arms
 * Update, which after a delay or Escape runs FinalizarCPL to restore audio and close the area.
 */
using System;
using System.Collections;
using System.Threading;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using ExitGames.Client.Photon.StructWrapping;
using Photon.Realtime;
using UnityEngine.UI;

public class Randori : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set by the first Awake; other classes reach the bout through it.
    /// </summary>
    public static Randori Instancia { get; private set; }

    [SerializeField] private GameObject AreaRandori;
    [SerializeField] private GameObject Judoca01;
    [SerializeField] private GameObject Judoca02;
    [SerializeField] private GameObject Gachi;

    public int Dado01, Dado02;
    public bool dado01ok, dado02ok;

    private int Adversario02, Adversario01;
    private int Ippon01, Wazari01, Shido01;
    private int Ippon02, Wazari02, Shido02;
    private int Rodada;

    public bool dadoOn, responderOn;
    public int respondendo; // 0 - não iniciado, 1 - judoca 01, 2 - judoca 02

    public int quemSou;

    private bool loopSoundMute;
    private bool fim;
    private DateTime inicio;

    private void Awake()
    {
        // A second copy destroys its whole GameObject, so only the first instance keeps receiving
        // calls.
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instancia = this;
        loopSoundMute = false;
    }

    public void Iniciar(int adversario)
    {
        // An opponent of 0 becomes 90, which ZerarRPC reads as a solo bout.
        if (adversario == 0) adversario = 90;
        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // Sent to all clients, including this one, so every client resets the same state with the
        // same two IDs.
        photonView.RPC("ZerarRPC", RpcTarget.All,
            idLocal, adversario);
    }

    [PunRPC]
    private void ZerarRPC(int adversario1, int adversario2)
    {
        // Trata Shiai para solo
        fim = false;
        GameManager.Instancia.SetMsg(true, "SHIAI", 0);
        SoundManager.Instancia.PlaySound("SHIAI", 0);

        GameManager.Instancia.isRandori = true;
        // The flag is only set here; FinalizarCPL clears it.
        if (adversario1 == 90 || adversario2 == 90) GameManager.Instancia.isRandoriSolo = true;

        // Keeps the current mute state of the main loop so that FinalizarCPL can restore it after
        // the bout.
        loopSoundMute = SoundManager.Instancia.audioLoop.mute;
        SoundManager.Instancia.audioLoop.mute = true;
        SoundManager.Instancia.randoriAudioLoop.mute = !SoundManager.Instancia.isOn();

        dado01ok = false;
        dado02ok = false;

        dadoOn = false;
        responderOn = false;
        respondendo = 0;

        Ippon01 = 0;
        Wazari01 = 0;
        Shido01 = 0;

        Ippon02 = 0;
        Wazari02 = 0;
        Shido02 = 0;

        Rodada = 0;

        Judoca01.transform.Find("Responder01").gameObject.SetActive(false);
        Judoca02.transform.Find("Responder02").gameObject.SetActive(false);

        ShowPlacar();

        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // quemSou is 1 or 2 for a competitor and keeps its previous value on a client whose ID
        // matches neither.
        if (idLocal == adversario1) quemSou = 1;
        if (idLocal == adversario2) quemSou = 2;

        IniciarCPL(adversario1, adversario2);
    }

    /// <summary>
    /// Starts a dice round. It runs at the start of the bout, after each scored round and after a
    /// tie, so it must zero Dado01 and Dado02 for the both-nonzero test in FimDadosRPC.
    /// </summary>
    private void IniciarCPL(int adversario1, int adversario2)
    {
        dadoOn = true;
        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        GameManager.Instancia.SetLimpaDados(0);
        Judoca01.transform.Find("Nome").GetComponent<Text>().text = GameManager.Instancia.GetNome(adversario1);
        Judoca02.transform.Find("Nome").GetComponent<Text>().text = GameManager.Instancia.GetNome(adversario2);

        Judoca01.transform.Find("Dado01").gameObject.SetActive(false);
        Judoca02.transform.Find("Dado02").gameObject.SetActive(false);

        // Only the local competitor's own die is shown; the opponent's stays hidden until both
        // rolls arrive.
        if (idLocal == adversario1) Judoca01.transform.Find("Dado01").gameObject.SetActive(true);
        if (idLocal == adversario2) Judoca02.transform.Find("Dado02").gameObject.SetActive(true);

        Dado01 = 0;
        Dado02 = 0;

        Adversario02 = adversario2;
        Adversario01 = adversario1;

        string avatarAux;
        avatarAux = GestorDeRede.Instancia.GetAvatar(Adversario01,false);
        Judoca01.transform.Find("JudRandori").GetComponent<Image>().sprite = Resources.Load<Sprite>(avatarAux);
        avatarAux = GestorDeRede.Instancia.GetAvatar(Adversario02,false);
        Judoca02.transform.Find("JudRandori").GetComponent<Image>().sprite = Resources.Load<Sprite>(avatarAux);

        // The area is still hidden only at the start of the bout, so the name banner appears once
        // rather than on every round.
        if (!AreaRandori.activeSelf) GameManager.Instancia.SetMsg(true, GameManager.Instancia.GetNome(adversario1) + " x " + GameManager.Instancia.GetNome(adversario2), 0);
        GameManager.Instancia.SetDadoOFF();
        AreaRandori.SetActive(true); 
    }

    public void AtivaDado02()
    {
        Judoca02.transform.Find("Dado02").gameObject.SetActive(true);
    }

    public void FimDados(int num)
    {
        // Sends this side's rolled value to all clients, so each one records both dice.
        int aux = num == 1 ? Dado01 : Dado02;
        photonView.RPC("FimDadosRPC", RpcTarget.All, num, aux);
    }

    [PunRPC]
    private void FimDadosRPC(int num, int dado)
    {
        // Valores recedidos
        if (num == 1)
        {
            Dado01 = dado;
            dado01ok = true;
        }
        else
        {
            Dado02 = dado;
            dado02ok = true;
        }

        // Trata dados
        if (Dado01 > 0 && Dado02 > 0)
        {
            Judoca01.transform.Find("Dado01").gameObject.SetActive(true);
            Judoca02.transform.Find("Dado02").gameObject.SetActive(true);
            dadoOn = false;

            // The sprite is picked by value; for example, a roll of 4 loads Images/dado04.
            string spriteAux = "dado0" + Dado01.ToString();
            Judoca01.transform.Find("Dado01").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + spriteAux);
            spriteAux = "dado0" + Dado02.ToString();
            Judoca02.transform.Find("Dado02").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + spriteAux);

            // Decide quem responde
            if (Dado01 > Dado02)
            {
                Responder(1);
            }
            else if (Dado02 > Dado01)
            {
                Responder(2);
            } else
            {
                GameManager.Instancia.SetMsg(true, "Empate, jogue o dado novamente", Adversario01);
                GameManager.Instancia.SetMsg(true, "Empate, jogue o dado novamente", Adversario02);
                dado01ok = false;
                dado02ok = false;
                // Both dice are zeroed again inside IniciarCPL, so the round waits for two fresh
                // rolls.
                IniciarCPL(Adversario01, Adversario02);
            }
        }
    }

    private void Responder(int jogador)
    {
        respondendo = jogador;
        responderOn = true;

        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (jogador == 1 && idLocal == Adversario01) Judoca01.transform.Find("Responder01").gameObject.SetActive(true);
        // In a solo bout there is no second human, so side 2's answer button appears on the local
        // client.
        if (jogador == 2 && (idLocal == Adversario02 || GameManager.Instancia.isRandoriSolo)) Judoca02.transform.Find("Responder02").gameObject.SetActive(true);
    }

    public void SetPlacarRandori(string pontAux)
    {
        photonView.RPC("SetPlacarRandoriRPC", RpcTarget.All, pontAux);
    }

    [PunRPC]
    private void SetPlacarRandoriRPC(string pontAux)
    {
        // Any value other than 1, including 0, scores for side 2. The match is case-insensitive,
        // and a string that matches none of the three still counts as a round.
        if (respondendo == 1)
        {
            // Placar 01
            if (pontAux.ToUpper() == "IPPON") Ippon01++;
            if (pontAux.ToUpper() == "WAZARI") Wazari01++;
            if (pontAux.ToUpper() == "SHIDO") Shido01++;
        }
        else
        {
            // Placar 02
            if (pontAux.ToUpper() == "IPPON") Ippon02++;
            if (pontAux.ToUpper() == "WAZARI") Wazari02++;
            if (pontAux.ToUpper() == "SHIDO") Shido02++;
        }

        ShowPlacar();

        Rodada++;

        // Fim Randori
        if (Ippon01 == 2 || Ippon02 == 2) Rodada = 3;
        if (Ippon01 == 1 && Wazari01 == 1) Rodada = 3;
        if (Ippon02 == 1 && Wazari02 == 1) Rodada = 3;

        if (Rodada >= 3)
        {
            Finalizar();
        }
        else
        {
            // Zera a rodada
            dado01ok = false;
            dado02ok = false;
            dadoOn = false;
            responderOn = false;
            respondendo = 0;

            Judoca01.transform.Find("Responder01").gameObject.SetActive(false);
            Judoca02.transform.Find("Responder02").gameObject.SetActive(false);
            // Flags and buttons are cleared first so that the new dice round starts from the same
            // state as the first one.
            IniciarCPL(Adversario01, Adversario02);
        }
    }

    // MOSTRA O PLACAR NAS TELAS
    private void ShowPlacar()
    {
        // Pontos shows ippon then wazari, for example "1 0".
        Judoca01.transform.Find("Placar").Find("Pontos").GetComponent<Text>().text = Ippon01.ToString() + " " + Wazari01.ToString();
        Judoca02.transform.Find("Placar").Find("Pontos").GetComponent<Text>().text = Ippon02.ToString() + " " + Wazari02.ToString();

        Judoca01.transform.Find("Placar").Find("Shido").Find("ShidoTxt").GetComponent<Text>().text = Shido01.ToString();
        Judoca02.transform.Find("Placar").Find("Shido").Find("ShidoTxt").GetComponent<Text>().text = Shido02.ToString();
    }

    public void Perguntar()
    {
        GameBoard.Instancia.SetResponder("?");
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
    /// Ends the bout at once on every client, whatever the round count.
    /// </summary>
    public void Maita()
    {
        photonView.RPC("FinalizarRPC", RpcTarget.All);
    }

    [PunRPC]
    private void FinalizarRPC()
    {
        Finalizar();
    }

    public void Finalizar()
    {
        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // Ippon weighs 100, wazari 10 and each shido takes away 5. For example, 1 ippon with 1
        // shido gives 95, which beats 2 wazari at 20.
        int val01 = Ippon01 * 100 + Wazari01 * 10 - Shido01 * 5;
        int val02 = Ippon02 * 100 + Wazari02 * 10 - Shido02 * 5;

        int idGanhouIppon = 0, idGanhouShido = 0;

        // Computa os pontos
        if (idLocal == Adversario01)
        {
            if (val01 > val02)
            {
                idGanhouIppon = Adversario01;
                idGanhouShido = Adversario02;
            }
            else if (val02 > val01)
            {
                idGanhouIppon = Adversario02;
                idGanhouShido = Adversario01;
            }

            // On equal scores both IDs stay 0.
            GameManager.Instancia.SetPlacar("IPPON",false,idGanhouIppon);
            GameManager.Instancia.SetPlacar("SHIDO",false,idGanhouShido);

            GameBoard.Instancia.SetJudocaPosInicio(Adversario01);
            GameBoard.Instancia.SetJudocaPosInicio(Adversario02);
        }

        // Broadcasts to all clients, so everyone sees the area while the banner shows.
        AreaView(true);

        if (val01 > val02)
        {
            Gachi.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/gachi01");
        }
        else
        {
            Gachi.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/gachi02");
        }
        Gachi.SetActive(true);

        SoundManager.Instancia.PlaySound("GACHI", 0);

        // Start time for the automatic close in Update, two seconds ahead so the banner stays
        // two seconds longer.
        inicio = System.DateTime.Now.AddSeconds(2);
        fim = true;
    }

    private IEnumerator FinalizarCPL()
    {
        SoundManager.Instancia.randoriAudioLoop.mute = true;
        // Returns the main loop to the mute state saved in ZerarRPC.
        SoundManager.Instancia.audioLoop.mute = loopSoundMute;

        GameManager.Instancia.isRandori = false;
        GameManager.Instancia.isRandoriSolo = false;

        yield return new WaitForSeconds(1);
        Gachi.SetActive(false);

        AreaView(false);

        int idLocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // Only side 1's client calls SetProximo.
        if (idLocal == Adversario01) GameBoard.Instancia.SetProximo(false);
    }

    // ESC SAI
    private void Update()
    {
        if (fim)
        {
            // Seconds is the seconds part of the span, not the total; since this runs every frame,
            // the check fires as soon as that part reaches 5.
            TimeSpan duracao = System.DateTime.Now - inicio;
            Int32 segundos = 5;
            if (Input.GetKeyDown(KeyCode.Escape) || duracao.Seconds >= segundos)
            {
                // Cleared before the coroutine starts so that FinalizarCPL is started only once
                // per bout.
                fim = false;
                StartCoroutine(FinalizarCPL());
            }
        }
    }

}
