/*
 * Moves the local judoca one mat per arrow press and animates the move on every client.
 * OnPointerDown checks the turn, asks GameBoard for the step, and records visited mats in caminho
 * so the same mat cannot be entered twice in one turn. An accepted step is sent by RPC, and Update
 * then moves the judoca toward the target mat. When the movement nears its end, Update calls
 * Finaliza. Finaliza ends the turn once the steps reach the die value, either asking a question
 * for the final mat or, in a solo game, sometimes starting a randori.
 */
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameBoard;

public class PadClick : MonoBehaviourPunCallbacks, IPointerDownHandler, IPointerUpHandler
{
    //Imagens PAD
    [SerializeField] private GameObject PadUp;
    [SerializeField] private GameObject PadDown;
    [SerializeField] private GameObject PadLeft;
    [SerializeField] private GameObject PadRight;

    //Marcador
    private Vector3 _startMarker;
    private Vector3 _endMarker;

    /// <summary>
    /// Speed is _speedInicial times the length over _distPadrao, so every walk covers its full
    /// distance in 280 / 500 = 0.56 s, whatever its length.
    /// </summary>
    private float _speedInicial = 500f;
    private float _distPadrao = 280f;
    private float _speed;
    private float _startTime;
    private float _journeyLength;
    /// <summary>
    /// While true, Update moves _objeto between the two markers.
    /// </summary>
    private bool _mover = false;
    private GameObject _objeto;

    /// <summary>
    /// Mat id where the current step began; "Inicial" marks a start from outside the mats.
    /// tatameFinal holds the last mat reached, or "maita", for Finaliza.
    /// </summary>
    private string tatameInicial = "";
    private string tatameFinal = "";

    /// <summary>
    /// Steps taken this turn; caminho holds the five-character ids of mats already visited.
    /// </summary>
    public int passos { get; set; }
    public List<string> caminho { get; set; }
    //Singleton
    public static PadClick Instancia { get; private set; }

    private void Awake()
    {
        // Keeps a single instance; any later copy destroys its own object.
        if (Instancia != null && Instancia != this)
        {
            Destroy(gameObject);
            return;
        }

        Instancia = this;
        caminho = new List<string>();

        ZeraPassos();
    }

    private void Start()
    {
        // Pixels with alpha below 0.5 do not take clicks, so only the visible arrow shapes
        // respond.
        PadUp.transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
        PadDown.transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
        PadLeft.transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
        PadRight.transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
    }

    public void ZeraPassos()
    {
        passos = 0;
        // Also shows 0 on the Text tagged "passos" and forgets the visited mats.
        GameObject.FindGameObjectWithTag("passos").GetComponent<Text>().text = passos.ToString();

        caminho.Clear();
    }

    public void SetCaminho(List<string> lista)
    {
        foreach (string texto in lista)
        {
            caminho.Add(texto);
        }
    }

    public void SetAddCaminho(string valor)
    {
        // The match is by substring, so a value already contained in any entry is not added again.
        int i = caminho.FindIndex(x => x.Contains(valor));

        if (i == -1)
        {
            caminho.Add(valor);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer restores all four arrows to their idle images.
        PadUp.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_0up");
        PadDown.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_0down");
        PadLeft.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_0left");
        PadRight.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_0right");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        bool isMouse0Down = Input.GetKeyDown(KeyCode.Mouse0);
        bool Resp = true;

        // A step needs a rolled die, no open question, no randori, a non-empty card list, a
        // left-button press this frame, a single click and the local player's turn.
        if (!GameBoard.Instancia.GetJogouDado())
        {
            return;
        }

        if (GameBoard.Instancia.isRepondendo())
        {
            return;
        }

        if (GameManager.Instancia.isRandori)
        {
            return;
        }

        if (GameBoard.Instancia.GetListCards() == null || GameBoard.Instancia.GetListCards().Count == 0)
        {
            return;
        }

        if (!isMouse0Down) { return; }

        if (eventData.clickCount > 1)
        {
            return;
        }

        int localActor = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        if (localActor != GameManager.Instancia.jogadorAtual)
        {
            return;
        }

        // An empty mat id means the judoca is not on a mat yet. In that case the walk restarts and
        // four mats are pre-marked as visited, so a step onto them from there is undone. Otherwise
        // the starting mat is marked as visited.
        tatameInicial = GameBoard.Instancia.GetTatameJudoca(true);

        if (tatameInicial == "")
        {
            caminho.Clear();
            passos = 0;
            tatameInicial = "Inicial";

            List<string> Lista = new List<string>();
            Lista.Add("Tat12");
            Lista.Add("Tat13");
            Lista.Add("Tat20");
            Lista.Add("Tat21");
            SetCaminho(Lista);
        }
        else
        {
            SetAddCaminho(tatameInicial);
        }

        Resp = true;
        // The origin is kept so that a refused step onto a visited mat can be put back.
        System.Tuple<int, int> posOri = GameBoard.Instancia.GetJudocaPos();


        // Each arrow under the pointer lights its image and asks GameBoard for the move; Resp
        // keeps the last answer.
        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("PadUp")) != -1)
        {
            PadUp.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_up");
            Resp = GameBoard.Instancia.SetJudocaUp();
        }

        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("PadDown")) != -1)
        {
            PadDown.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_down");
            Resp = GameBoard.Instancia.SetJudocaDown();
        }

        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("PadLeft")) != -1)
        {
            PadLeft.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_left");
            Resp = GameBoard.Instancia.SetJudocaLeft();
        }

        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("PadRight")) != -1)
        {
            PadRight.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/seta_right");
            Resp = GameBoard.Instancia.SetJudocaRight();
        }

        string tatame = GameBoard.Instancia.GetTatameJudoca(false);
        // A move that succeeded but ended off any mat stops here without counting a step.
        if (string.IsNullOrEmpty(tatame) & Resp) { return; }

        if (tatameInicial == "")
        {
            passos = 1;
        }

        // The first five characters are the mat id. For example, with caminho {Tat33, Tat34},
        // moving back onto Tat33 restores posOri and counts as refused, while a new mat raises
        // passos by one.
        if (Resp && tatame.Substring(0, 5) != tatameInicial && tatameInicial != "")
        {
            int j = caminho.FindIndex(x => x.Contains(tatame.Substring(0, 5)));
            if (j == -1)
            {
                passos = passos + 1;
                SetAddCaminho(tatame.Substring(0, 5));
            }
            else
            {
                GameBoard.Instancia.SetJudocaPos(posOri, localActor);
                Resp = false;
            }
        }

        if (Resp)
        {
            GameObject.FindGameObjectWithTag("passos").GetComponent<Text>().text = passos.ToString();
            // The animation that Mover starts calls Finaliza when it ends.
            Mover(tatame);
        }
        else
        {
            SoundManager.Instancia.PlaySound("NO", 0);

            // When GameBoard finds no way out given the visited mats, a message is shown and the
            // turn ends as a maita.
            if (!GameBoard.Instancia.GetConsegueMover(caminho))
            {
                GameManager.Instancia.SetMsg(true, "Sem saída", localActor);
                Finaliza(true);
            }
        }

        if (Resp)
        {
            tatameFinal = tatame.Substring(0, 5);
        }
    }

    /// <summary>
    /// Runs on every client after each walk, but only the current player's client gets past the
    /// first check.
    /// </summary>
    public void Finaliza(bool maita = false)
    {
        int localActor = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (localActor != GameManager.Instancia.jogadorAtual)
        {
            return;
        }

        // Setting the steps to the die value makes the turn-ending test pass.
        if (maita)
        {
            passos = GameBoard.Instancia.GetNumDado();
            tatameFinal = "maita";
        }

        // The single | always evaluates both sides. The turn ends once the steps reach the die
        // value of a roll (not at the end of a walk back to the start) or maita is pressed.
        if ((passos >= GameBoard.Instancia.GetNumDado() && GameBoard.Instancia.GetJogouDado()) | maita)
        {
            if (!maita)
            {
                string categoria = GameBoard.Instancia.GetCategoria(tatameFinal);
                int ran = Random.Range(0, 10);
                // In a solo game on a "?" mat, ran of 5 to 9 (half the draws) starts a randori
                // against 0, itself a 50/50 choice between Randori and RandoriCard. The return
                // leaves steps and dice untouched.
                if (categoria == "?" && ran > 4 && GestorDeRede.Instancia.QdeJogadores() == 1)
                {
                    GameManager.Instancia.SetTipoRandori(System.Convert.ToString(GameManager.Instancia.GetJudoca(0).TipoRandori));
                    ran = Random.Range(0, 10);

                    if(ran < 5)
                    {
                        Randori.Instancia.Iniciar(0);
                    }
                    else
                    {
                        RandoriCard.Instancia.Iniciar(0);
                    }
                    
                    return;
                }
            }

            // Otherwise the mat is recorded in the stats, the dice are cleared, the steps are
            // reset, and the question for tatameFinal is asked.
            if (!GameManager.Instancia.isRandori)
            {
                StatManager.Instancia.SetTatame(tatameFinal);

                GameManager.Instancia.SetLimpaDados(localActor);

                ZeraPassos();

                GameBoard.Instancia.SetResponder(tatameFinal);
            }
        }
    }

    public void Mover(string tatame, int localActor = 0)
    { 
        // 0 stands for the local player.
        if (localActor == 0)
        {
            localActor = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        }

        // RpcTarget.All runs MoverRPC on every client, this one included, so each client animates
        // the same judoca.
        photonView.RPC("MoverRPC", RpcTarget.All, new object[] { tatame, localActor });
    }

    [PunRPC]
    void MoverRPC(string tatame, int localActor)
    {
        Transform transformPosicao;
        // "INICIAL" sends the judoca back to its player's start object; any other name is looked
        // up by its first five characters.
        if (tatame == ("INICIAL"))
        {
            transformPosicao = GameManager.Instancia.GetPosicao(localActor).transform;
        }
        else
        {
            transformPosicao = GameObject.Find(tatame.Substring(0, 5)).transform;
        }

        GameObject judoca = GameManager.Instancia.GetJudocaObj(localActor);

        _startTime = Time.time;
        Vector3 inicio = transformPosicao.position;

        // A name of five characters has no side code.
        switch (tatame.Length > 5 ? tatame.Substring(5, 2) : "")
        {
            // The two characters after the mat id pick a side offset of 50 units: AV up, BV down,
            // AH left, BH right.
            case "AV":
                inicio.y = inicio.y + 50;
                break;
            case "BV":
                inicio.y = inicio.y - 50;
                break;
            case "AH":
                inicio.x = inicio.x - 50;
                break;
            case "BH":
                inicio.x = inicio.x + 50;
                break;
            default:
                break;
        }

        // Save the final position as the end marker              
        _endMarker = inicio;

        // Save the anchor position as the start marker            
        _startMarker = judoca.transform.position;

        // Calculate the journey length between the markers           
        _journeyLength = Vector3.Distance(_startMarker, _endMarker);

        // For example, a 140-unit walk gets a speed of 500 × 140 / 280 = 250 and still lasts 0.56
        // s end to end.
        _speed = (_speedInicial * _journeyLength) / _distPadrao;

        _mover = true;
        _objeto = judoca;

        SoundManager.Instancia.PlaySound("PASSO", 0);
    }

    private void Update()
    {
        if (_mover)
        {

            // Distance moved = time * speed.            
            float distCovered = (Time.time - _startTime) * _speed;

            // Fraction of journey completed.       
            float fracJourney = distCovered / _journeyLength;

            // Move object                
            _objeto.transform.position = Vector3.Lerp(_startMarker, _endMarker, fracJourney);


            // The movement stops at 90% of the way, about 0.5 s, and the judoca stays there
            // instead of snapping to the end marker.
            if (fracJourney >= 0.9f)
            {
                _mover = false;
                Finaliza();
            }

        }
    }
}
