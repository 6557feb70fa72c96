/*
 * Drives a networked board game on an 8x8 mat: the room owner lays out 32 two-cell tiles, deals
 * categories to them and broadcasts both as JSON through Photon RPCs, and every client, late
 * joiners included, rebuilds the same board from that JSON. Each client then fetches the card deck
 * from a web API. A turn runs through the coroutine Post: a card request (CARDIMG) shows the
 * challenge and asks for its answers (RESP), the answers are trimmed to four and shuffled, the
 * clock starts, and SetPontuacao turns the elapsed seconds into ippon, wazari or shido. Shared
 * state lives on the singleton Instancia: the board arrays, the deck, the current answers and the
 * sorteReves effect, which the card response sets and scoring consumes.
 */
using Newtonsoft.Json;
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The Photon callbacks base supplies the photonView used for every RPC below; RPC targets are
/// passed by method name as strings, so renaming one of the [PunRPC] methods breaks its callers.
/// </summary>
public class GameBoard : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Inspector-assigned UI for the local player's avatar, name, status line and footer; SetStatus
    /// tolerates a missing status Text, while the others are used without a null check.
    /// </summary>
    [SerializeField]
    private GameObject MeuAvatar;

    [SerializeField]
    private Text MeuNome;

    [SerializeField]
    private Text TxtStatus;

    [SerializeField]
    private Text TxtRodape;

    #region Property

    /// <summary>
    /// Effect text of the last luck-or-setback card, empty when none is pending. The CARDIMG
    /// response sets it, the RESP padding and SetPontuacao read it, and SetPontuacao clears it
    /// after scoring.
    /// </summary>
    public string sorteReves = "";

    /// <summary>
    /// Tile code per cell, such as "Tat03AV": characters 3 and 4 are the tile number (1 to 32),
    /// character 5 tells the half (A or B) and character 6 whether the tile lies horizontally (H)
    /// or vertically (V).
    /// </summary>
    public string[,] Tatame { get; set; }
    /// <summary>
    /// Category name per tile, indexed by tile number minus one; "AAA" marks a slot not yet dealt.
    /// </summary>
    public string[] CategoriaTatame { get; set; }

    /// <summary>
    /// Deck fetched from the API; Selecionado becomes "S" once a card is drawn and goes back to "N"
    /// in SetZerarCards.
    /// </summary>
    private List<GameCards> Cards { get; set; }
    /// <summary>
    /// Answers for the current card, cut to four by CarregarRespostasPost; GetRespostaCorreta
    /// addresses them by 1-based position.
    /// </summary>
    public List<RespCards> Respostas { get; set; }
    public int soloRespondendo { get; set; }
    /// <summary>
    /// Highest category index the dealer may draw for ordinary tiles: the list count minus two,
    /// which leaves out index 0 and the last (surprise) entry.
    /// </summary>
    private int qdeCat { get; set; }
    /// <summary>
    /// Category id of luck-or-setback cards; the 5 is replaced from configuration in Awake.
    /// </summary>
    public int catSorteReves = 5;
    public int catKihon = 1;
    public bool carregou { get; set; }

    /// <summary>
    /// Set by SetResponder when the landed tile is a surprise; SetPontuacao then divides both time
    /// limits by 1.5.
    /// </summary>
    public bool respSurpresa;
    public bool cardIniciado;
    /// <summary>
    /// A list index, the position of the last category; dealing and painting compare against it.
    /// </summary>
    public int catSurpresa;
    public int catMaita;

    [Serializable]
    public class PowerCard
    {
        public int Id { get; set; }
        public string ImgNom { get; set; }
        public int Ataque { get; set; }
        public int Defesa { get; set; }
        public int ContraAtaque { get; set; }
    }

    [Serializable]
    public class GameCards
    {
        public int Idf { get; set; }
        public int CatIdf { get; set; }
        public int ClasIdf { get; set; }
        public string Desafio { get; set; }
        public string Selecionado { get; set; }
        public string ImageUrl { get; set; }
        public string ImgNom { get; set; }
        public string SorteReves { get; set; }
    }

    [Serializable]
    public class GameCardImg
    {
        public int Idf { get; set; }
        public int CatIdf { get; set; }
        public int ClasIdf { get; set; }
        public string Desafio { get; set; }
        public Image Imagem { get; set; }
        public string Resposta { get; set; }
        public DateTime DataInc { get; set; }
        public int CardIdf { get; set; }
        public string Selecionado { get; set; }
        public String ImageUrl { get; set; }
        public string OnLine { get; set; }
        public string SorteReves { get; set; }
        public string ImgStr { get; set; }
        public string ImgNom { get; set; }
    }


    public class ImageBlob
    {
        public string type { get; set; }
        public byte[] data { get; set; }
    }

    [Serializable]
    public class RespCards
    {
        public int IdfSeq { get; set; }
        public string Correto { get; set; }
        public string RespostaTxt { get; set; }
        public string RespostaUrl { get; set; }
        public string ImgNom { get; set; }
        public string ImgStr { get; set; }
        public int CatIdf { get; set; }
    }

    #endregion Property

    #region ControleHud

    public static GameBoard Instancia { get; private set; }
    // Variaveis de controle

    public string imgString;

    /// <summary>
    /// Set when an answer window opens; GetTempoResposta measures from this instant.
    /// </summary>
    DateTime inicioResposta;

    #endregion ControleHud

    #region GERAL

    /// <summary>
    /// True while the local player is answering; SetResponder sets it, SetInicioResposta clears it
    /// during the bot's wait and SetRespondendo lets other code change it.
    /// </summary>
    bool respondendo;
    /// <summary>
    /// One category id per die face, kept as strings; Awake replaces it with the comma-separated
    /// list configured for the current room's area, or with the global one.
    /// </summary>
    public string[] dadoCat = new string[] { "1", "3", "3", "4", "2", "2" };

    // Singleton basic methods to initialize GameBoard
    private void Awake()
    {
        // There should only be one instance of GameBoard at any time.
        // This chunk of code ensures that if there's are more, they get deleted.
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        // Here we save our singleton instance
        Instancia = this;

        //inicio tatame
        carregou = false;
        // The mat is 8 by 8 cells holding 32 tiles of two cells each, hence 32 category slots.
        Tatame = new string[8, 8];
        CategoriaTatame = new string[32];
        for (int i = 0; i < 32; i++)
        {
            // The dealing loop in CarregarTatame keeps running while any slot still holds this
            // marker.
            CategoriaTatame[i] = "AAA";
        }

        Cards = new List<GameCards>();

        // With N categories, ordinary tiles draw ids from 1 to N-2; for example, 7 categories give
        // qdeCat 5.
        qdeCat = GestorDeRede.Instancia.categorias().Count - 2;
        //apenas para descobrir o ID da surpresa = ultimo registro da tabela
        catSurpresa = GestorDeRede.Instancia.categorias().Count - 1;

        catSorteReves = GestorDeRede.Instancia.configuracao.sortereves;
        catKihon = GestorDeRede.Instancia.configuracao.kihon;
        catMaita = GestorDeRede.Instancia.configuracao.maita;
        // Looks for the area whose name equals the room name; FindIndex gives -1 when none
        // matches, and the global die mapping is used instead.
        int ind = Array.FindIndex(GestorDeRede.Instancia.confArea.areas, (x => x.area == GestorDeRede.Instancia.GetNomeSala()));
        if (ind != -1)
        {
            dadoCat = GestorDeRede.Instancia.confArea.areas[ind].dadocat.Split(',');
        }
        else
        {
            dadoCat = GestorDeRede.Instancia.configuracao.dadocat.Split(',');
        }
    }

    private void Start()
    {
        // Each player carries its own id in the Photon custom property "ID"; the cast needs it to
        // be set to an int before this scene starts.
        int atorNew = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        this.MeuNome.text = GameManager.Instancia.GetNome(atorNew);
        this.MeuAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>(GestorDeRede.Instancia.GetAvatar(atorNew));
        // Turn order starts with player 1 on each client.
        GameManager.Instancia.jogadorAtual = 1;

        SetJudocaPosInicio(atorNew);
        // A player joining a running game asks the owner to resend the board and the scores.
        if (GestorDeRede.Instancia.EmAndamento) { AjustaEmAndamento(atorNew); GameManager.Instancia.SetMsg(true, GameManager.Instancia.GetNome(0) + " entrou!"); }

        // Only the room owner deals the board; the other clients wait for CarregarCardsRPC.
        if (GestorDeRede.Instancia.DonoDaSala())
        {
            Iniciar();
        }
    }

    private void AjustaEmAndamento(int novoAtor)
    {
        // Sent to all clients, but only the owner's copy of the RPC does anything.
        this.photonView.RPC("AjustaEmAndamentoRPC", RpcTarget.All, novoAtor);
    }

    [PunRPC]
    private void AjustaEmAndamentoRPC(int novoAtor)
    {
        if (GestorDeRede.Instancia.DonoDaSala())
        {
            // The owner records the game with CreateGame(true), sends the stored JSON board only
            // to the new actor (CarregarCardsRPC filters by actor), and broadcasts the game id so
            // the newcomer can adopt it.
            StatManager.Instancia.CreateGame(true);
            this.photonView.RPC("CarregarCardsRPC", RpcTarget.All, TatameApi, CategoriaApi, novoAtor);
            this.photonView.RPC("AjustaPlacarRPC", RpcTarget.All, novoAtor, StatManager.Instancia._gbIdf);
        }
    }

    [PunRPC]
    private void AjustaPlacarRPC(int novoAtor, int gbIdf)
    {
        // The new actor only stores the stats game id; every other client replies with its own
        // score, so the newcomer receives one AjustaPlacar2RPC per existing player.
        int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if (novoAtor == atorAtual)
        {
            StatManager.Instancia._gbIdf = gbIdf;
            return;
        }

        // GetJudoca(0) is the piece whose counters this client reports under atorAtual.
        Judoca judoca = GameManager.Instancia.GetJudoca(0);
        this.photonView.RPC("AjustaPlacar2RPC", RpcTarget.All, novoAtor, atorAtual, judoca.Ippon, judoca.Wazari, judoca.Shido, judoca.Faixa);
    }

    [PunRPC]
    private void AjustaPlacar2RPC(int novoAtor, int atorCorrente, int ippon, int wazari, int shido, int faixa)
    {
        if ((int)PhotonNetwork.LocalPlayer.CustomProperties["ID"] != novoAtor) return;
        // Only on the new player's screen: the others keep their place on theirs.
        SetJudocaPosInicioRPC(atorCorrente);

        // Copies the sender's counters onto the newcomer's copy of that piece, then writes them
        // into the scoreboard's Ippon, Wazari and Shido "Ponto" labels and tints the Faixa image
        // with the belt colour.
        Judoca judoca = GameManager.Instancia.GetJudoca(atorCorrente);
        judoca.Ippon = ippon;
        judoca.Wazari = wazari;
        judoca.Shido = shido;
        judoca.Faixa = faixa;
        GameObject placarObj = GameManager.Instancia.GetPlacar(atorCorrente);
        Color color = GameManager.Instancia.GetCorFaixa(faixa);
        placarObj.transform.Find("Ippon").Find("Ponto").GetComponent<Text>().text = judoca.Ippon.ToString();
        placarObj.transform.Find("Wazari").Find("Ponto").GetComponent<Text>().text = judoca.Wazari.ToString();
        placarObj.transform.Find("Shido").Find("Ponto").GetComponent<Text>().text = judoca.Shido.ToString();
        placarObj.transform.Find("Faixa").GetComponentInChildren<Image>().color = color;
    }

    /// <summary>
    /// Resets the local step counter and moves the pad marker to INICIAL when a PadClick is
    /// attached, then has every client place the given actor's piece on its start position.
    /// </summary>
    public void SetJudocaPosInicio(int atorAtual)
    {
        var pad = this.transform.GetComponent<PadClick>();
        if (pad != null)
        {
            pad.ZeraPassos();
            pad.Mover("INICIAL", 0);
        }

        this.photonView.RPC("SetJudocaPosInicioRPC", RpcTarget.All, atorAtual);
    }

    [PunRPC]
    private void SetJudocaPosInicioRPC(int ator)
    {
        // 0 stands for the receiving client's own actor, so a broadcast with 0 moves a different
        // piece on each screen.
        if (ator == 0)
        {
            ator = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        }
        GameManager.Instancia.GetJudoca(ator).transform.position = GameManager.Instancia.GetPosicao(ator).transform.position;
        GameManager.Instancia.SetPosicao(ator);
    }

    #endregion GERAL

    #region Inicializar

    /// <summary>
    /// Called by the room owner only; the other clients get the board through CarregarCardsRPC.
    /// </summary>
    public void Iniciar()
    {
        CarregarTatame();
    }

    #endregion Inicializar

    #region Tatame

    /// <summary>
    /// Builds the fixed layout, deals categories, paints the mat locally, records the game and
    /// broadcasts the board to all clients, this one included.
    /// </summary>
    private void CarregarTatame()
    {
        // The layout is fixed: each tile number appears twice, as A and B. H tiles take two
        // adjacent columns of one row, e.g. Tat01AH at (0,0) and Tat01BH at (0,1); V tiles take
        // two adjacent rows of one column, e.g. Tat03AV at (0,2) and Tat03BV at (1,2).
        for (int lin = 0; lin < 8; lin++)
        {
            for (int col = 0; col < 8; col++)
            {
                string _tatame = "Tat";
                switch (lin)
                {
                    case (0):
                        if (col == 0)
                        {
                            _tatame += "01AH";
                        }
                        if (col == 1)
                        {
                            _tatame += "01BH";
                        }
                        if (col == 2)
                        {
                            _tatame += "03AV";
                        }
                        if (col == 3)
                        {
                            _tatame += "04AV";
                        }
                        if (col == 4)
                        {
                            _tatame += "05AH";
                        }
                        if (col == 5)
                        {
                            _tatame += "05BH";
                        }
                        if (col == 6)
                        {
                            _tatame += "07AV";
                        }
                        if (col == 7)
                        {
                            _tatame += "08AV";
                        }
                        break;

                    case (1):
                        if (col == 0)
                        {
                            _tatame += "02AH";
                        }
                        if (col == 1)
                        {
                            _tatame += "02BH";
                        }
                        if (col == 2)
                        {
                            _tatame += "03BV";
                        }
                        if (col == 3)
                        {
                            _tatame += "04BV";
                        }
                        if (col == 4)
                        {
                            _tatame += "06AH";
                        }
                        if (col == 5)
                        {
                            _tatame += "06BH";
                        }
                        if (col == 6)
                        {
                            _tatame += "07BV";
                        }
                        if (col == 7)
                        {
                            _tatame += "08BV";
                        }
                        break;

                    case (2):
                        if (col == 0)
                        {
                            _tatame += "09AV";
                        }
                        if (col == 1)
                        {
                            _tatame += "10AV";
                        }
                        if (col == 2)
                        {
                            _tatame += "11AH";
                        }
                        if (col == 3)
                        {
                            _tatame += "11BH";
                        }
                        if (col == 4)
                        {
                            _tatame += "13AV";
                        }
                        if (col == 5)
                        {
                            _tatame += "14AV";
                        }
                        if (col == 6)
                        {
                            _tatame += "15AH";
                        }
                        if (col == 7)
                        {
                            _tatame += "15BH";
                        }
                        break;

                    case (3):
                        if (col == 0)
                        {
                            _tatame += "09BV";
                        }
                        if (col == 1)
                        {
                            _tatame += "10BV";
                        }
                        if (col == 2)
                        {
                            _tatame += "12AH";
                        }
                        if (col == 3)
                        {
                            _tatame += "12BH";
                        }
                        if (col == 4)
                        {
                            _tatame += "13BV";
                        }
                        if (col == 5)
                        {
                            _tatame += "14BV";
                        }
                        if (col == 6)
                        {
                            _tatame += "16AH";
                        }
                        if (col == 7)
                        {
                            _tatame += "16BH";
                        }
                        break;

                    case (4):
                        if (col == 0)
                        {
                            _tatame += "17AH";
                        }
                        if (col == 1)
                        {
                            _tatame += "17BH";
                        }
                        if (col == 2)
                        {
                            _tatame += "19AV";
                        }
                        if (col == 3)
                        {
                            _tatame += "20AV";
                        }
                        if (col == 4)
                        {
                            _tatame += "21AH";
                        }
                        if (col == 5)
                        {
                            _tatame += "21BH";
                        }
                        if (col == 6)
                        {
                            _tatame += "23AV";
                        }
                        if (col == 7)
                        {
                            _tatame += "24AV";
                        }
                        break;

                    case (5):
                        if (col == 0)
                        {
                            _tatame += "18AH";
                        }
                        if (col == 1)
                        {
                            _tatame += "18BH";
                        }
                        if (col == 2)
                        {
                            _tatame += "19BV";
                        }
                        if (col == 3)
                        {
                            _tatame += "20BV";
                        }
                        if (col == 4)
                        {
                            _tatame += "22AH";
                        }
                        if (col == 5)
                        {
                            _tatame += "22BH";
                        }
                        if (col == 6)
                        {
                            _tatame += "23BV";
                        }
                        if (col == 7)
                        {
                            _tatame += "24BV";
                        }
                        break;

                    case (6):
                        if (col == 0)
                        {
                            _tatame += "25AV";
                        }
                        if (col == 1)
                        {
                            _tatame += "26AV";
                        }
                        if (col == 2)
                        {
                            _tatame += "27AH";
                        }
                        if (col == 3)
                        {
                            _tatame += "27BH";
                        }
                        if (col == 4)
                        {
                            _tatame += "29AV";
                        }
                        if (col == 5)
                        {
                            _tatame += "30AV";
                        }
                        if (col == 6)
                        {
                            _tatame += "31AH";
                        }
                        if (col == 7)
                        {
                            _tatame += "31BH";
                        }
                        break;

                    case (7):
                        if (col == 0)
                        {
                            _tatame += "25BV";
                        }
                        if (col == 1)
                        {
                            _tatame += "26BV";
                        }
                        if (col == 2)
                        {
                            _tatame += "28AH";
                        }
                        if (col == 3)
                        {
                            _tatame += "28BH";
                        }
                        if (col == 4)
                        {
                            _tatame += "29BV";
                        }
                        if (col == 5)
                        {
                            _tatame += "30BV";
                        }
                        if (col == 6)
                        {
                            _tatame += "32AH";
                        }
                        if (col == 7)
                        {
                            _tatame += "32BH";
                        }
                        break;
                }
                Tatame[lin, col] = _tatame;
            }
        }

        // Deals one category per pass until no slot holds "AAA".
        while (CategoriaTatame.Contains("AAA"))
        {
            int i = 0;
            int numRandom = 0;

            bool seguir = true;

            // Tries up to 100 random slots for an undealt one; if all of them miss, the loop below
            // takes the first undealt slot in order, so each pass works on a slot that still holds
            // "AAA".
            while (seguir && i < 100)
            {
                i++;
                numRandom = UnityEngine.Random.Range(0, 32);
                if (CategoriaTatame[numRandom] == "AAA")
                {
                    seguir = false;
                }
            }

            if (CategoriaTatame[numRandom] != "AAA")
            {
                for (int z = 0; z < 32; z++)
                {
                    if (CategoriaTatame[z] == "AAA")
                    {
                        numRandom = z;
                        break;
                    }
                }
            }

            seguir = true;

            int j = 0;

            int r = 0;

            while (seguir)
            {
                // The for loop redraws at least 30 times and keeps going while the draw equals r,
                // the previous draw for this slot, so a retry after an exhausted category lands on
                // a different one. The final j lies in 1..qdeCat.
                j = UnityEngine.Random.Range(1, 6);

                for (int t = 0; t < 30 || r == j; t++)
                {
                    j = UnityEngine.Random.Range(1, qdeCat + 1);
                }

                r = j;

                // Tiles 12, 13, 20 and 21 (numRandom 11, 12, 19 and 20) take the surprise category
                // while it still has copies left.
                bool ir = new int[] { 12, 13, 20, 21 }.Contains((numRandom) + 1);
                if (ir && (GestorDeRede.Instancia.categorias()[catSurpresa].Item2 > 0)) j = catSurpresa;

                // Item2 is how many more tiles a category may fill; dealing writes back a new
                // tuple with that count lowered by one, because tuple fields cannot be assigned.
                if (GestorDeRede.Instancia.categorias()[j].Item2 > 0)
                {
                    CategoriaTatame[numRandom] = GestorDeRede.Instancia.categorias()[j].Item3;
                    GestorDeRede.Instancia.categorias()[j] = new Tuple<int, int, string, string>(GestorDeRede.Instancia.categorias()[j].Item1, GestorDeRede.Instancia.categorias()[j].Item2 - 1, GestorDeRede.Instancia.categorias()[j].Item3,
                        GestorDeRede.Instancia.categorias()[j].Item4);
                    seguir = false;
                }

                // Stops drawing for this slot once every category's count is zero.
                if (GestorDeRede.Instancia.categorias().Sum(x => x.Item2) == 0)
                {
                    seguir = false;
                }
            }
        }

        CarregarTatameOutrosCPL();

        // The owner keeps these JSON copies so AjustaEmAndamentoRPC can send the same board to
        // late joiners.
        TatameApi = JsonConvert.SerializeObject(Tatame);
        CategoriaApi = JsonConvert.SerializeObject(CategoriaTatame);
        StatManager.Instancia.CreateGame(false);
        // Actor 0 means every client, the owner included, loads the board and then the deck.
        this.photonView.RPC("CarregarCardsRPC", RpcTarget.All, TatameApi, CategoriaApi, 0);
    }

    public string TatameApi;
    public string CategoriaApi;
    public string CardsApi;

    [PunRPC]
    private void CarregarCardsRPC(string tatameApi, string categoriaApi, int ator)
    {
        // The owner's restart control is enabled on every board broadcast, late-joiner broadcasts
        // included.
        if (GestorDeRede.Instancia.DonoDaSala())
        {
            GameManager.Instancia.SetRestartActive(true);
        }
        int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // 0 targets everyone; any other actor number limits the reload to that player.
        if (ator != 0 && ator != atorAtual) return;
        Tatame = JsonConvert.DeserializeObject<string[,]>(tatameApi);
        CategoriaTatame = JsonConvert.DeserializeObject<string[]>(categoriaApi);
        CarregarTatameOutrosCPL();
        WWWForm dadosCard = new WWWForm();
        int Idf = 0;
        dadosCard.AddField("Idf", Idf);
        // The deck request carries Idf 0; the response lands in Post's CARDS branch, which deals
        // and starts the first turn.
        StartCoroutine(Post("/api/judocard/findallonline", dadosCard, "CARDS", 0));
    }

    private void CarregarTatameOutrosCPL()
    {
        // Tile objects are named Tat01 to Tat32: i = 8 gives "Tat09" and i = 9 gives "Tat10".
        for (int i = 0; i < 32; i++)
        {
            var SelTatame = GameObject.Find("Tat" + (((i + 1) > 9) ? Convert.ToString((i + 1)) : "0" + Convert.ToString((i + 1))));
            SelTatame.GetComponentInChildren<Text>().text = CategoriaTatame[i];
            SelTatame.GetComponentInChildren<Text>().fontSize = 20;
            SelTatame.GetComponentInChildren<Text>().color = UnityEngine.Color.black;
            // Item4 holds the category colour as "r,g,b" floats, parsed with the invariant culture
            // so "0.2,0.5,1" reads the same on any device locale. The id from GetCategoriaIdf is
            // used as the index into categorias().
            int cat = GetCategoriaIdf(CategoriaTatame[i]);
            string[] cor = GestorDeRede.Instancia.categorias()[cat].Item4.Split(',');
            float r = float.Parse(cor[0], System.Globalization.CultureInfo.InvariantCulture);
            float g = float.Parse(cor[1], System.Globalization.CultureInfo.InvariantCulture);
            float b = float.Parse(cor[2], System.Globalization.CultureInfo.InvariantCulture);
            SelTatame.GetComponentInChildren<Text>().color = new UnityEngine.Color(r, g, b);
            // Surprise tiles get a larger font.
            if (GestorDeRede.Instancia.categorias()[cat].Item1 == catSurpresa) SelTatame.GetComponentInChildren<Text>().fontSize = 25;
        }
    }

    #endregion Tatame

    #region Cards

    /// <summary>
    /// Marks the whole deck unused and shuffles it; the CARDS response calls it right after
    /// loading.
    /// </summary>
    public void SetZerarCards()
    {
        foreach (GameCards _card in Cards)
        {
            _card.Selecionado = "N";
        }
        SetSortCards();
    }

    #endregion Cards

    #region AtualizaIdf

    /// <summary>
    /// A roll of 0 clears JogouDado and any other value sets it; the value also goes to StatManager
    /// and is kept as NumDado for the move checks.
    /// </summary>
    public void SetDados(int valor)
    {
        var _judoca = GameManager.Instancia.GetJudoca(0);
        if (valor == 0)
        {
            _judoca.JogouDado = false;
        }
        else
        {
            _judoca.JogouDado = true;
        }

        StatManager.Instancia.SetDado(valor);
        _judoca.NumDado = valor;
    }

    public void SetProximo(bool timer = false)
    {
        // The challenge card closes on every client first, then the local card closes.
        this.photonView.RPC("SetProximoRPC", RpcTarget.All);
        var atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        CardManager.Instancia.SetCard(false, 0);
        if (!GameManager.Instancia.isRandori)
        {
            // A player ending on a tile whose category is "?" goes back to the start before the
            // turn passes; in randori the turn is not advanced here.
            if (GetCategoria(GetTatameJudoca(true)) == "?")
            {
                SetJudocaPosInicio(atorAtual);
            }
            GameManager.Instancia.ProximoJogador(timer);
        }
    }

    [PunRPC]
    private void SetProximoRPC()
    {
        CardManager.Instancia.SetCardDesafioOff();
    }

    public void SetRodape(string texto, int ator = 0)
    {
        this.photonView.RPC("SetRodapeRPC", RpcTarget.All, texto, ator);
    }

    [PunRPC]
    private void SetRodapeRPC(string texto, int ator)
    {
        int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // ator 0 shows the text on every screen; any other value shows it only on that actor's
        // screen.
        if (ator != 0 && ator != atorAtual) return;
        this.TxtRodape.text = texto;
    }

    #endregion AtualizaIdf

    #region Jogador

    /// <summary>
    /// Picks the category for the challenge from a tile code or a keyword, then opens a card of
    /// that category and of the player's class.
    /// </summary>
    public void SetResponder(string tatame)
    {
        try
        {
            respondendo = true;
            respSurpresa = false;
            string cat = "";

            // "maita" is passed on as a category name; "?" draws a random category index from 1 to
            // 4, since the upper bound of Range is exclusive.
            if (tatame == "maita")
            {
                cat = "maita";
            }
            else if (tatame == "?")
            {
                var j = UnityEngine.Random.Range(1, 5);
                cat = GetCategoriaDes(j);
            }
            else
            {
                cat = GetCategoria(tatame);
                // Landing on a surprise tile also draws from 1 to 4 and sets respSurpresa, which
                // tightens the time limits in SetPontuacao.
                if (cat == "?")
                {
                    respSurpresa = true;
                    var j = UnityEngine.Random.Range(1, 5);
                    cat = GetCategoriaDes(j);
                }
                else
                {
                    cat = GetCategoria(tatame);
                }
            }

            int Clas = GetClasse();
            int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
            CardManager.Instancia.SetCard(true, atorAtual);
            CardManager.Instancia.SetSelCard(cat, Clas);
        }
        catch (Exception ex)
        {
            // Any failure only shows a message with the tile and the error text; respondendo stays
            // true.
            GameManager.Instancia.SetMsg(true, "Tatame: " + tatame + " ERR:" + ex.Message);
        }
    }

    public void SetCardSelecionado(int idf)
    {
        // idf must be in the deck: Find returns null otherwise and the assignment throws a
        // NullReferenceException.
        Cards.Find(x => x.Idf == idf).Selecionado = "S";
    }

    // Função para trocar os cards de lugar

    private void SetSortCards()
    {
        // Makes n swaps of two random positions; j and k may coincide, which leaves that step
        // without effect. An empty deck skips the loop.
        int n = Cards.Count();
        for (int i = 0; i < n; i++)
        {
            int j = UnityEngine.Random.Range(0, n);
            int k = UnityEngine.Random.Range(0, n);
            GameCards aux = Cards[k];
            Cards[k] = Cards[j];
            Cards[j] = aux;
        }
    }

    public void SetPontuacao(bool acertou)
    {
        CardManager.Instancia.SetImage(false);
        CardManager.Instancia.SetText(false);

        // A wrong answer stays shido unless a luck-or-setback effect replaces it below.
        string acao = "shido";

        var tempoResp = GetTempoResposta();
        StatManager.Instancia.SetTempoResp(tempoResp);

        if (acertou)
        {
            // Limits in seconds with 0 to 2 of slack: with GetTimerIppon 10, GetTimer 20 and
            // slacks 1 and 2 the limits are 11 and 22, so 6 s scores ippon, 12 s wazari and 25 s
            // shido. Surprise tiles divide both by 1.5 with Convert.ToInt32 rounding to nearest,
            // turning 11 into 7 and 22 into 15.
            int tempoComp = GestorDeRede.Instancia.GetTimerIppon() + UnityEngine.Random.Range(0, 3);
            int tempoComp2 = GestorDeRede.Instancia.GetTimer() + UnityEngine.Random.Range(0, 3);
            if (respSurpresa)
            {
                tempoComp = Convert.ToInt32(tempoComp / 1.5);
                tempoComp2 = Convert.ToInt32(tempoComp2 / 1.5);
            }
            if (tempoResp <= tempoComp)
            {
                acao = "ippon";
            }
            else if (tempoResp > tempoComp && tempoResp <= tempoComp2)
            {
                acao = "wazari";
            }
            else
            {
                acao = "shido";
            }
        }

        // Any effect text replaces the computed result, whether the answer was right or wrong.
        if (!string.IsNullOrEmpty(sorteReves))
        {
            acao = sorteReves;
        }

        bool promocao = false;
        // A promotion scores an ippon after the local piece's Ippon count is reset to 0, and
        // promocao tells SetPlacar about it.
        if (sorteReves.ToLower() == "promocao")
        {
            promocao = true;
            acao = "ippon";
            GameManager.Instancia.GetJudoca(0).Ippon = 0;
        }

        // Cleared so the effect applies to a single answer.
        sorteReves = "";

        var atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // Randori plays the sound and updates its own scoreboard; the normal game goes through
        // GameManager.SetPlacar.
        if (GameManager.Instancia.isRandori)
        {
            SoundManager.Instancia.PlaySound(acao.ToUpper(), 0);
            CardManager.Instancia.SetPointResultado(acao, atorAtual);
            Randori.Instancia.SetPlacarRandori(acao);
        }
        else
        {
            GameManager.Instancia.SetPlacar(acao, promocao, atorAtual);
        }
        StatManager.Instancia.AddDet(false);
    }

    #endregion Jogador

    #region Label Status

    /// <summary>
    /// ator 0 writes only the local label, 99 broadcasts the text to all clients, and any other
    /// number writes only if it is this client's actor.
    /// </summary>
    public void SetStatus(string texto, int ator = 0)
    {
        if (this.TxtStatus == null) return;

        int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        switch (ator)
        {
            case 0:
                break;
            case 99:
                break;

            default:
                if (ator != atorAtual) return;
                break;
        }
        if (ator == 99)
        {
            this.photonView.RPC("SetStatusRPC", RpcTarget.All, texto);
        }
        else
        {
            this.TxtStatus.text = texto;
        }
    }

    [PunRPC]
    private void SetStatusRPC(string texto)
    {
        this.TxtStatus.text = texto;
    }

    #endregion Label Status

    #region JudocaCore

    public bool SetJudocaUp()
    {
        return GameManager.Instancia.GetJudoca(0).Up();
    }

    public bool SetJudocaDown()
    {
        return GameManager.Instancia.GetJudoca(0).Down();
    }

    public bool SetJudocaLeft()
    {
        return GameManager.Instancia.GetJudoca(0).Left();
    }

    public bool SetJudocaRight()
    {
        return GameManager.Instancia.GetJudoca(0).Right();
    }

    public void SetJudocaPos(Tuple<int, int> pos, int ator = 0)
    {
        if (ator == 0)
        {
            ator = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        }
        // Shows the cell 1-based with two digits: (0,4) reads "Lin: 01 Col: 05".
        SetStatus("Lin: " + (pos.Item1 + 1).ToString().PadLeft(2, '0') + " Col: " + (pos.Item2 + 1).ToString().PadLeft(2, '0'), ator);
        // Every client stores the new row and column on that actor's piece, which GetQuemPos later
        // reads.
        this.photonView.RPC("SetJudocaPosRPC", RpcTarget.All, pos.Item1, pos.Item2, ator);
    }

    [PunRPC]
    private void SetJudocaPosRPC(int lin, int col, int ator)
    {
        var _judoca = GameManager.Instancia.GetJudoca(ator);
        _judoca.PosLin = lin;
        _judoca.PosCol = col;
    }

    #endregion JudocaCore

    #region UTIL

    /// <summary>
    /// Returns whether at least one of the four directions is open for the local piece, given the
    /// tiles already visited in this move, listed in caminho.
    /// </summary>
    public bool GetConsegueMover(List<string> caminho)
    {
        var direita = true;
        var esquerda = true;
        var baixo = true;
        var cima = true;
        var atual = GameManager.Instancia.GetJudoca(0);
        var tatameattual = this.GetTatameJudoca(false);

        // Off the mat the piece has no tile; "INICIO" matches what GetTatame returns outside the
        // grid, so the first five characters compare as "INICI".
        if (string.IsNullOrEmpty(tatameattual))
        {
            tatameattual = "INICIO";
        }

        var JPos = GetJudocaPos();

        // move para cima
        if ((JPos.Item1 - 1) >= 0 && JPos.Item2 >= 0 && JPos.Item2 <= 7)
        {
            var linha = JPos.Item1 - 1;
            var coluna = JPos.Item2;
            var tatam = GetTatame(linha, coluna);
            // A neighbour with the same five-character tile id is the other half of the current
            // tile, so the check moves one more cell: from Tat03BV at (1,2), up finds Tat03AV at
            // (0,2), then row -1 lies off the mat and up is closed.
            if (tatam.Substring(0, 5) == tatameattual.Substring(0, 5))
            {
                linha = JPos.Item1 - 2;
                if (linha < 0)
                {
                    cima = false;
                }

                tatam = GetTatame(linha, coluna);
            }

            if (cima)
            {
                // A tile already in caminho closes the direction, so a move never revisits a tile.
                if (caminho.FindIndex(x => x.Contains(tatam.Substring(0, 5))) != -1)
                {
                    cima = false;
                }
                else
                {
                    // One other piece there (GetQuemPos from 1 to 9) closes the way unless this
                    // step uses the last point of the die: with a roll of 3 and 2 steps taken, 2+1
                    // is not below 3, so the piece may land on it. Results of 10 or more do not
                    // close it.
                    var quemp = GetQuemPos(linha, coluna);
                    if (quemp != 0)
                    {
                        if (quemp < 10)
                        {
                            if (PadClick.Instancia.passos + 1 < GetNumDado())
                            {
                                cima = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            cima = false;
        }

        // Down, left and right repeat the same checks toward row+1, column-1 and column+1.
        if ((JPos.Item1 + 1) <= 7 && JPos.Item2 >= 0 && JPos.Item2 <= 7)
        {
            var linha = JPos.Item1 + 1;
            var coluna = JPos.Item2;
            var tatam = GetTatame(linha, coluna);
            if (tatam.Substring(0, 5) == tatameattual.Substring(0, 5))
            {
                linha = JPos.Item1 + 2;
                if (linha > 7)
                {
                    baixo = false;
                }

                tatam = GetTatame(linha, coluna);
            }

            if (baixo)
            {
                if (caminho.FindIndex(x => x.Contains(tatam.Substring(0, 5))) != -1)
                {
                    baixo = false;
                }
                else
                {
                    var quemp = GetQuemPos(linha, coluna);
                    if (quemp != 0)
                    {
                        if (quemp < 10)
                        {
                            if (PadClick.Instancia.passos + 1 < GetNumDado())
                            {
                                baixo = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            baixo = false;
        }

        if ((JPos.Item2 - 1) >= 0 && JPos.Item1 >= 0 && JPos.Item1 <= 7)
        {
            var linha = JPos.Item1;
            var coluna = JPos.Item2 - 1;
            var tatam = GetTatame(linha, coluna);
            if (tatam.Substring(0, 5) == tatameattual.Substring(0, 5))
            {
                coluna = JPos.Item2 - 2;
                if (coluna < 0)
                {
                    esquerda = false;
                }

                tatam = GetTatame(linha, coluna);
            }
            if (esquerda)
            {
                if (caminho.FindIndex(x => x.Contains(tatam.Substring(0, 5))) != -1)
                {
                    esquerda = false;
                }
                else
                {
                    var quemp = GetQuemPos(linha, coluna);
                    if (quemp != 0)
                    {
                        if (quemp < 10)
                        {
                            if (PadClick.Instancia.passos + 1 < GetNumDado())
                            {
                                esquerda = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            esquerda = false;
        }

        if ((JPos.Item2 + 1) <= 7 && JPos.Item1 >= 0 && JPos.Item1 <= 7)
        {
            var linha = JPos.Item1;
            var coluna = JPos.Item2 + 1;
            var tatam = GetTatame(linha, coluna);
            // From Tat01AH at (0,0), right finds Tat01BH at (0,1), the same tile, so Tat03AV at
            // (0,2) is tested instead.
            if (tatam.Substring(0, 5) == tatameattual.Substring(0, 5))
            {
                coluna = JPos.Item2 + 2;
                if (coluna > 7)
                {
                    direita = false;
                }

                tatam = GetTatame(linha, coluna);
            }
            if (direita)
            {
                if (caminho.FindIndex(x => x.Contains(tatam.Substring(0, 5))) != -1)
                {
                    direita = false;
                }
                else
                {
                    var quemp = GetQuemPos(linha, coluna);
                    if (quemp != 0)
                    {
                        if (quemp < 10)
                        {
                            if (PadClick.Instancia.passos + 1 < GetNumDado())
                            {
                                direita = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            direita = false;
        }
        // One open direction is enough.
        return (cima || baixo || esquerda || direita);
    }

    public int GetDados()
    {
        return GameManager.Instancia.GetJudoca(0).NumDado;
    }

    public int GetCategoriaIdf(String categoria)
    {
        // Matches names case-insensitively and returns the id in Item1; for an unknown name Find
        // returns null and reading Item1 throws.
        int catId = GestorDeRede.Instancia.categorias().Find(x => x.Item3.ToUpper() == categoria.ToUpper()).Item1;
        return catId;
    }

    public Tuple<int, int> GetJudocaPos()
    {
        var judoca = GameManager.Instancia.GetJudoca(0);
        return new Tuple<int, int>(judoca.PosLin, judoca.PosCol);
    }

    public int GetNumDado()
    {
        return GameManager.Instancia.GetJudoca(0).NumDado;
    }

    public bool GetJogouDado()
    {
        return GameManager.Instancia.GetJudoca(0).JogouDado;
    }

    public string GetCategoria(string tatame)
    {
        // An empty argument means the local piece's current tile; if that is empty too (off the
        // mat) or is "?", a random category from 1 to 4 comes back.
        if (tatame == "")
        {
            tatame = GetTatameJudoca(true);
        }
        int _catIdf;
        if (tatame == "?" || string.IsNullOrEmpty(tatame))
        {
            return GetCategoriaDes(UnityEngine.Random.Range(1, 5));
        }
        else
        {
            // Characters 3 and 4 of the code are the 1-based tile number: "Tat12AH" and "Tat12"
            // both read slot 11.
            _catIdf = Convert.ToInt32(tatame.Substring(3, 2));
        }

        return CategoriaTatame[_catIdf - 1];
    }

    public string GetCategoriaDes(int catIdf)
    {
        // Indexes categorias() by position, so catIdf is used as a list index.
        return GestorDeRede.Instancia.categorias()[catIdf].Item3;
    }

    public int GetClasse()
    {
        int _clasIdf = GameManager.Instancia.GetJudoca(0).Classe;
        // Class 0 draws a random class from 1 to 3 on each call; GetClasseOriginal returns the
        // stored 0 instead.
        if (_clasIdf == 0)
        {
            _clasIdf = UnityEngine.Random.Range(1, 4);
        }
        return _clasIdf;
    }

    public int GetClasseOriginal()
    {
        int _clasIdf = GameManager.Instancia.GetJudoca(0).Classe;
        return _clasIdf;
    }

    public string GetClasseDes(int clasidf)
    {
        // Any value outside 0 to 3 reads GERAL.
        string _clasDes = "GERAL";

        switch (clasidf)
        {
            case 0:
                _clasDes = "SURPRESA";
                break;

            case 1:
                _clasDes = "INFANTIL";
                break;

            case 2:
                _clasDes = "JUVENIL";
                break;

            case 3:
                _clasDes = "SENIOR";
                break;
        }

        return _clasDes;
    }

    public int GetTempoResposta()
    {
        // Whole seconds, truncated: 7.9 s gives 7.
        var timeSpan = DateTime.Now - inicioResposta;
        return (int)timeSpan.TotalSeconds;
    }

    public string GetTatameJudoca(bool resumido = true)
    {
        var judoca = GameManager.Instancia.GetJudoca(0);
        string retorno = "";
        // Off the mat (row or column -1, or 8 and above) gives an empty string. resumido returns
        // the tile id such as "Tat07"; otherwise the full code such as "Tat07BV" comes back.
        if ((judoca.PosLin != -1 && judoca.PosCol != -1) && (judoca.PosLin < 8 && judoca.PosCol < 8))
        {
            if (resumido)
            {
                retorno = Tatame[judoca.PosLin, judoca.PosCol].Substring(0, 5);
            }
            else
            {
                retorno = Tatame[judoca.PosLin, judoca.PosCol];
            }
        }
        return (retorno);
    }

    public string GetTatameJudocaHV()
    {
        var judoca = GameManager.Instancia.GetJudoca(0);
        string retorno = "";
        if ((judoca.PosLin != -1 && judoca.PosCol != -1) && (judoca.PosLin < 8 && judoca.PosCol < 8))
        {
            // Character 6 of the code, "H" or "V".
            retorno = Tatame[judoca.PosLin, judoca.PosCol].Substring(6, 1);
        }
        return (retorno);
    }

    public string GetCategoria(int lin, int col)
    {
        // Unlike GetTatame, this has no range check, so lin and col must lie from 0 to 7.
        int _catIdf = Convert.ToInt32(Tatame[lin, col].Substring(3, 2));
        return CategoriaTatame[_catIdf - 1];
    }

    public int GetQuemPos(int posLin, int posCol)
    {
        int atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        int retorno = 0;
        int atoresB = 0;
        // Tile ids are compared, so a piece on either half of the tile counts.
        string tatam = Tatame[posLin, posCol].Substring(0, 5);

        // The players in the room, by actor number: one who left leaves a gap in the numbers.
        foreach (var jogador in PhotonNetwork.PlayerList)
        {
            int i = jogador.ActorNumber;
            var judoca = GameManager.Instancia.GetJudoca(i);
            string tatamejud;
            if ((judoca.PosLin < 0 || judoca.PosLin > 7) || (judoca.PosCol < 0 || judoca.PosCol > 7))
            {
                tatamejud = "";
            }
            else
            {
                tatamejud = Tatame[judoca.PosLin, judoca.PosCol].Substring(0, 5);
            }

            // The local player is never counted.
            if (tatamejud == tatam && i != atorAtual)
            {
                retorno = i;
                atoresB++;
            }
        }
        // One other piece gives its actor number; two or more give the last one found times 10, so
        // actors 2 and 3 give 30, which GetConsegueMover does not treat as blocking.
        if (atoresB > 1) retorno = retorno * 10;
        return retorno;
    }

    public bool isRepondendo()
    {
        return respondendo;
    }

    public void SetRespondendo(bool parm)
    {
        respondendo = parm;
    }

    #endregion UTIL

    public List<GameCards> GetListCards()
    {
        return (Cards);
    }

    public string GetTatame(int lin, int col)
    {
        // Outside the grid this gives "INICIO", so callers can take Substring(0, 5) without a
        // bounds check.
        if (lin < 0 || col < 0 || lin > 7 || col > 7) return "INICIO";
        return (Tatame[lin, col]);
    }

    /// <summary>
    /// Posts the form, then dispatches the body by controle, matched case-insensitively, to one
    /// branch. param carries the card or power-card id the branch needs, and other is passed
    /// through to the randori power-card views.
    /// </summary>
    private IEnumerator Post(String servico, WWWForm dados, string controle, int param = 0, bool other = false)
    {
        // Every route in this class is appended to this one host.
        string host = "https://obreniaapi.herokuapp.com";

        // The request is disposed when the routine ends, for every outcome, including errors,
        // which only reach the log, and a handler that throws.
        using UnityWebRequest webRequest = UnityWebRequest.Post(host + servico, dados);

        yield return webRequest.SendWebRequest();
        switch (webRequest.result)
        {
            // Failures only log the tag; no branch runs, so the flow waiting on this response does
            // not go on.
            case UnityWebRequest.Result.ConnectionError:
            case UnityWebRequest.Result.DataProcessingError:
                Debug.Log("Erro DataProcessingError: " + controle);
                break;

            case UnityWebRequest.Result.ProtocolError:
                Debug.Log("Erro ProtocolError: " + controle);
                break;

            case UnityWebRequest.Result.Success:
                #region Passo 03 - GET CARDS

                if (controle.ToUpper() == "CARDS")
                {
                    // Keeps the raw JSON in CardsApi, marks every card unused and shuffles, clears
                    // the die, then starts the first play.
                    Cards = JsonConvert.DeserializeObject<List<GameCards>>(webRequest.downloadHandler.text);
                    CardsApi = webRequest.downloadHandler.text;
                    SetZerarCards();
                    SetDados(0);
                    GameManager.Instancia.IniciarJogada(0);
                }

                #endregion Passo 03

                #region GET RESPOSTAS

                if (controle.ToUpper() == "RESP")
                {
                    Respostas = JsonConvert.DeserializeObject<List<RespCards>>(webRequest.downloadHandler.text);
                    // Pads to four answers with entries labelled "Clique aqui 01" onward; while a
                    // luck-or-setback effect is pending every padded entry counts as correct.
                    if (Respostas.Count < 4)
                    {
                        int qtd = 4 - Respostas.Count;
                        for (int i = 1; i <= qtd; i++)
                        {
                            var item = new RespCards();
                            item.IdfSeq = i;
                            item.Correto = "N";
                            item.RespostaTxt = "Clique aqui " + i.ToString().PadLeft(2, '0');
                            if (!string.IsNullOrEmpty(sorteReves))
                            {
                                item.Correto = "S";
                                item.RespostaTxt = "Sorte ou Revés";
                            }
                            item.RespostaUrl = "1wXNQu4yYTI8sDSSsonSLJfM0F1RKsbtW";
                            item.ImgNom = "obrenialogo";
                            Respostas.Add(item);
                        }
                    }
                    // Answers that have an image URL but no image name fall back to the default
                    // resource name.
                    Respostas.ForEach((item) => { if (!string.IsNullOrEmpty(item.RespostaUrl) && string.IsNullOrEmpty(item.ImgNom)) item.ImgNom = "obrenialogo"; });
                    CarregarRespostasPost();
                }

                #endregion get RESPOSTAS

                #region get Image

                if (controle.ToUpper() == "CARDIMG")
                {
                    List<GameCardImg> card;
                    // A body that is not a card list counts as no card, which leads to the default
                    // image below.
                    try
                    {
                        card = JsonConvert.DeserializeObject<List<GameCardImg>>(webRequest.downloadHandler.text);
                    }
                    catch
                    {
                        card = new List<GameCardImg>();
                    }
                    string item;
                    int catImgId;
                    if (card.Count > 0)
                    {
                        item = card[0].ImgNom;
                        catImgId = card[0].CatIdf;
                    }
                    else
                    {
                        item = "";
                        catImgId = 0;
                    }
                    // The effect is reset before the drawn card is read, so it holds only for a
                    // card of the luck-or-setback category.
                    sorteReves = "";
                    if (GameManager.Instancia.isRandori)
                    {
                        Randori.Instancia.AreaView(false);
                    }

                    #region mudar carta selecionada. Mover para função

                    // param is the card id and must be in Cards: FindIndex gives -1 otherwise and
                    // Cards[-1] throws.
                    var cardSelIndx = Cards.FindIndex(x => x.Idf == param);
                    var cardSelImg = Cards[cardSelIndx].ImgNom;
                    var cardSelDesafio = Cards[cardSelIndx].Desafio;
                    if (Cards[cardSelIndx].CatIdf == catSorteReves) sorteReves = Cards[cardSelIndx].SorteReves;
                    Cards[cardSelIndx].Selecionado = "S";

                    #endregion mudar carta selecionada

                    var imgNull = string.IsNullOrEmpty(cardSelImg);

                    string catImage = "";
                    // Category ids 1 to 4 pick the Resources folder; any other id loads
                    // Images/nenhuma.
                    switch (catImgId)
                    {
                        case 1:
                            catImage = "Fundamentos";
                            break;

                        case 2:
                            catImage = "Gokyo";
                            break;

                        case 3:
                            catImage = "Katamewaza";
                            break;

                        case 4:
                            catImage = "Diversos";
                            break;

                        default:
                            catImage = "Images";
                            item = "nenhuma";
                            break;
                    }
                    try
                    {
                        catImage = catImage + "/" + item;
                    }
                    catch
                    {
                        catImage = "Images/logo";
                    }

                    // Resources.Load returns null for a path with no sprite, and reading .texture
                    // then throws.
                    Texture2D texture;
                    texture = Resources.Load<Sprite>(catImage).texture;
                    if (!imgNull)
                    {
                        texture = Resources.Load<Sprite>(catImage).texture;
                    }
                    CardManager.Instancia.SetCardDesafio(imgNull, texture, cardSelDesafio);

                    // Answers are requested only after the challenge is shown, so the RESP branch
                    // sees the sorteReves value set above.
                    GameBoard.Instancia.CarregarRepostas(param);
                }

                #endregion Get Image - Mover para função

                #region get Image Name

                // The three power-card tags parse the same way and differ only in which
                // PowerCardManager view receives the name, the power-card id in param and the
                // category.
                if (controle.ToUpper() == "CARDIMGNOM")
                {
                    var card = JsonConvert.DeserializeObject<List<GameCardImg>>(webRequest.downloadHandler.text);
                    string nome;
                    int catIdf;
                    if (card.Count > 0)
                    {
                        nome = card[0].ImgNom;
                        catIdf = card[0].CatIdf;
                    }
                    else
                    {
                        nome = "";
                        catIdf = 0;
                    }

                    PowerCardManager.Instancia.MostrarPowerCard(nome, param, catIdf);
                }

                if (controle.ToUpper() == "CARDIMGNOMRANDORI01")
                {
                    var card = JsonConvert.DeserializeObject<List<GameCardImg>>(webRequest.downloadHandler.text);
                    string nome;
                    int catIdf;
                    if (card.Count > 0)
                    {
                        nome = card[0].ImgNom;
                        catIdf = card[0].CatIdf;
                    }
                    else
                    {
                        nome = "";
                        catIdf = 0;
                    }

                    PowerCardManager.Instancia.MostrarPowerCardRandori01(nome, param, other, catIdf);
                }

                if (controle.ToUpper() == "CARDIMGNOMRANDORI02")
                {
                    var card = JsonConvert.DeserializeObject<List<GameCardImg>>(webRequest.downloadHandler.text);
                    string nome;
                    int catIdf;
                    if (card.Count > 0)
                    {
                        nome = card[0].ImgNom;
                        catIdf = card[0].CatIdf;
                    }
                    else
                    {
                        nome = "";
                        catIdf = 0;
                    }

                    PowerCardManager.Instancia.MostrarPowerCardRandori02(nome, param, other, catIdf);
                }

                #endregion get Image Name

                break;
        }
    }

    /// <summary>
    /// Asks the findimgnom route for a card's image by id, with the CARDIMG branch handling the
    /// reply and the id passed as param.
    /// </summary>
    private void GetImage(int idf)
    {
        WWWForm dados = new WWWForm();
        dados.AddField("Idf", idf);
        dados.AddField("ImgNom", "");
        StartCoroutine(Post("/api/judocard/findimgnom", dados, "CARDIMG", idf));
    }

    /// <summary>
    /// Looks up by image name only; rotina picks the Post branch.
    /// </summary>
    private void GetImageNom(string imgNom, int pwcId, string rotina, bool other = false)
    {
        WWWForm dados = new WWWForm();
        dados.AddField("ImgNom", imgNom);
        StartCoroutine(Post("/api/judocard/findimgnom", dados, rotina, pwcId, other));
    }

    /// <summary>
    /// Sends both id and name to the general route; CarregarCard and CarregarImagem both go through
    /// here.
    /// </summary>
    private void GetImageGen(int idf, string imgNom, int pwcId, string rotina, bool other = false)
    {
        WWWForm dados = new WWWForm();
        dados.AddField("Idf", idf);
        dados.AddField("ImgNom", imgNom);
        StartCoroutine(Post("/api/judocard/findimggen", dados, rotina, pwcId, other));
    }

    public void CarregarCard(int idf)
    {
        // idf also serves as param, so the CARDIMG branch can find and mark the card.
        GetImageGen(idf, "", idf, "CARDIMG");
    }

    public void CarregarImagem(string imgNom, int pwcId, string rotina = "CARDIMGNOM", bool other = false)
    {
        // Clears imgString and asks by name with id 0; the default tag shows a power card.
        imgString = null;
        GetImageGen(0, imgNom, pwcId, rotina, other);
    }

    public void CarregarRepostas(int idf)
    {
        WWWForm dados = new WWWForm();
        dados.AddField("Idf", idf);
        // The RESP branch pads, trims and shuffles the answers, then starts the clock.
        StartCoroutine(Post("/api/judocardresp/findallnome", dados, "RESP"));
    }

    public IEnumerator SetInicioResposta()
    {
        // The answer clock that GetTempoResposta reads starts before any wait.
        inicioResposta = DateTime.Now;
        var atorAtual = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (GameManager.Instancia.isRandoriSolo)
        {
            CardManager.Instancia.SetCard(true, 0);
            if (Randori.Instancia.respondendo == 2)
            {
                // Waits three seconds before scoring; meanwhile a click on the answers does not
                // answer for the bot.
                respondendo = false;
                yield return new WaitForSeconds(3);
                // The bot picks the correct answer, except on a draw of 8 or 9 out of 1 to 9 (2 in
                // 9), when it picks index 0 to 4; index 4 lies past the fourth answer and scores
                // as wrong, since GetRespostaCorreta returns false out of range.
                var _resp = Respostas.FindIndex(x => x.Correto == "S");
                if (UnityEngine.Random.Range(1, 10) > 7)
                {
                    _resp = UnityEngine.Random.Range(0, 5);
                }
                // +1 because GetRespostaCorreta takes a 1-based position.
                SetPontuacao(GetRespostaCorreta(_resp + 1));
            }
        }
        
        // Only the current player's client starts the answer timer, and only outside randori.
        if (atorAtual == GameManager.Instancia.jogadorAtual && !GameManager.Instancia.isRandori)
        {
            RespTimer.Instancia.Iniciar();
        }
    }

    public void CarregarRespostasPost()
    {
        // Range(5, 11) gives 5 to 10 and the loop runs once more than that, so 6 to 11 random
        // swaps take place.
        var qtdemisturar = UnityEngine.Random.Range(5, 11);
        var qtdRespostas = Respostas.Count;
        for (int i = 0; i <= qtdemisturar; i++)
        {
            int a = UnityEngine.Random.Range(0, qtdRespostas);
            int c = UnityEngine.Random.Range(0, qtdRespostas);
            var b = Respostas[a];
            Respostas[a] = Respostas[c];
            Respostas[c] = b;
        }
        // While more than four answers remain and more than one of them is correct, the first
        // correct one is dropped.
        var repetir = Respostas.Count > 4 && Respostas.FindAll(x => x.Correto == "S").Count() > 1;
        while (repetir)
        {
            var remover = Respostas.FindIndex(x => x.Correto == "S");
            Respostas.RemoveAt(remover);
            repetir = Respostas.Count > 4 && Respostas.FindAll(x => x.Correto == "S").Count() > 1;
        }

        // Cuts to four by removing position 1, or position 2 when position 1 holds the correct
        // answer, so the first correct answer is never removed: with six answers and the correct
        // one at 1, position 2 goes twice.
        int pRemover = Respostas.Count;
        while (pRemover > 4)
        {
            if (Respostas.FindIndex(x => x.Correto == "S") != 1) { Respostas.RemoveAt(1); } else { Respostas.RemoveAt(2); }
            pRemover = Respostas.Count;
        }

        // The first answer decides text or image mode for the whole set.
        if (!string.IsNullOrEmpty(Respostas[0].RespostaTxt))
        {
            CardManager.Instancia.SetText(true);
        }
        else
        {
            CardManager.Instancia.SetImage(true);
        }

        // The clock starts only once the answers are ready.
        StartCoroutine(SetInicioResposta());
    }

    public List<RespCards> GetRespostas()
    {
        return Respostas;
    }

    public bool GetRespostaCorreta(int ind)
    {
        // Takes a 1-based position, so 1 reads Respostas[0]; a null list, 0 or a position past the
        // end gives false.
        ind--;
        if (Respostas == null || ind < 0 || ind > (Respostas.Count - 1)) return false;
        return (Respostas[ind].Correto == "S");
    }
}
