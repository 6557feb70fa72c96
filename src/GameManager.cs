/*
 * Runs a networked board game for up to four players over Photon, with one shared instance per
 * scene holding the four slots (start marker, judoca piece, score panel) and mapping a player
 * number to each. Public methods mostly resolve the local player's "ID" custom property when given
 * 0 and then broadcast an RPC, so every client applies the same change to its own copy of the UI
 * and Judoca components. Turn order moves through ProximoJogador, which broadcasts the new current
 * player, and each client's IniciarJogada then shows or hides the die. Scoring runs only on the
 * client that owns the scored player; that client then pushes the resulting counts to the others.
 * Messages, chat history and the game-over screen follow the same broadcast-then-filter pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class GameManager : MonoBehaviourPunCallbacks
{
 	
	[SerializeField]
	private GameObject PosInicial01;
	[SerializeField]
	private GameObject PosInicial02;
	[SerializeField]
	private GameObject PosInicial03;
	[SerializeField]
	private GameObject PosInicial04;
	
	[SerializeField]
	private GameObject Judoca01;
	[SerializeField]
	private GameObject Judoca02;
	[SerializeField]
	private GameObject Judoca03;
	[SerializeField]
	private GameObject Judoca04;
	
	[SerializeField]
	private GameObject Jogador_01;
	[SerializeField]
	private GameObject Jogador_02;
	[SerializeField]
	private GameObject Jogador_03;
	[SerializeField]
	private GameObject Jogador_04;

	[SerializeField]
	private GameObject Dado;

    [SerializeField]
    private GameObject Maita;
    [SerializeField]
	private GameObject MsgPanel;
	[SerializeField]
	private Text Msg;
 	[SerializeField]
	private GameObject Restart;
	[SerializeField]
    private GameObject GameOverObj;

	/// <summary>
	/// Number of the player whose turn it is; compared with the local "ID" property to decide who
	/// may roll and advance the turn.
	/// </summary>
	public int jogadorAtual =1;
	public bool isRandori = false;
	public bool isGameOver = false;
	public bool isRandoriSolo = false;

	/// <summary>
	/// Counts AdicionaJogador calls received on this client, one per player's buffered Start RPC.
	/// </summary>
	private int _jogadoresEmJogo = 0;

	/// <summary>
	/// Single character set through SetTipoRandori; starts as 'D' until a player picks a type.
	/// </summary>
	private char tipoRandori = 'D';

    /// <summary>
    /// Stays true until the local player has seen the arrow hint in InstrucaoSeta; while true, the
    /// die hints are shown.
    /// </summary>
    private bool firstTime = true;

	/// <summary>
	/// Belt colors indexed by a Judoca's Faixa value, 1 through 8; index 0 is never assigned and
	/// keeps the default Color.
	/// </summary>
	private Color[] _corFaixa = new Color[9];

	/// <summary>
	/// Set by SetMsgRPC when a panel is shown to this client and cleared on every message RPC;
	/// msgTime records when it was last shown or hidden.
	/// </summary>
	public bool msgOk = false;
    public DateTime msgTime;

    /// <summary>
    /// Chat lines as "name time: text", oldest first, capped at 30 entries by SetChatLogRPC.
    /// </summary>
    public List<string> chatLog { get; set; }
	public static GameManager Instancia { get; private set; }
	
	void Awake () {

		// A second GameManager in the scene destroys its own object, so Instancia keeps pointing
		// at the first one.
		if (Instancia != null && Instancia != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Instancia = this;

		_corFaixa[1] = Color.white;
		_corFaixa[2] = new Color (0f, 181f / 255f, 226 / 255f);
		_corFaixa[3] = Color.yellow;
		_corFaixa[4] = new Color(1f, 100f / 255f, 0);
		_corFaixa[5] = Color.green;
		_corFaixa[6] = new Color(148f / 255f, 0f, 211f / 255f);
		_corFaixa[7] = new Color(90f / 255f, 43f / 255f, 3f / 255f);
		_corFaixa [8] = Color.black;

        chatLog = new List<string>();

    }
    // Use this for initialization
	void Start()
    {

		// AllBuffered makes Photon replay this call to players who join later, so every client
		// ends up counting every player, including those who arrived before it.
		photonView.RPC("AdicionaJogador", RpcTarget.AllBuffered);

   	}


	[PunRPC]
	void AdicionaJogador() {
		
		_jogadoresEmJogo ++;

		// With more than four players connected the target is capped at four, the number of slots
		// this class holds.
		int totJogadores = PhotonNetwork.PlayerList.Length;

		if(totJogadores > 4) {
			totJogadores = 4;
		}

		// Fires only on the call that brings the count up to the connected total; for example,
		// with three players, the third call runs CriaJogador(3).
		if(_jogadoresEmJogo == totJogadores) {
			CriaJogador(_jogadoresEmJogo);
		}

	}

	public void CriaJogador(int jogador) {

	}
   

    public void SetRestartActive(bool valor)
    {
        Restart.SetActive(valor);
		// Both conditions are always evaluated with the non-short-circuit &; the hint shows only
		// while first-turn hints are still active and the button is being shown.
		if (firstTime == true & valor == true) {
            SetMsg(true, "Se não aparecer o dado, clique na figura (azul) abaixo.");

        }
    }

	public void SetTipoRandori(string tipo) {
		photonView.RPC("SetTipoRandoriRPC", RpcTarget.All, tipo);
	}
	[PunRPC]
	void SetTipoRandoriRPC(string tipo) {
		// Convert.ToChar throws a FormatException unless the string has exactly one character, so
		// callers must pass a one-letter type.
		tipoRandori = Convert.ToChar (tipo);
	}
	public char GetTipoRandori() {
		return tipoRandori;
	}

	public void SetDadosIniciais(int ator=0) {
		
		if (ator == 0) {
			// 0 stands for "myself": the local player's "ID" custom property chosen as the slot
			// number.
			ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		}

		photonView.RPC("SetDadosIniciaisRPC", RpcTarget.All, ator);
	}

	[PunRPC]
	private void SetDadosIniciaisRPC(int ator) {
		
		int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		string img = "";

		// Every client fills in the same slot, so all screens show that player's marker, name,
		// class text and avatar. Values outside 1 to 4 match no case and change nothing.
		switch(ator) {

			case 1:
	  			PosInicial01.SetActive(true);
	  			Jogador_01.SetActive(true);
                Jogador_01.transform.Find("Nome").GetComponent<Text>().text = GetNome(1);
                Jogador_01.transform.Find("Classe").GetComponent<Text>().text = GameBoard.Instancia.GetClasseDes(GameBoard.Instancia.GetClasseOriginal());

				img = GestorDeRede.Instancia.GetAvatar(1, false);
                Jogador_01.GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                GetJudocaObj(1).GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

 				// Only the owner of the slot gets the chat button in their own panel.
 				if (ator == atorAtual) {
					Jogador_01.transform.Find("btnChat").gameObject.SetActive(true);
 				}


  		  break;


		case 2:

                PosInicial02.SetActive(true);
                Jogador_02.SetActive(true);
                Jogador_02.transform.Find("Nome").GetComponent<Text>().text = GetNome(2);
                Jogador_02.transform.Find("Classe").GetComponent<Text>().text = GameBoard.Instancia.GetClasseDes(GameBoard.Instancia.GetClasseOriginal());

				img = GestorDeRede.Instancia.GetAvatar(2, false);
                Jogador_02.GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                GetJudocaObj(2).GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                if (ator == atorAtual) {
					Jogador_02.transform.Find("btnChat").gameObject.SetActive(true);
				}

        	break;
		case 3:

                PosInicial03.SetActive(true);
                Jogador_03.SetActive(true);
                Jogador_03.transform.Find("Nome").GetComponent<Text>().text = GetNome(3);
                Jogador_03.transform.Find("Classe").GetComponent<Text>().text = GameBoard.Instancia.GetClasseDes(GameBoard.Instancia.GetClasseOriginal());

				img = GestorDeRede.Instancia.GetAvatar(3, false);
                Jogador_03.GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                GetJudocaObj(3).GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                if (ator == atorAtual) {
					Jogador_03.transform.Find("btnChat").gameObject.SetActive(true);
				}

  		break;
		case 4:

                PosInicial04.SetActive(true);
                Jogador_04.SetActive(true);
                Jogador_04.transform.Find("Nome").GetComponent<Text>().text = GetNome(4);
                Jogador_04.transform.Find("Classe").GetComponent<Text>().text = GameBoard.Instancia.GetClasseDes(GameBoard.Instancia.GetClasseOriginal());

				img = GestorDeRede.Instancia.GetAvatar(4, false);
                Jogador_04.GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                GetJudocaObj(4).GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

                if (ator == atorAtual) {
					Jogador_04.transform.Find("btnChat").gameObject.SetActive(true);
				}

  		break;

		}


	}

 	public void SetPosicao(int  ator) {
		
		Judoca judoca = GetJudoca (ator);

		// Odd slots start at column -1 and even slots at column 8, on rows 0, 2, 4 and 6. Any
		// other number leaves the piece's position unchanged but still sends it to GameBoard.
		switch(ator) {
			case 1:
			judoca.PosLin = 0;
				judoca.PosCol = -1;
				break;
			case 2:
			judoca.PosLin = 2;
				judoca.PosCol = 8;
				break;
			case 3:
			judoca.PosLin = 4;
				judoca.PosCol = -1;
				break;
			case 4:
			judoca.PosLin = 6;
				judoca.PosCol = 8;
				break;
		}

		GameBoard.Instancia.SetJudocaPos (new Tuple<int, int>(judoca.PosLin, judoca.PosCol), ator);
	}
	public void IniciarJogada(int ator = 0) {

		// A turn number with no connected player gives an empty name; for example, with actors 1
		// and 3 the turn can move from 1 to 2. This branch runs before the game-over check and
		// returns after asking DadoControle for a new start with the value 3.
		if (GetNome (jogadorAtual) == "") {
			DadoControle.Instancia.SetInicioJogada (true, 3);
			return;
		}

		if (isGameOver) {
			return;
		}


		if (ator == 0) {
			ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		}

		// With no argument this resets every slot to the small, white icon; only the local
		// player's own turn re-highlights the current slot below.
		SetJogadorDefault();

		if (ator == jogadorAtual) {
			
			SetRestartActive (false);


			// Steps for the player whose turn it is: hide restart, enlarge the piece, reset the
			// dice value, show the die, announce the turn and start per-turn stats.
			GameBoard.Instancia.carregou = true;
			SetJogadorDefault (jogadorAtual);

            GameBoard.Instancia.SetDados(0);

			Dado.SetActive(true);

			GameBoard.Instancia.SetRodape ("SUA VEZ", ator);

			SoundManager.Instancia.PlaySound("HAJIME", 0);

			StatManager.Instancia.InicializaDet();

			if (firstTime == true) {
                    SetMsg(true, "Clique no DADO para jogar", ator);
				StatManager.Instancia.AddDet(false, "Iniciado");

			}
			
			DadoControle.Instancia.SetInicioJogada(true, 20);

			return;

		}

		// Other clients see the die hidden and a footer naming who is playing.
		Dado.SetActive(false);


			GameBoard.Instancia.SetRodape( GetNome(jogadorAtual) + " está jogando", ator);

	}
 

	public void InstrucaoSeta() {
 			int ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];

			// Clearing firstTime here ends the first-turn hints for the die and the restart
			// button, so this must run only after the first move.
			if (ator == jogadorAtual & firstTime == true) {
				SetMsg (true, "Clique na seta para andar", ator);
				firstTime = false;

			}
	}

	private void SetJogadorDefault(int ator = 0)
	{

		// The highlight color comes from the local player's belt, whichever slot is highlighted.
		// White (Faixa 1) is swapped for light gray, because unhighlighted icons are also tinted
		// white.
		Color colorFaixa = _corFaixa[GetJudoca(0).Faixa];
		if (GetJudoca(0).Faixa == 1) {
			colorFaixa = new Color (220f / 255f, 220f / 255f, 220f / 255f);
		}

		// The loop runs over slot numbers 1 up to the player count, and numbers above 4 match no
		// case. With two players only Judoca01 and Judoca02 are resized.
		for(int i=1; i <= PhotonNetwork.PlayerList.Length; i++) {
			
			switch(i) {
			case 1:
				if (i == ator) {
					Judoca01.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120f, 120f);
					Judoca01.GetComponent<Image> ().color = colorFaixa;
				} else {
					Judoca01.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100f, 100f);
					Judoca01.GetComponent<Image> ().color = Color.white;
				}

				break;
			case 2:
				if (i == ator) {
					Judoca02.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120f, 120f);
					Judoca02.GetComponent<Image> ().color = colorFaixa;
				} else {
					Judoca02.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100f, 100f);
					Judoca02.GetComponent<Image> ().color = Color.white;
				}

				break;
			case 3:
				if (i == ator) {
					Judoca03.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120f, 120f);
					Judoca03.GetComponent<Image> ().color = colorFaixa;
				} else {
					Judoca03.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100f, 100f);
					Judoca03.GetComponent<Image> ().color = Color.white;
				}

				break;
			case 4:
				if (i == ator) {
					Judoca04.GetComponent<RectTransform> ().sizeDelta = new Vector2 (120f, 120f);
					Judoca04.GetComponent<Image> ().color = colorFaixa; 

				} else {
					Judoca04.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100f, 100f);
					Judoca04.GetComponent<Image> ().color = Color.white;
				}
				break;
			}


		}


	}


 	public void SetDadoOFF()
	{
		        photonView.RPC("SetDadoOFFRPC", RpcTarget.All);
 	}

	[PunRPC]
	void SetDadoOFFRPC()
	{
        // Clears the step count and its on-screen text on every client, together with hiding the
        // die.
        PadClick.Instancia.passos = 0;
        GameObject.FindGameObjectWithTag("passos").GetComponent<UnityEngine.UI.Text>().text = "0";

        Dado.SetActive (false);
 	}

	public void SetLimpaDados(int ator = 0)
	{
		if (ator == 0) {
			 ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		}

		photonView.RPC("SetLimpaDadosRPC", RpcTarget.All, ator);
 	}

	#region Control Methods

	[PunRPC]
	void SetLimpaDadosRPC(int ator) { 
		// Hides the "Dado" child of that player's score panel on every client.
		GetPlacar(ator).transform.Find("Dado").gameObject.SetActive (false);
 	}
	#endregion


	public void ProximoJogador(bool timer = false) {

		int ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];

		// Only the current player may end their own turn unless timer is true, which lets another
		// client force the change. The non-short-circuit | evaluates both sides.
		if (jogadorAtual == ator | timer) {

			jogadorAtual++;

			// Wraps past the last player's ActorNumber back to the first; for example, with actors
			// 1, 2 and 3 the turn goes 3 → 4 → 1.
			if (jogadorAtual > PhotonNetwork.PlayerList.Last ().ActorNumber) {
				jogadorAtual = PhotonNetwork.PlayerList.First ().ActorNumber;
			}

            photonView.RPC("ProximoJogadorRPC", RpcTarget.All, jogadorAtual);


		}


	}

	[PunRPC]
	void ProximoJogadorRPC(int jog)
	{

		// Every client, including the sender, overwrites its copy of the turn and then runs
		// IniciarJogada with its own ID.
		jogadorAtual = jog;

		IniciarJogada();

	}

	public GameObject GetPlacar(int ator = 0) {
 		if (ator == 0) {
 			 ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		}

		// Any number other than 2, 3 or 4, including 0 after resolution failures or out-of-range
		// values, falls back to slot 1.
		GameObject jogadorObj = Jogador_01;

		if(ator == 2) {
			jogadorObj = Jogador_02;
		}

		if(ator == 3) {
			jogadorObj = Jogador_03;
		}

		if(ator == 4) {
			jogadorObj = Jogador_04;
		}
 
		return jogadorObj;
	}

    #region Control Methods

    public void SetMsg(bool onoff, string texto, int ator=0)
    {

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		// 99 means "only me", resolved to the local ID before sending; 0 is sent as is and means
		// every client.
		if (ator == 99) {
			ator = atorlocal;
		}

		photonView.RPC("SetMsgRPC", RpcTarget.All, onoff, texto, ator);

    }
    [PunRPC]
    void SetMsgRPC(bool onoff, string texto, int ator)
    {

		// Desabilitando msg para não ficar mensagem presa.
		msgOk = false;

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		// Shows or hides the panel when the message is for everyone (0) or for this client's own
		// ID; other clients do nothing further.
		if (ator == 0 | (ator != 0 & ator == atorlocal)) {

			MsgPanel.SetActive (onoff);
			msgOk = onoff;
			msgTime = System.DateTime.Now;
			if (onoff) {
				Msg.text = texto;
			} else { 
				Msg.text = "";
			}

		}
    }

    #endregion

    public void SetPlacar(string ponto, bool promover, int ator)
    {

		// 90 is the number GetNome reports as "Master Bot"; its points are never recorded.
		if (ator == 90) {
			return;
		}

		photonView.RPC("SetPlacarVerAtorRPC", RpcTarget.All, ponto, promover, ator);

    }

    [PunRPC]
    void SetPlacarVerAtorRPC(string ponto, bool promover, int ator)
    {

		int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];

		// The RPC reaches everyone, but only the client that owns the scored player runs the
		// scoring; the others get the result later through SetPlacarRPC.
		if (atorAtual != ator) {
   			return;
		}

		bool respSurpresa = GameBoard.Instancia.respSurpresa;

		if (ator == atorAtual) {
            // The message and sound use the point name as received, so a second wazari still plays
            // "WAZARI" though it is scored as ippon below.
            Instancia.SetMsg(true, ponto.ToUpper(), ator);

        }

 		GameObject placarObj = GetPlacar(ator);

		Judoca judoca = GetJudoca(ator);

		ponto = ponto.ToLower();
		if(ator == atorAtual) {
			SoundManager.Instancia.PlaySound(ponto.ToUpper(), 0);
		}

		bool promoveJudoca = false;

		if (promover == false) {

            if (ponto == "shido")
            {
                judoca.Shido++;
            }

            // Two wazari become one ippon: Wazari goes 1 → 2, is reset to 0, and the ippon branch
            // runs with this same call.
            if (ponto == "wazari")
            {
                judoca.Wazari++;
                if (judoca.Wazari == 2)
                {
                    ponto = "ippon";
                    judoca.Wazari = 0;
                }
            }


            if (ponto == "ippon") {
				// Random.Range with ints excludes 100, so 51 to 99 (49 of 100 values) promote at
				// once when respSurpresa is set. Otherwise ippon is counted, and the fourth ippon
				// promotes and resets to 0, so the loop body runs at most once.
				if (respSurpresa == true & UnityEngine.Random.Range (0, 100) > 50) {
					judoca.Faixa++;
					judoca.Ippon = 0;

                    promoveJudoca = true;

                } else {
					judoca.Ippon++;
					while(judoca.Ippon >= 4) {
						judoca.Faixa++;
						judoca.Ippon = 0;
    					promoveJudoca = true;
					}

				}

			} 

			// Three or more shido take away one ippon, or one wazari if there is no ippon, and
			// reset the shido count. With no ippon or wazari the shido count stays at 3 or more.
			if(judoca.Shido >= 3) {
				if(judoca.Ippon > 0) {
					judoca.Ippon --;
					judoca.Shido = 0;
				} else if(judoca.Wazari > 0) {
					judoca.Wazari --;
					judoca.Shido = 0;
				}
			}
        } else {
            // A direct promotion skips all point counting and raises the belt by one.
            judoca.Faixa++;
            promoveJudoca = true;
        }

        if (promoveJudoca == true) {
            // Thread.Sleep blocks Unity's main thread, freezing this client for 1.5 seconds in
            // total across both sleeps.
            Thread.Sleep(500);

            string arqImgFaixa = "Faixas/promocao";
            switch (judoca.Faixa)
            {
                case 2:
                    arqImgFaixa = arqImgFaixa +  "azul";
                    break;
                case 3:
                    arqImgFaixa = arqImgFaixa + "amarela";
                    break;
                case 4:
                    arqImgFaixa = arqImgFaixa + "laranja";
                    break;
                case 5:
                    arqImgFaixa =  arqImgFaixa + "verde";
                    break;
                case 6:
                    arqImgFaixa = arqImgFaixa + "roxa";
                    break;
                case 7:
                    arqImgFaixa = arqImgFaixa + "marrom";
                    break;
                case 8:
                    arqImgFaixa = arqImgFaixa + "preta";
                    break;
            }
            // ponto becomes "FAIXA" plus the resource path; for example, reaching Faixa 2 gives
            // "FAIXAFaixas/promocaoazul". Faixa values without a case keep just "Faixas/promocao".
            ponto = "FAIXA" + arqImgFaixa;

            Thread.Sleep(1000);
            SoundManager.Instancia.PlaySound("OMEDETO", 0);
                   
        }

        if (ator == atorAtual) {
			StatManager.Instancia.SetPonto (ponto, promoveJudoca, judoca.Faixa);
			StatManager.Instancia.DataGame ();

            CardManager.Instancia.SetPointResultado(ponto, ator);

            // Every point except a shido is passed as true.
            judoca.SetPowerCard(ponto != "shido", ponto);
        }



		Color faixa = _corFaixa[judoca.Faixa];
		placarObj.transform.Find("Ippon").Find("Ponto").GetComponent<Text>().text = judoca.Ippon.ToString();
		placarObj.transform.Find("Wazari").Find("Ponto").GetComponent<Text>().text = judoca.Wazari.ToString();
		placarObj.transform.Find("Shido").Find("Ponto").GetComponent<Text>().text = judoca.Shido.ToString();
		placarObj.transform.Find("Faixa").GetComponentInChildren<Image>().color = faixa;

		// Sends the new counts to all clients; the sender skips it in SetPlacarRPC, having already
		// updated its own panel.
		photonView.RPC("SetPlacarRPC", RpcTarget.All, ator, judoca.Ippon, judoca.Wazari, judoca.Shido, judoca.Faixa);

		// Reaching Faixa 8, the black belt in _corFaixa, ends the game with this player as winner.
		if (judoca.Faixa == 8) {
			GameOver (ator);
		}

			

    }


 	#region Control Methods

	[PunRPC]
	void SetPlacarRPC(int ator, int ippon, int wazari, int shido, int faixa)
	{

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		if (atorlocal == ator) {
			return;
		}

		// Belt values outside the color table are dropped before anything is changed.
		if (faixa < 0 || faixa >= _corFaixa.Length) {
			return;
		}


		GameObject placarObj = GetPlacar(ator);

		Judoca judoca = GetJudoca(ator);

		Color color = _corFaixa[faixa];

		judoca.Faixa = faixa;
		judoca.Ippon = ippon;
		judoca.Wazari = wazari;
		judoca.Shido = shido;

		placarObj.transform.Find("Ippon").Find("Ponto").GetComponent<Text>().text = judoca.Ippon.ToString();
 		placarObj.transform.Find("Wazari").Find("Ponto").GetComponent<Text>().text = judoca.Wazari.ToString();
		placarObj.transform.Find("Shido").Find("Ponto").GetComponent<Text>().text = judoca.Shido.ToString();
		placarObj.transform.Find("Faixa").GetComponentInChildren<Image>().color = color;


    }

    #endregion

    public void SetChatLog(int ator, string texto)
    {
        // The author's name and short time are built on the sender, so every client logs the
        // sender's clock time.
        string nomeAutor = GetNome(ator) + " " + DateTime.Now.ToShortTimeString();
        photonView.RPC("SetChatLogRPC", RpcTarget.All, nomeAutor, texto);
    }

    [PunRPC]
    private void SetChatLogRPC(string nome, string texto)
    {
        string item = nome + ": " + texto;
        chatLog.Add(item);
        // Keeps only the latest 30 lines by dropping the oldest.
        if (chatLog.Count > 30)
        {
            chatLog.RemoveAt(0);
        }
    }

	public void SetJudocaPlacar(int ippon, int wazari, int shido, int faixa, int ator=0) {

		if (ator == 0) {
			ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
		}

		photonView.RPC("SetJudocaPlacarRPC", RpcTarget.All, ippon, wazari, shido, faixa, ator);
	}

	[PunRPC]
	private void SetJudocaPlacarRPC(int ippon, int wazari, int shido, int faixa, int ator){
		// Updates only the stored counts on every client; ShowPlacar is needed to refresh the
		// score panel.
		if (faixa < 0 || faixa >= _corFaixa.Length) {
			return;
		}
		Judoca judoca = Instancia.GetJudoca (ator);
		judoca.Ippon = ippon;
		judoca.Wazari = wazari;
		judoca.Shido = shido;
		judoca.Faixa = faixa;
	} 
	 
	public void ShowPlacar(int ator) {
		photonView.RPC("ShowPlacarRPC", RpcTarget.All, ator);
	}

	[PunRPC]
	void ShowPlacarRPC (int ator) {
		Judoca judoca = Instancia.GetJudoca (ator);
		GameObject placarObj = Instancia.GetPlacar (ator);
		Color color = Instancia.GetCorFaixa (judoca.Faixa);

		placarObj.transform.Find ("Ippon").Find ("Ponto").GetComponent<Text> ().text = judoca.Ippon.ToString ();
		placarObj.transform.Find ("Wazari").Find ("Ponto").GetComponent<Text> ().text = judoca.Wazari.ToString ();
		placarObj.transform.Find ("Shido").Find ("Ponto").GetComponent<Text> ().text = judoca.Shido.ToString ();
		placarObj.transform.Find ("Faixa").GetComponentInChildren<Image> ().color = color;

	}

	public void Waiting(int sec) {
		DateTime start = DateTime.Now;
		int secApp = 0;
		// Busy-waits on the calling thread, and elapsed seconds are truncated. Waiting(2) spins
		// until 3 whole seconds have passed, because the loop continues while secApp is 0, 1 or 2.
		while(secApp <= sec) {
			secApp = (int)(DateTime.Now - start).TotalSeconds;
		}
	}

    public string GetChatLog()
    {
        string texto = "";

        // Builds the text newest first, one line each with a trailing newline; an empty log gives
        // an empty string.
        for (int i = chatLog.Count - 1; i >= 0; i--)
        {
            texto = texto + chatLog[i] + "\n";
        }

        return texto;
    }


	public Color GetCorFaixa(int faixa) {
		// No range check; index 0 returns the default Color and values above 8 throw.
		return _corFaixa[faixa];
	}

	public Judoca GetJudoca(int ator=0) {
		
		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		// 0 selects the local player. As with GetPlacar, any number other than 2, 3 or 4 returns
		// slot 1.
		if (ator != 0) {
			atorlocal = ator;
		}

		Judoca judoca = Judoca01.transform.GetComponent<Judoca>();

		if(atorlocal == 2) {
			judoca = Judoca02.transform.GetComponent<Judoca>();
		}
		if(atorlocal == 3) {
			judoca = Judoca03.transform.GetComponent<Judoca>();
		}
		if(atorlocal == 4) {
			judoca = Judoca04.transform.GetComponent<Judoca>();
		}

		return judoca;
	}

	public GameObject GetJudocaObj(int ator=0) {

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		if (ator != 0) {
			atorlocal = ator;
		}

		GameObject judoca = Judoca01;

		if(atorlocal == 2) {
			judoca = Judoca02;
		}
		if(atorlocal == 3) {
			judoca = Judoca03;
		}
		if(atorlocal == 4) {
			judoca = Judoca04;
		}

		return judoca;
	}

	public GameObject GetPosicao(int ator=0) {

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

		if (ator != 0) {
			atorlocal = ator;
		}

		GameObject posicao = PosInicial01;

		if(atorlocal == 2) {
			posicao = PosInicial02;
		}
		if(atorlocal == 3) {
			posicao = PosInicial03;
		}
		if(atorlocal == 4) {
			posicao = PosInicial04;
		}

		return posicao;
	}

	public string GetNome(int ator=0) {

		if (ator == 0) {
			ator = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];
 		}

		string nome = "";

		int numJudocas = PhotonNetwork.PlayerList.Length;

		// 90 is reserved for the bot. Otherwise the name is matched against ActorNumber, and an
		// unknown number returns an empty string, which IniciarJogada treats as "no such player".
		if (ator == 90) {

			nome = "Master Bot";

		} else {

			for (int i = 0; i < numJudocas; i++) {
				if (PhotonNetwork.PlayerList [i].ActorNumber == ator) {
					nome = PhotonNetwork.PlayerList [i].NickName;
				}
			}
		}


        return nome;
	}

	private void GameOver(int ator) {

		// Stats are closed only on the winner's client, which is the one that ran the scoring; the
		// screen change goes to everyone.
		StatManager.Instancia.EndGame ();

		photonView.RPC("GameOverRPC", RpcTarget.All, ator);
	}

	[PunRPC]
	IEnumerator GameOverRPC(int ator)
	{
		// From here on IniciarJogada returns early on this client.
		isGameOver = true;

		SoundManager.Instancia.audioLoop.mute = true;
		SoundManager.Instancia.randoriAudioLoop.mute = true;
		SoundManager.Instancia.winnerLoop.mute = true;
		SoundManager.Instancia.looserLoop.mute = true;

		int atorlocal = (int)PhotonNetwork.LocalPlayer.CustomProperties ["ID"];

		SoundManager.Instancia.PlaySound("SOREMADE", 0);

 		// Each client calls SetDadoOFF, which itself broadcasts, so every machine runs
 		// SetDadoOFFRPC once per client.
 		Instancia.SetDadoOFF ();

		GameOverObj.SetActive (true);

		string img = GestorDeRede.Instancia.GetAvatar(ator, false);
         
		GameOverObj.transform.Find ("Panel").Find ("Vencedor").GetComponent<Image> ().sprite = Resources.Load<Sprite> (img);
        
		// After every loop is muted, the winner's client unmutes the winner loop and the others
		// unmute the loser loop, each only if sound is on.
		if (atorlocal == ator) {
			SoundManager.Instancia.winnerLoop.mute = !SoundManager.Instancia.isOn ();

			yield return new WaitForSeconds(1);
			SoundManager.Instancia.PlaySound("OMEDETO", 0);

		} else {
			SoundManager.Instancia.looserLoop.mute = !SoundManager.Instancia.isOn();
		}
	}
}
