/*
 * Runs the question card shown during a match and keeps it in step on every client in the Photon
 * room. SetSelCard picks a card locally from GameBoard's list and broadcasts its id, category and
 * class text by RPC. Each client then fills the labels, records the stat and asks GameBoard to
 * load the card. SetCardDesafio and then SetText or SetImage fill in the question and the four
 * answers. SetCard opens or closes the card for everyone, and SetPointResultado shows the point
 * panel with a result image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class CardManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Shared instance that other scripts use. Awake assigns it and destroys the GameObject of any
    /// later duplicate.
    /// </summary>
    public static CardManager Instancia { get; private set; }

    [SerializeField]
    private GameObject Card;

    [SerializeField]
    private Text TxtCategoria;

    [SerializeField]
    private Text TxtClasse;

    //CARD COM IMAGEM
    [SerializeField]
    private GameObject ComImagem;

    [SerializeField]
    private RawImage DesafioImagem;

    [SerializeField]
    private Text TxtPerguntaCom;

    //CARD SEM IMAGEM
    [SerializeField]
    private GameObject SemImagem;

    [SerializeField]
    private Text TxtPerguntaSem;

    //CARDRESPOSTA
    [SerializeField]
    private GameObject CardResposta;

    [SerializeField]
    private GameObject Resposta01;
    [SerializeField]
    private GameObject Resposta02;
    [SerializeField]
    private GameObject Resposta03;
    [SerializeField]
    private GameObject Resposta04;

    //POINTPANEL
    [SerializeField]
    private GameObject PointPanel;
    [SerializeField]
    private GameObject PointImage;

    /// <summary>
    /// Fallback texture for an answer image when no image name is given or the sprite cannot be
    /// loaded.
    /// </summary>
    [SerializeField]
    private Texture2D ImagemDefault;

    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instancia = this;
    }

    /// <summary>
    /// An ator of 0 means the local player acts, so outros stays false and no client opens the
    /// answer panel. Any other value is sent with outros true, and only the client whose ID matches
    /// opens it. For example, SetCard(true, 3) shows the card everywhere but the answers only on
    /// the client with ID 3.
    /// </summary>
    public void SetCard(bool parm, int ator)
    {
        bool outros = false;
        if (ator == 0)
        {
            ator = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        }
        else
        {
            outros = true;
        }
        this.photonView.RPC("SetCardRPC", RpcTarget.All, parm, ator, outros);
    }

    [PunRPC]
    void SetCardRPC(bool parm, int ator, bool outros)
    {
        // The ID is read from the receiving client's own properties, so the same RPC gives a
        // different result on each client.
        int juador1Id = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];

        if (!parm)
        {
            // Closing hides both the card and the answer panel and resets the answer slots, so the
            // next card starts blank.
            Card.SetActive(false);
            CardResposta.SetActive(false);
            ZerarCardReposta();
        }
        else
        {
            Card.SetActive(true);
            // Both operands are evaluated with the non-short-circuit &, and both must be true.
            if (ator == juador1Id & outros)
            {
                CardResposta.SetActive(true);
            }
        }
    }

    // SELECIONAR A CARTA
    public void SetSelCard(string categoria, int classe)
    {
        // Get CardIDF
        int cardIdf = 0;
        int catidf = GameBoard.Instancia.GetCategoriaIdf(categoria);
        // The surprise category is replaced by the category rolled on the die. For example, a roll
        // of 4 reads dadoCat[3].
        if (catidf == GameBoard.Instancia.catSurpresa)
        {
            catidf = Convert.ToInt32(GameBoard.Instancia.dadoCat[GameBoard.Instancia.GetNumDado()-1]);
        }
        List<GameBoard.GameCards> gameCards = GameBoard.Instancia.GetListCards();
        // These three categories always use class 4, whatever class was passed in.
        if(catidf == GameBoard.Instancia.catMaita || catidf == GameBoard.Instancia.catKihon || catidf == GameBoard.Instancia.catSorteReves)
        {
            classe = 4;
        }
        // Picks the first card of this category and class whose Selecionado flag is still "N".
        int GameCardIndex = gameCards.FindIndex(x => x.CatIdf == catidf && x.ClasIdf == classe && x.Selecionado == "N");
        // When every matching card has been used, GameBoard's selection is reset and the list is
        // searched again.
        if (GameCardIndex == -1)
        {
            GameBoard.Instancia.SetZerarCards();
            GameCardIndex = gameCards.FindIndex(x => x.CatIdf == catidf && x.ClasIdf == classe && x.Selecionado == "N");
        }

        string classeAux;

        // If the index is still -1, the lookup throws and the message panel shows the index and
        // error. cardIdf then stays 0, and that 0 is still broadcast below.
        try
        {
            cardIdf = gameCards[GameCardIndex].Idf;
        }
        catch (Exception e)
        {
            GameManager.Instancia.SetMsg(true, "Index: " + GameCardIndex + " ERR: " + e.Message, 0);
        }

        classeAux = GameBoard.Instancia.GetClasseDes(classe);

        // Selection happens only on the caller, and every client, the caller included, receives
        // the same id, category and class text.
        this.photonView.RPC("SetSelCardRPC", RpcTarget.All, cardIdf, categoria, classeAux);
    }

    [PunRPC]
    void SetSelCardRPC(int idf, string categoria, string classeAux)
    {
        TxtCategoria.text = categoria;
        TxtClasse.text = classeAux;
        StatManager.Instancia.SetStatCard(idf, categoria, classeAux);

        // Called directly rather than as an RPC, because this method already runs on each client.
        CarregarCardRPC(idf);
    }

    //Carregar card e respostas 
    void CarregarCardRPC(int cardIdf)
    {
        // loading data
        TxtPerguntaSem.text = "Carregando...";
        // Placeholder text in both layouts until SetCardDesafio writes the question into whichever
        // layout is used.
        TxtPerguntaCom.text = "Carregando...";

        GameBoard.Instancia.CarregarCard(cardIdf);
    }

    // Configurar pergunta do card
    public void SetCardDesafio(bool semImagem, Texture2D card, string pergunta)
    {
        // sem imagem
        if (semImagem)
        {
            // Exactly one of the two question layouts is left active: text only, or an image with
            // its caption.
            ComImagem.SetActive(false);
            SemImagem.SetActive(true);
            TxtPerguntaSem.text = pergunta;
        }
        else // com imagem
        {
            ComImagem.SetActive(true);
            SemImagem.SetActive(false);
            DesafioImagem.texture = card;
            TxtPerguntaCom.text = pergunta;
        }
    }

    /// <summary>
    /// Hides both question layouts and the point panel. It does not touch the card or answer panel
    /// that SetCard controls.
    /// </summary>
    public void SetCardDesafioOff()
    {
        ComImagem.SetActive(false);
        SemImagem.SetActive(false);
        PointPanel.SetActive(false);
    }

    /// <summary>
    /// Fills the four answer slots from GameBoard.GetRespostas, which must hold at least four
    /// entries in slot order. The Correto label and the text are set for each slot, and the text is
    /// shown or hidden by onoff. The image children are hidden afterwards in every case, so a slot
    /// never shows text and image together.
    /// </summary>
    public void SetText(bool onoff)
    {
        if (Resposta01 != null)
        {
            if (Resposta01.transform.Find("Text") != null)
            {
                // Index 0 to 3 map to Resposta01 to Resposta04 in this order, here and in
                // SetImage.
                List<GameBoard.RespCards> Respostas = GameBoard.Instancia.GetRespostas();

                Resposta01.transform.Find("Correto").GetComponent<Text>().text = Respostas[0].Correto;
                Resposta02.transform.Find("Correto").GetComponent<Text>().text = Respostas[1].Correto;
                Resposta03.transform.Find("Correto").GetComponent<Text>().text = Respostas[2].Correto;
                Resposta04.transform.Find("Correto").GetComponent<Text>().text = Respostas[3].Correto;
                Resposta01.transform.Find("Text").GetComponent<Text>().text = Respostas[0].RespostaTxt;
                Resposta02.transform.Find("Text").GetComponent<Text>().text = Respostas[1].RespostaTxt;
                Resposta03.transform.Find("Text").GetComponent<Text>().text = Respostas[2].RespostaTxt;
                Resposta04.transform.Find("Text").GetComponent<Text>().text = Respostas[3].RespostaTxt;
                Resposta01.transform.Find("Text").gameObject.SetActive(onoff);
                Resposta02.transform.Find("Text").gameObject.SetActive(onoff);
                Resposta03.transform.Find("Text").gameObject.SetActive(onoff);
                Resposta04.transform.Find("Text").gameObject.SetActive(onoff);
            }
        }

        Resposta01.transform.Find("Image").gameObject.SetActive(false);
        Resposta02.transform.Find("Image").gameObject.SetActive(false);
        Resposta03.transform.Find("Image").gameObject.SetActive(false);
        Resposta04.transform.Find("Image").gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of SetText for image answers: each slot's Correto label is set and its image is
    /// loaded through GetImageResposta. Then the text children are hidden.
    /// </summary>
    public void SetImage(bool onoff)
    {
        if (Resposta01 != null)
        {
            if (Resposta01.transform.Find("Image") != null)
            {                
                List<GameBoard.RespCards> Respostas = GameBoard.Instancia.GetRespostas();

                Resposta01.transform.Find("Correto").GetComponent<Text>().text = Respostas[0].Correto;
                Resposta02.transform.Find("Correto").GetComponent<Text>().text = Respostas[1].Correto;
                Resposta03.transform.Find("Correto").GetComponent<Text>().text = Respostas[2].Correto;
                Resposta04.transform.Find("Correto").GetComponent<Text>().text = Respostas[3].Correto;
                GetImageResposta(Respostas[0].ImgNom, Resposta01, Respostas[0].CatIdf);
                GetImageResposta(Respostas[1].ImgNom, Resposta02, Respostas[1].CatIdf);
                GetImageResposta(Respostas[2].ImgNom, Resposta03, Respostas[2].CatIdf);
                GetImageResposta(Respostas[3].ImgNom, Resposta04, Respostas[3].CatIdf);
                Resposta01.transform.Find("Image").gameObject.SetActive(onoff);
                Resposta02.transform.Find("Image").gameObject.SetActive(onoff);
                Resposta03.transform.Find("Image").gameObject.SetActive(onoff);
                Resposta04.transform.Find("Image").gameObject.SetActive(onoff);
            }
        }

        Resposta01.transform.Find("Text").gameObject.SetActive(false);
        Resposta02.transform.Find("Text").gameObject.SetActive(false);
        Resposta03.transform.Find("Text").gameObject.SetActive(false);
        Resposta04.transform.Find("Text").gameObject.SetActive(false);
    }

    /// <summary>
    /// Empty names make GetImageResposta assign ImagemDefault to each slot. The answer texts are
    /// then cleared.
    /// </summary>
    void ZerarCardReposta()
    {
        GetImageResposta("", Resposta01, 0);
        GetImageResposta("", Resposta02, 0);
        GetImageResposta("", Resposta03, 0);
        GetImageResposta("", Resposta04, 0);
        Resposta01.transform.Find("Text").GetComponent<Text>().text = "";
        Resposta02.transform.Find("Text").GetComponent<Text>().text = "";
        Resposta03.transform.Find("Text").GetComponent<Text>().text = "";
        Resposta04.transform.Find("Text").GetComponent<Text>().text = "";
    }

    // Pegar a image de acordo com a RESPOSTA correta
    void GetImageResposta(string imgNom, GameObject respostaObj, int catIdf = 0)
    {
        Texture2D imagem;

        if (!string.IsNullOrEmpty(imgNom))
        {
            string caminho = "";
            switch (catIdf)
            {
                case 1:
                    caminho = "Fundamentos";
                    break;
                case 2:
                    caminho = "Gokyo";
                    break;
                case 3:
                    caminho = "Katamewaza";
                    break;
                case 4:
                    caminho = "Diversos";
                    break;
                // Any other category, including 0, loads the image named "nenhuma" from the Images
                // folder instead of the given name.
                default:
                    caminho = "Images";
                    imgNom = "nenhuma";
                    break;
            }

            // Carregando a imagem
            try
            {
                caminho = caminho + "/" + imgNom.Trim();
                // Resources.Load returns null when nothing exists at that path, so reading
                // .texture throws, and the catch puts ImagemDefault in its place.
                imagem = Resources.Load<Sprite>(caminho).texture;
            }
            catch
            {
                imagem = ImagemDefault;
            }
        }
        else
        {
            imagem = ImagemDefault;
        }

        // SET TEXTURE
        RespostaSetTexture(imagem, respostaObj);
    }

    /// <summary>
    /// Each answer slot must have a child named "Image" with a RawImage component.
    /// </summary>
    void RespostaSetTexture(Texture2D imagem, GameObject respostaObj)
    {
        respostaObj.transform.Find("Image").GetComponent<RawImage>().texture = imagem;
    }

    /// <summary>
    /// Shows the result of a point. An empty image name falls back to "logo", and the sprite is
    /// loaded from Resources/Images.
    /// </summary>
    public void SetPointResultado(string image, int ator = 0)
    {
        // Trava do ponto 
        if (string.IsNullOrEmpty(image))
        {
            image = "logo";
        }
        if (ator == 0)
        {
            ator = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        }

        // Clears GameBoard's answering state before the panel opens.
        GameBoard.Instancia.SetRespondendo(false);
        if (image.Contains("FAIXA"))
        {
            // Every "FAIXA" in the name is removed. For example, "FAIXA2" loads "Images/2".
            image = image.Replace("FAIXA", "");
        }
        PointImage.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + image);
        // The Point component on the image is initialised before the panel is shown.
        PointImage.transform.GetComponent<Point>().InicializarPoint();
        PointPanel.SetActive(true);
    }
}
