/*
 * Shows a judoca's three active power cards on the board and in two randori rows, and sends a
 * played card to every client. MostrarAtivos, MostrarAtivosRandori01 and MostrarAtivosRandori02
 * pass each active card's image name to GameBoard.CarregarImagem with a tag and slot index. The
 * MostrarPowerCard* methods take an image name, slot and category, load the sprite from Resources
 * and fill the matching card object. PlayCard copies the chosen first-row randori card's image and
 * stat texts, may lower the judoca's card stats, and calls ShowCardRPC on all clients. ShowCardRPC
 * fills CardPlay01 or CardPlay02 depending on whose card it is, and GetPowerCard reads those texts
 * back as integers.
 */
using Photon.Pun;
using UnityEngine;
using TMPro;
using System.Linq;
using Photon.Realtime;
using Newtonsoft.Json;
using UnityEngine.UI;

/// <summary>
/// Derives from MonoBehaviourPunCallbacks, which supplies the photonView that PlayCard uses to send
/// ShowCardRPC.
/// </summary>
public class PowerCardManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Board-view card objects for slots 0, 1 and 2, picked by pwcId in MostrarPowerCard.
    /// </summary>
    [SerializeField] GameObject PowerCard01;
    [SerializeField] GameObject PowerCard02;
    [SerializeField] GameObject PowerCard03;

    /// <summary>
    /// First randori row; PlayCard also reads the played card's image and texts from these objects.
    /// </summary>
    [SerializeField] GameObject PowerCard0101Randori;
    [SerializeField] GameObject PowerCard0102Randori;
    [SerializeField] GameObject PowerCard0103Randori;

    /// <summary>
    /// Second randori row; its stat texts are only ever written as "000".
    /// </summary>
    [SerializeField] GameObject PowerCard0201Randori;
    [SerializeField] GameObject PowerCard0202Randori;
    [SerializeField] GameObject PowerCard0203Randori;

    /// <summary>
    /// Play slots that ShowCardRPC fills and GetPowerCard reads back.
    /// </summary>
    [SerializeField] public GameObject CardPlay01;
    [SerializeField] public GameObject CardPlay02;

    /// <summary>
    /// Single shared instance set in Awake, through which other components reach this manager.
    /// </summary>
    public static PowerCardManager Instancia { get; private set; }

    /// <summary>
    /// Play-slot positions captured in Start so SetPosOriginal can move the slots back.
    /// </summary>
    Vector3 CardPlay01Pos;

    Vector3 CardPlay02Pos;

    /// <summary>
    /// The first instance to wake keeps Instancia, and any later copy destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instancia = this;
        }
    }

    /// <summary>
    /// Runs after Awake, so the positions saved here are the scene layout. SetPosOriginal called
    /// before Start would move both slots to the zero vector.
    /// </summary>
    private void Start()
    {
        CardPlay01Pos = CardPlay01.transform.position;
        CardPlay02Pos = CardPlay02.transform.position;
    }

    /// <summary>
    /// Loads the judoca's cards on demand when the list is empty. PowerCardsAtivos must hold at
    /// least three valid indexes into JogPowerCards; for example, {4,0,7} puts cards 4, 0 and 7
    /// into slots 0, 1 and 2.
    /// </summary>
    public void MostrarAtivos(int idJogador = 0)
    {
        Judoca judoca = GameManager.Instancia.GetJudoca(idJogador);

        if (judoca.JogPowerCards.Count() == 0)
            judoca.CarregarPowerCard();

        for (int i = 0; i <= 2; i++)
        {
            PowerCard(judoca.JogPowerCards[judoca.PowerCardsAtivos[i]].ImgNom, i);
        }
    }

    /// <summary>
    /// Forwards to GameBoard.CarregarImagem with the board tag and false as the last argument.
    /// </summary>
    public void PowerCard(string imgNom, int pwcId)
    {
        GameBoard.Instancia.CarregarImagem(imgNom, pwcId, "CARDIMGNOM", false);

    }

    /// <summary>
    /// Stats come from the judoca that GetJudoca() returns with no argument, using the active card
    /// at slot pwcId.
    /// </summary>
    public void MostrarPowerCard(string imgStr, int pwcId, int catIdf)
    {
        Judoca judoca = GameManager.Instancia.GetJudoca();
        GameBoard.PowerCard powerCard = judoca.JogPowerCards[judoca.PowerCardsAtivos[pwcId]];

        string dir = "";

        // Maps the category to a Resources folder: 2 is Gokyo, 3 is Katamewaza, 4 is Diversos, and
        // any other value is Fundamentos. For example, catIdf 3 and imgStr "x" give
        // "Katamewaza/x".
        switch (catIdf)
        {
            case 2:
                dir = "Gokyo";
                break;
            case 3:
                dir = "Katamewaza";
                break;
            case 4:
                dir = "Diversos";
                break;
            default:
                dir = "Fundamentos";
                break;
        }

        dir = dir + "/" + imgStr;

        // A null or empty name replaces the whole path, whatever the category.
        if (string.IsNullOrEmpty(imgStr))
            dir = "Fundamentos/nenhuma";

        // Expects a sprite at that path; a null load result makes the .texture access throw.
        Texture2D texture = Resources.Load<Sprite>(dir).texture;

        // Only pwcId 0 to 2 update a card. Stats are padded to three digits, so 7 shows as "007",
        // while 1234 stays "1234".
        if (pwcId == 0)
        {
            PowerCard01.transform.Find("Panel").Find("ImgTecnicaCP01").GetComponent<RawImage>().texture = texture;
            PowerCard01.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
            PowerCard01.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
            PowerCard01.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
        }

        if (pwcId == 1)
        {
            PowerCard02.transform.Find("Panel").Find("ImgTecnicaCP02").GetComponent<RawImage>().texture = texture;
            PowerCard02.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
            PowerCard02.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
            PowerCard02.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
        }

        if (pwcId == 2)
        {
            PowerCard03.transform.Find("Panel").Find("ImgTecnicaCP03").GetComponent<RawImage>().texture = texture;
            PowerCard03.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
            PowerCard03.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
            PowerCard03.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
        }

    }

    /// <summary>
    /// Puts both play slots back at the positions captured in Start.
    /// </summary>
    public void SetPosOriginal()
    {
        CardPlay01.transform.position = CardPlay01Pos;
        CardPlay02.transform.position = CardPlay02Pos;
    }

    /// <summary>
    /// other is false only when the local player's ID matches one of the two original adversaries,
    /// and CarregarImagem receives that flag. The cardsAtivos argument, when given, replaces the
    /// judoca's own active indexes.
    /// </summary>
    public void MostrarAtivosRandori01(int[] cardsAtivos = null)
    {

        int PlayerId = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        bool other = true;
        if (PlayerId == RandoriCard.Instancia.Adversario01Ori || PlayerId == RandoriCard.Instancia.Adversario02Ori)
            other = false;


        Judoca judoca = GameManager.Instancia.GetJudoca();

        if (cardsAtivos is null)
            cardsAtivos = judoca.PowerCardsAtivos;

        for (int i = 0; i <= 2; i++)
        {
            GameBoard.Instancia.CarregarImagem(judoca.JogPowerCards[cardsAtivos[i]].ImgNom, i, "CARDIMGNOMRANDORI01", other);
        }

        // Turns on the highlight of the selected card only for an adversary. This method never
        // turns highlights off.
        if(!other)
        {
            if (judoca.SelPowerCard == 0)
                PowerCard0101Randori.transform.Find("imgSel").gameObject.SetActive(true);
            if (judoca.SelPowerCard == 1)
                PowerCard0102Randori.transform.Find("imgSel").gameObject.SetActive(true);
            if (judoca.SelPowerCard == 2)
                PowerCard0103Randori.transform.Find("imgSel").gameObject.SetActive(true);
        }


    }

    /// <summary>
    /// Always sets the image, but writes stats only when other is false, so in the other case the
    /// card keeps its previous texts.
    /// </summary>
    public void MostrarPowerCardRandori01(string imgStr, int pwcId, bool other, int catIdf)
    {
        Judoca judoca = GameManager.Instancia.GetJudoca();
        GameBoard.PowerCard powerCard = judoca.JogPowerCards[judoca.PowerCardsAtivos[pwcId]];

        string dir = "";

        switch (catIdf)
        {
            case 2:
                dir = "Gokyo";
                break;
            case 3:
                dir = "Katamewaza";
                break;
            case 4:
                dir = "Diversos";
                break;
            default:
                dir = "Fundamentos";
                break;
        }

        dir = dir + "/" + imgStr;

        if (string.IsNullOrEmpty(imgStr))
            dir = "Fundamentos/nenhuma";

        Texture2D texture = Resources.Load<Sprite>(dir).texture;

        if (pwcId == 0)
        {
            PowerCard0101Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0101Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
                PowerCard0101Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
                PowerCard0101Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
            }
        }

        if (pwcId == 1)
        {
            PowerCard0102Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0102Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
                PowerCard0102Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
                PowerCard0102Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
            }
        }

        if (pwcId == 2)
        {
            PowerCard0103Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0103Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = powerCard.Ataque.ToString().PadLeft(3, '0');
                PowerCard0103Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = powerCard.Defesa.ToString().PadLeft(3, '0');
                PowerCard0103Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = powerCard.ContraAtaque.ToString().PadLeft(3, '0');
            }
        }

    }

    /// <summary>
    /// Here other is false only for Adversario02Ori. In solo randori the cards shown belong to
    /// Adversario01Ori's judoca; otherwise they belong to judoca 0.
    /// </summary>
    public void MostrarAtivosRandori02(int[] cardsAtivos = null)
    {
        int PlayerId = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        bool other = true;
        if (PlayerId == RandoriCard.Instancia.Adversario02Ori)
            other = false;


        Judoca judoca;

        //Randori Solo 
        if (GameManager.Instancia.isRandoriSolo)
            judoca = GameManager.Instancia.GetJudoca(RandoriCard.Instancia.Adversario01Ori);
        else
            judoca = GameManager.Instancia.GetJudoca(0);

        if (cardsAtivos is null)
            cardsAtivos = judoca.PowerCardsAtivos;

        for (int i = 0; i <= 2; i++)
        {
            GameBoard.Instancia.CarregarImagem(judoca.JogPowerCards[cardsAtivos[i]].ImgNom, i, "CARDIMGNOMRANDORI02", other);
        }
        
    }

    /// <summary>
    /// Needs no judoca because, when other is false, the stat texts are fixed at "000" rather than
    /// taken from a card.
    /// </summary>
    public void MostrarPowerCardRandori02(string imgStr, int pwcId, bool other, int catIdf)
    {
        string dir = "";

        switch (catIdf)
        {
            case 2:
                dir = "Gokyo";
                break;
            case 3:
                dir = "Katamewaza";
                break;
            case 4:
                dir = "Diversos";
                break;
            default:
                dir = "Fundamentos";
                break;
        }

        dir = dir + "/" + imgStr;

        if (string.IsNullOrEmpty(imgStr))
            dir = "Fundamentos/nenhuma";

        Texture2D texture = Resources.Load<Sprite>(dir).texture;

        if (pwcId == 0)
        {
            PowerCard0201Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0201Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0201Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0201Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = "000";
            }
        }

        if (pwcId == 1)
        {
            PowerCard0202Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0202Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0202Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0202Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = "000";
            }
        }

        if (pwcId == 2)
        {
            PowerCard0203Randori.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = texture;
            if (!other)
            {
                PowerCard0203Randori.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0203Randori.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = "000";
                PowerCard0203Randori.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = "000";
            }
        }
    }

    /// <summary>
    /// A positive SelPowerCard marks solo randori: it chooses the card directly and replaces the
    /// player ID with 90 for the extra-power checks below. With 0, the judoca's own SelPowerCard
    /// decides, and any index above 2 falls back to the third card.
    /// </summary>
    public void PlayCard(int judocaId, int SelPowerCard = 0)
    {
        int PlayerId = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (SelPowerCard > 0) // randori solo
            PlayerId = 90;

        Judoca judoca = GameManager.Instancia.GetJudoca();
        GameObject PowerCard;

        int SelectCard = SelPowerCard;
        if (SelPowerCard == 0)
            SelectCard = judoca.SelPowerCard;

        if (SelectCard == 0)
            PowerCard = PowerCard0101Randori;
        else if (SelectCard == 1)
            PowerCard = PowerCard0102Randori;
        else if (SelectCard == 2)
            PowerCard = PowerCard0103Randori;
        else
            PowerCard = PowerCard0103Randori;

        // The image is re-encoded as PNG, which needs a readable texture, and Json.NET serializes
        // the byte array as a base64 string. The texts are JSON-serialized too, and ShowCardRPC
        // decodes them with DeserializeObject<string>.
        string texture = JsonConvert.SerializeObject(((Texture2D)PowerCard.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture).EncodeToPNG());
        string txt01 = JsonConvert.SerializeObject(PowerCard.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text);
        string txt02 = JsonConvert.SerializeObject(PowerCard.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text);
        string txt03 = JsonConvert.SerializeObject(PowerCard.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text);

        // Outside solo play, the local first play slot is shown before the RPC arrives.
        if (SelPowerCard == 0)
            CardPlay01.SetActive(true);

        //Verifica se será power extra
        int ExtraPoint = 0;
        if (PlayerId == RandoriCard.Instancia.Adversario01Ori)
            ExtraPoint = 2;

        if (PlayerId == RandoriCard.Instancia.Adversario02Ori)
            ExtraPoint = 1;

        //se for power extra, dar desconto

        if (ExtraPoint > 0)
        {
            // Uses the judoca's SelPowerCard, not SelectCard. The texts were copied above, so the
            // RPC carries the values from before this reduction.
            GameBoard.PowerCard powerCard = judoca.JogPowerCards[judoca.PowerCardsAtivos[judoca.SelPowerCard]];
            // Integer Random.Range excludes its maximum, so Range(1,5) gives 1 to 4 and Range(3,6)
            // gives 3 to 5. GetJogou picks which stats take the larger cut.
            if (RandoriCard.Instancia.GetJogou(ExtraPoint))
            {
                powerCard.Ataque -= Random.Range(1, 5);
                powerCard.Defesa -= Random.Range(3, 6);
                powerCard.ContraAtaque -= Random.Range(3, 6);
            }
            else
            {
                powerCard.Ataque -= Random.Range(3, 6);
                powerCard.Defesa -= Random.Range(1, 5);
                powerCard.ContraAtaque -= Random.Range(1, 5);
            }

            // Each stat has a floor of 5; for example, Ataque 8 reduced by 5 becomes 3 and is
            // raised to 5.
            if (powerCard.Ataque < 5)
                powerCard.Ataque = 5;

            if (powerCard.Defesa < 5)
                powerCard.Defesa = 5;

            if (powerCard.ContraAtaque < 5)
                powerCard.ContraAtaque = 5;


        }


        // RpcTarget.All includes the sender, so the local client also runs ShowCardRPC.
        photonView.RPC("ShowCardRPC", RpcTarget.All, judocaId,
                                        texture,
                                        txt01,
                                        txt02,
                                        txt03);
    }

    /// <summary>
    /// Runs on every client, and each routes the card relative to its own player ID.
    /// </summary>
    [PunRPC]
    void ShowCardRPC(int judocaId, string texture, string txt01, string txt02, string txt03)
    {

        int PlayerId = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        byte[] textureObj;
        Texture2D tex;

        // After a winner is set, the sent image is ignored and a fixed sprite with zero texts is
        // shown instead.
        if (RandoriCard.Instancia.vencedorOk > 0)
        {
            tex = Resources.Load<Sprite>("Images/rei").texture;
            txt01 = "000";
            txt02 = "000";
            txt03 = "000";

        }
        else
        {
            textureObj = JsonConvert.DeserializeObject<byte[]>(texture);
            // The 1x1 texture is only a starting point, because LoadImage resizes it to the
            // decoded PNG.
            tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            tex.LoadImage(textureObj);
            tex.Apply();
        }

        // CardPlay01 shows the local player's own card, or Adversario01Ori's card for a
        // non-adversary. CardPlay02 shows Adversario02Ori's card for a non-adversary, or the
        // opponent's card for an adversary.
        bool JudoMeu = (judocaId == PlayerId);
        bool Judo01 = (judocaId == RandoriCard.Instancia.Adversario01Ori);
        bool Judo02 = (judocaId == RandoriCard.Instancia.Adversario02Ori);
        bool SouAdversario = (PlayerId == RandoriCard.Instancia.Adversario01Ori) || (PlayerId == RandoriCard.Instancia.Adversario02Ori);


        if ((Judo01 && !SouAdversario) || JudoMeu)
        {
            CardPlay01.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = tex;
            CardPlay01.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt01);
            CardPlay01.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt02);
            CardPlay01.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt03);
            CardPlay01.SetActive(true);
        }
        // && binds tighter than ||. For example, when the local player is Adversario01Ori and
        // judocaId is Adversario02Ori, JudoMeu is false and SouAdversario is true, so the card
        // goes to CardPlay02.
        if (Judo02 && !SouAdversario || SouAdversario && !JudoMeu)
        {
            CardPlay02.transform.Find("Panel").Find("ImgTecnica").GetComponent<RawImage>().texture = tex;
            CardPlay02.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt01);
            CardPlay02.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt02);
            CardPlay02.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text = JsonConvert.DeserializeObject<string>(txt03);
            CardPlay02.SetActive(true);
        }


    }

    /// <summary>
    /// judoca 1 reads CardPlay01 and any other value reads CardPlay02. The -1 defaults are always
    /// overwritten or an exception is thrown.
    /// </summary>
    public int[] GetPowerCard(int judoca, int pwcId)
    {
        int[] powercard = new int[] { -1, -1, -1 };
        GameObject PowerCard;

        if (judoca == 1)
            PowerCard = CardPlay01;
        else
            PowerCard = CardPlay02;

        // Convert.ToInt32 turns "007" into 7 and throws a FormatException on non-numeric text.
        powercard[0] = System.Convert.ToInt32(PowerCard.transform.Find("Power01").GetComponent<TextMeshProUGUI>().text);
        powercard[1] = System.Convert.ToInt32(PowerCard.transform.Find("Power02").GetComponent<TextMeshProUGUI>().text);
        powercard[2] = System.Convert.ToInt32(PowerCard.transform.Find("Power03").GetComponent<TextMeshProUGUI>().text);

        return powercard;
    }




}
