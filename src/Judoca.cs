/*
 * Keeps one judoca's state: board row and column, scores, belt, die flag, and ten power cards of
 * which three are active. Start seeds the random generator, resets the state, reads the player's
 * network ID, registers the start position with GameManager and then builds the cards.
 * SetPowerCard changes card stats after a randori, using either the card indices recorded by
 * AddPowerCardRandori or the point awarded. Mover checks a one-square step on the 8x8 board
 * through GameBoard. When the target square holds another judoca and the steps allow it, Mover
 * starts a randori.
 */
using Photon.Pun;
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameBoard;

public class Judoca : MonoBehaviourPunCallbacks
{
    public int SelPowerCard = 0;
    public int PosLin;
    public int PosCol;
    public int Ippon;
    public int Wazari;
    public int Shido;
    public int Faixa;
    public bool JogouDado { get; set; }
    public int NumDado { get; set; }
    /// <summary>
    /// Randori duration, kept only through SetTime and GetTime; Start zeroes it.
    /// </summary>
    private double RandoriTime = 0;
    /// <summary>
    /// Randori kind. Start sets 'C', and Mover starts Randori only for 'D' and RandoriCard for any
    /// other value.
    /// </summary>
    public char TipoRandori;
    //Power Card
    public List<PowerCard> JogPowerCards = new List<PowerCard>();
    /// <summary>
    /// Indices from 0 to 9 into JogPowerCards of the three active cards, so an index is the card's
    /// Id minus one. CarregarPowerCard redraws them as three distinct values.
    /// </summary>
    public int[] PowerCardsAtivos = new int[3] { 0, 1, 2 };
    /// <summary>
    /// Indices into JogPowerCards of the cards played in a randori. The wear-down pass of
    /// SetPowerCard visits each entry, so a repeated index is worn twice.
    /// </summary>
    public List<int> PowerCardsRandori = new List<int>();

    // Start is called before the first frame update
    void Start()
    {
        // Seeds Unity's generator from the clock, so each run draws a different sequence; the
        // unchecked cast keeps only the low 32 bits of the tick count.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

        TipoRandori = 'C';
        SelPowerCard = 0;
        RandoriTime = 0;
        PowerCardsAtivos[0] = 0;
        PowerCardsAtivos[1] = 1;
        PowerCardsAtivos[2] = 2;

        JogouDado = false;
        Classe = GestorDeRede.Instancia.GetClasse();
        Ippon = 0;
        Wazari = 0;
        Shido = 0;
        Faixa = 1;

        // The ID comes from the local player's Photon custom property "ID", and the unboxing cast
        // needs it to hold an int.
        NumberID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        // ID do Jogador
        GameManager.Instancia.SetPosicao(NumberID);
        GameManager.Instancia.SetDadosIniciais(0);

        CarregarPowerCard();
    }

    //Power Cards
    public void CarregarPowerCard()
    {
        JogPowerCards.Clear();
        PowerCard pc;
        // One level is shared by every card. Range(5, 11) gives 5 to 10, so each card starts with
        // Ataque 15 to 20, Defesa 10 to 15 and ContraAtaque 15 to 20.
        int lvl = UnityEngine.Random.Range(5, 11);

        //Morote Seoinage == 1
        pc = new PowerCard { Id = 1, ImgNom = "moroteseoinage", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Uchimata == 2
        pc = new PowerCard { Id = 2, ImgNom = "uchimata", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Taiotoshi == 3
        pc = new PowerCard { Id = 3, ImgNom = "taiotoshi", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Taniotoshi == 4
        pc = new PowerCard { Id = 4, ImgNom = "taniotoshi", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 20 + lvl };
        // Taniotoshi alone gets a counter-attack base of 20, so its ContraAtaque starts at 25 to
        // 30.
        JogPowerCards.Add(pc);

        //Osotogari == 5
        pc = new PowerCard { Id = 5, ImgNom = "osotogari", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Uranage == 6
        pc = new PowerCard { Id = 6, ImgNom = "uranage", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Sotomakikomi == 7
        pc = new PowerCard { Id = 7, ImgNom = "sotomakikomi", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Yokoshihogatame == 8
        pc = new PowerCard { Id = 8, ImgNom = "yokoshihogatame", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Tateshihogatame == 9
        pc = new PowerCard { Id = 9, ImgNom = "tateshihogatame", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        //Kesagatame == 10
        pc = new PowerCard { Id = 10, ImgNom = "kesagatame", Ataque = 10 + lvl, Defesa = 5 + lvl, ContraAtaque = 10 + lvl };
        JogPowerCards.Add(pc);

        // Draws the three active indices from 0 to 9. Each retry loop draws again until the new
        // value differs from those already chosen, so all three end up distinct.
        PowerCardsAtivos[0] = UnityEngine.Random.Range(0, 10);
        PowerCardsAtivos[1] = UnityEngine.Random.Range(0, 10);

        while (PowerCardsAtivos[1] == PowerCardsAtivos[0])
        {
            PowerCardsAtivos[1] = UnityEngine.Random.Range(0, 10);
        }

        PowerCardsAtivos[2] = UnityEngine.Random.Range(0, 10);

        while (PowerCardsAtivos[2] == PowerCardsAtivos[0] || PowerCardsAtivos[2] == PowerCardsAtivos[1])
        {
            PowerCardsAtivos[2] = UnityEngine.Random.Range(0, 10);
        }

        // Handed to PowerCardManager only once the list and the active indices are both ready.
        PowerCardManager.Instancia.MostrarAtivos();
    }

    public void SetTime(double time)
    {
        RandoriTime = time;
    }

    public double GetTime()
    {
        return RandoriTime;
    }


    //Power Cards Methods
    public void SetPowerCard(bool vencedor, string ponto = "")
    {
        // With no point given, only the randori cards wear down. A winner loses 3 to 5 Ataque, 1
        // to 2 Defesa and 1 to 4 ContraAtaque, and a loser loses 1 to 2 Ataque, 3 to 5 Defesa and
        // 2 to 5 ContraAtaque, because the upper bound of Range is exclusive.
        if (ponto == "")
        {
            foreach (int pcRan in PowerCardsRandori)
            {
                JogPowerCards[pcRan].Ataque = JogPowerCards[pcRan].Ataque - (vencedor ? UnityEngine.Random.Range(3, 6) : UnityEngine.Random.Range(1, 3));
                JogPowerCards[pcRan].Defesa = JogPowerCards[pcRan].Defesa - (vencedor ? UnityEngine.Random.Range(1, 3) : UnityEngine.Random.Range(3, 6));
                JogPowerCards[pcRan].ContraAtaque = JogPowerCards[pcRan].ContraAtaque - (vencedor ? UnityEngine.Random.Range(1, 5) : UnityEngine.Random.Range(2, 6));

                // After each change every stat is held between 5 and 99; for example Ataque 7
                // minus 4 becomes 5.
                if (JogPowerCards[pcRan].Ataque <= 5)
                {
                    JogPowerCards[pcRan].Ataque = 5;
                }

                if (JogPowerCards[pcRan].Defesa <= 5)
                {
                    JogPowerCards[pcRan].Defesa = 5;
                }

                if (JogPowerCards[pcRan].ContraAtaque <= 5)
                {
                    JogPowerCards[pcRan].ContraAtaque = 5;
                }

                if (JogPowerCards[pcRan].Ataque >= 99)
                {
                    JogPowerCards[pcRan].Ataque = 99;
                }

                if (JogPowerCards[pcRan].Defesa >= 99)
                {
                    JogPowerCards[pcRan].Defesa = 99;
                }

                if (JogPowerCards[pcRan].ContraAtaque >= 99)
                {
                    JogPowerCards[pcRan].ContraAtaque = 99;
                }
            }
        }
        else
        {
            // The point sets the base change: ippon 10, wazari 5, shido 5 to 10, and any other
            // non-empty text 15.
            int pt = 0;
            switch (ponto)
            {
                case "ippon":
                    pt = 10;
                    break;
                case "wazari":
                    pt = 5;
                    break;
                case "shido":
                    pt = UnityEngine.Random.Range(5, 11);
                    break;
                default:
                    pt = 15;
                    break;
            }

            foreach (PowerCard pc in JogPowerCards)
            {
                int valorAta, valorDef, valorCon;

                // Cards are matched by reference against the three active entries. Those change by
                // the base plus 2 to 4 per stat, and every other card changes by 0 to 3.
                if (pc == JogPowerCards[PowerCardsAtivos[0]] || 
                    pc == JogPowerCards[PowerCardsAtivos[1]] || 
                    pc == JogPowerCards[PowerCardsAtivos[2]])
                {
                    valorAta = (pt + UnityEngine.Random.Range(2, 5));
                    valorDef = (pt + UnityEngine.Random.Range(2, 5));
                    valorCon = (pt + UnityEngine.Random.Range(2, 5));
                }
                else
                {
                    valorAta = UnityEngine.Random.Range(0, 4);
                    valorDef = UnityEngine.Random.Range(0, 4);
                    valorCon = UnityEngine.Random.Range(0, 4);
                }

                // Winners add and losers subtract. For example, after an ippon an active card's
                // Ataque of 18 becomes 30 to 32 on a win, or 4 to 6 on a loss, where the clamp
                // lifts 4 to 5.
                pc.Ataque = pc.Ataque + (vencedor ? valorAta : (valorAta * -1));
                pc.Defesa = pc.Defesa + (vencedor ? valorDef : (valorDef * -1));
                pc.ContraAtaque = pc.ContraAtaque + (vencedor ? valorCon : (valorCon * -1));

                if (pc.Ataque <= 5)
                {
                    pc.Ataque = 5;
                }

                if (pc.Defesa <= 5)
                {
                    pc.Defesa = 5;
                }

                if (pc.ContraAtaque <= 5)
                {
                    pc.ContraAtaque = 5;
                }

                if (pc.Ataque >= 99)
                {
                    pc.Ataque = 99;
                }

                if (pc.Defesa >= 99)
                {
                    pc.Defesa = 99;
                }

                if (pc.ContraAtaque >= 99)
                {
                    pc.ContraAtaque = 99;
                }
            }
        }
        PowerCardManager.Instancia.MostrarAtivos();
    }

    /// <summary>
    /// Records a card index for the next wear-down pass of SetPowerCard.
    /// </summary>
    public void AddPowerCardRandori(int powerCard)
    {
        PowerCardsRandori.Add(powerCard);
    }

	//Movimentos
    public bool Left()
    {
        // Direction codes read by Mover: 1 up, 2 down, 3 left, 4 right.
        return Mover(3);
    }

    public bool Right()
    {
        return Mover(4);
    }

    public bool Up()
    {
        return Mover(1);
    }

    public bool Down()
    {
        return Mover(2);
    }

    // Método para verificar direção e tatame
    private bool Mover(int direcao)
    {
        // Resp starts true, so when no die has been rolled the call returns true without moving.
        bool Resp = true;

        int localActor = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // The origin square is read from the judoca at index 0 of GameManager, while any move is
        // written under the local player's ID.
        Judoca judoca = GameManager.Instancia.GetJudoca(0);
        int posLin = judoca.PosLin;
        int posCol = judoca.PosCol;

        if (JogouDado)
        {
            // Each direction refuses a step off the 8x8 board (rows and columns 0 to 7) and also
            // refuses when the other coordinate is already outside it. For example, Up from row 0
            // returns false, and Up from (2,3) targets (1,3).
            switch (direcao)
            {
                case 1:
                    if (posLin <= 0)
                    {
                        return false;
                    }

                    if (posCol <= -1 || posCol >= 8)
                    {
                        return false;
                    }

                    if (posCol == -1)
                    {
                        posCol = 0;
                    }

                    posLin = posLin - 1;
                    break;
                case 2:
                    if (posLin >= 7)
                    {
                        return false;
                    }

                    if (posCol <= -1 || posCol >= 8)
                    {
                        return false;
                    }

                    if (posCol == -1)
                    {
                        posCol = 0;
                    }

                    posLin = posLin + 1;
                    break;
                case 3:
                    if (posCol <= 0)
                    {
                        return false;
                    }

                    if (posLin <= -1 || posLin >= 8)
                    {
                        return false;
                    }

                    if (posLin <= -1)
                    {
                        posLin = 0;
                    }

                    posCol = posCol - 1;
                    break;
                case 4:
                    if (posCol >= 7)
                    {
                        return false;
                    }

                    if (posLin <= -1 || posLin >= 8)
                    {
                        return false;
                    }

                    if (posLin == -1)
                    {
                        posLin = 0;
                    }

                    posCol = posCol + 1;
                    break;
            }

            // index do judoca na pos X,Y
            int jogador = GameBoard.Instancia.GetQuemPos(posLin, posCol);

            // index da categoria na pos X,Y
            string categoria = GameBoard.Instancia.GetCategoria(posLin, posCol);

            // A GetQuemPos value of 0 marks an empty square, so the judoca simply moves there.
            if (jogador == 0)
            {
                GameBoard.Instancia.SetJudocaPos(new Tuple<int, int>(posLin, posCol), localActor);
            }
            else
            {
                // An occupied square can be entered only if it is not a "?" mat, the occupant
                // value is below 10, and this step (passos + 1) reaches the die value. For
                // example, with a die of 3 the step is allowed after 2 steps but refused after 1.
                if (categoria != "?" && jogador < 10)
                {
                    int passos = (PadClick.Instancia.passos + 1);
                    int num = GameBoard.Instancia.GetNumDado();
					if (passos >= num) {

                        GameBoard.Instancia.SetJudocaPos(new Tuple<int, int>(posLin, posCol), localActor);

                        // Entering the occupied square starts a randori against its occupant, in
                        // the mode chosen by TipoRandori of the judoca at index 0.
                        if(GameManager.Instancia.GetJudoca(0).TipoRandori == 'D')
                        {
                            Randori.Instancia.Iniciar(jogador);
                        }
                        else
                        {
                            RandoriCard.Instancia.Iniciar(jogador);
                        }  
                    }
                    else
                    {
                        Resp = false;
                    }
                }
                else
                {
                    Resp = false;
                }
            }
        }

        return Resp;
    }

    /// <summary>
    /// Start fills Classe from GestorDeRede and NumberID from the network ID.
    /// </summary>
    public int Classe { get; set; }
    public int NumberID { get; set; }
}
