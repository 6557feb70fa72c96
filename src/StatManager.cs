/*
 * Collects per-turn match records on every client in the room and posts them to a web API, along
 * with match creation, score snapshots and the end time. A record is filled through the setters on
 * statDet, sent to all clients by AddDet through an RPC, and buffered in listaStatDet until
 * SaveDet posts the whole list as JSON. Replies to CreateGame and EndGame are read as the match
 * id, which SetIdfRPC shares with every client. Start must run before any setter or AddDet call,
 * because it creates statDet and the list.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Photon.Pun;
using Newtonsoft.Json;
using System;

public class StatManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// A second StatManager destroys its own GameObject, so Instancia keeps pointing at the first
    /// one.
    /// </summary>
    private void Awake()
    {
        if ((Instancia != null) && (Instancia != this))
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instancia = this;
            _gbIdf = 0;
            _gbdados = "";
        }
    }

    /// <summary>
    /// Match id returned by the API. It is 0 until a CREATEUPDATE post succeeds or SetIdfRPC
    /// arrives, and InicializaDet and AddDet copy it into each record.
    /// </summary>
    public int _gbIdf { get; set; }
    private string _gbdados{ get; set; }

    public static StatManager Instancia { get; private set; }

    [Serializable]
    public class GameStat
    {  
        public int GbIdf { get; set; }
        public DateTime GbDataInicio { get; set; }
        public string GbJudoca { get; set; }
        public string GbAvatar { get; set; }
        public string GbTatame {get;set;}
        public string GbCategoria { get; set; }
        public DateTime GbDataFim { get; set; }
        public string GbUsuarios { get; set; }
        public string GbArea { get; set; }
        public string GbDados { get; set; } //placares
    }

    [System.Serializable]
    public class GameDados
    {
        public string jogplacar01 { get; set; }
        public string jogplacar02 { get; set; }
        public string jogplacar03 { get; set; }
        public string jogplacar04 { get; set; }
        public int jogadorAtual { get; set; }
        public DateTime data { get; set; }            
    }

    /// <summary>
    /// GbJson = Nome dos eventos e/ou msgs envidas durante o combate
    /// </summary>
    [Serializable]
    public class GameStatDet
    {        
        public int GbIdf { get; set; }
        public int GbSeq { get; set; }
        public string GbJudoca { get; set; }
        public string GbCategoria { get; set; }
        public string GbClasse { get; set; }
        public int GbCardIdf { get; set; }
        public string GbPonto { get; set; }
        public string GbRandori { get; set; }
        public int GbDado { get; set; }
        public int GbTempoResp { get; set; }
        public string GbTatame { get; set; }
        public DateTime GbDataInc { get; set; }
        public string GbVenceuRandori { get; set; }
        public string GbPlacarRandori { get; set; }
        public string GbJson{ get; set; }
    }

    /// <summary>
    /// Record for the current turn, replaced by a blank one on every client each time AddDetRPC
    /// runs.
    /// </summary>
    public GameStatDet statDet { get; set; }
    public List<GameStatDet> listaStatDet { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        NewDet();
        listaStatDet = new List<GameStatDet>();
    }

    /// <summary>
    /// Uses empty strings and zeros so that serialization sends no nulls; GbDataInc takes the local
    /// time when the record is created, not when it is sent.
    /// </summary>
    private void NewDet()
    {
        statDet = new GameStatDet();
        statDet.GbIdf = 0;
        statDet.GbSeq = 0;
        statDet.GbJudoca = "";
        statDet.GbCategoria = "";
        statDet.GbClasse = "";
        statDet.GbCardIdf = 0;
        statDet.GbPonto = "";
        statDet.GbRandori = "";
        statDet.GbDado = 0;
        statDet.GbTempoResp = 0;
        statDet.GbTatame = "";
        statDet.GbDataInc = DateTime.Now;
        statDet.GbVenceuRandori = "";
        statDet.GbPlacarRandori = "";
        statDet.GbJson = "";
    }

    /// <summary>
    /// Takes the match id and the name from GameManager index 0 and clears the other fields, but
    /// leaves GbJson and GbDataInc as they are.
    /// </summary>
    public void InicializaDet()
    {
        statDet.GbIdf = _gbIdf;
        statDet.GbSeq = 0;
        statDet.GbJudoca = GameManager.Instancia.GetNome(0);
        statDet.GbCategoria = "";
        statDet.GbClasse = "";
        statDet.GbCardIdf = 0;
        statDet.GbPonto = "";
        statDet.GbRandori = "";
        statDet.GbDado = 0;
        statDet.GbTempoResp = 0;
        statDet.GbTatame = "";
        statDet.GbVenceuRandori = "";
        statDet.GbPlacarRandori = "";
    }

    public void SetDado(int valor)
    { statDet.GbDado = valor; }

    public void SetTatame(string tatameFinal)
    { statDet.GbTatame = tatameFinal;}

    public void SetStatCard(int idf, string categoria, string classeAux)
    {
        statDet.GbCardIdf = idf;
        statDet.GbCategoria = categoria;
        statDet.GbClasse = classeAux;
    }

    public void SetTempoResp(int sec)
    {
        statDet.GbTempoResp = sec;
    }

    /// <summary>
    /// For example, ponto "W", mudoufaixa true and faixa 3 give "W-F3"; with mudoufaixa false the
    /// value stays "W".
    /// </summary>
    public void SetPonto(string ponto, bool mudoufaixa, int faixa)
    {
        statDet.GbPonto = ponto + (mudoufaixa ? "-F"+faixa.ToString() : "");
    }

    public void SetRandori(string placar01, string placar02, string Adversario02, string venceu)
    {
        statDet.GbRandori = Adversario02;
        // For example, placar01 "2" and placar02 "1" give "2 x 1".
        statDet.GbPlacarRandori = placar01 +" x "+placar02;
        statDet.GbVenceuRandori = venceu;
    }

    public void AddDet(bool fim, string detalhe = "")
    {
        statDet.GbIdf = _gbIdf;
        // A non-empty detalhe turns the record into a message entry whose GbJson holds the text.
        if (!string.IsNullOrEmpty(detalhe))
        {
            statDet.GbTatame = "mensagem";
            statDet.GbJson = detalhe;
        }

        var statDetStr = JsonConvert.SerializeObject(statDet);
        // RpcTarget.All includes the sender, so every client appends the same record.
        photonView.RPC("AddDetRPC", RpcTarget.All, statDetStr, fim);
    }

    /// <summary>
    /// Saves once the buffer holds as many records as QdeJogadores reports, or at once when fim is
    /// set; with 3 players, for example, the third record triggers a save. NewDet runs after
    /// SaveDet because SaveDet reads statDet.
    /// </summary>
    [PunRPC]
    private void AddDetRPC(string statDetStr, bool fim)
    {
        var det = JsonConvert.DeserializeObject<GameStatDet>(statDetStr);
        listaStatDet.Add(det);
        if ((listaStatDet.Count >= GestorDeRede.Instancia.QdeJogadores()) || fim)
        {
            SaveDet();
        }
        NewDet();
    }

    /// <summary>
    /// Every client clears its buffer, but only the client for which DonoDaSala returns true posts.
    /// The single fields come from the local statDet, and GbJson carries the serialized list.
    /// </summary>
    public void SaveDet()
    {
        var lista = JsonConvert.SerializeObject(listaStatDet);
        listaStatDet.Clear();

        if (GestorDeRede.Instancia.DonoDaSala())
        {
            WWWForm form = new WWWForm();
            form.AddField("GbIdf", _gbIdf);
            form.AddField("GbJudoca", statDet.GbJudoca);
            form.AddField("GbCategoria", statDet.GbCategoria);
            form.AddField("GbClasse", statDet.GbClasse);
            form.AddField("GbCardIdf", statDet.GbCardIdf);
            form.AddField("GbPonto", statDet.GbPonto);
            form.AddField("GbRandori", statDet.GbRandori);
            form.AddField("GbDado", statDet.GbDado);
            form.AddField("GbTempoResp", statDet.GbTempoResp);
            form.AddField("GbTatame", statDet.GbTatame);
            form.AddField("GbVenceuRandori", statDet.GbVenceuRandori);
            form.AddField("GbPlacarRandori", statDet.GbPlacarRandori);
            form.AddField("GbJson", lista);

            StartCoroutine(Post("/api/gamestatdet/create", 1, form, "SAVEDET", 0));
        }
    }

    /// <summary>
    /// With update true, the known GbIdf goes to updateavatar instead of creating a match; both
    /// replies are read as the match id.
    /// </summary>
    public void CreateGame(bool update=false)
    {
        var gb_judoca = "[";
        var gb_avatar = "[";
        int qdeJogadores = PhotonNetwork.PlayerList.Length;
        // i is 1-based for GetAvatar and offset by one for PlayerList. The last entry gets no
        // comma, so two players give ["A","B"]. Nicknames pass through JsonConvert, while avatar
        // strings are wrapped in quotes as they are.
        for (int i = 1; i <= qdeJogadores; i++)
        {
            string ch = (i == qdeJogadores ? "" : ",");
            gb_judoca = gb_judoca + JsonConvert.SerializeObject(PhotonNetwork.PlayerList[i - 1].NickName) + ch;
            gb_avatar = gb_avatar + "\"" + GestorDeRede.Instancia.GetAvatar(i, false) + "\"" + ch;
        }

        gb_judoca = gb_judoca + "]";
        gb_avatar = gb_avatar + "]";

        var gb_tatame = JsonConvert.SerializeObject(GameBoard.Instancia.Tatame);
        var gb_categoria = JsonConvert.SerializeObject(GameBoard.Instancia.CategoriaTatame);
                
        WWWForm form = new WWWForm();
        form.AddField("GbJudoca", gb_judoca);
        form.AddField("GbAvatar", gb_avatar);
        form.AddField("GbTatame", "");
        form.AddField("GbCategoria", gb_categoria);
        form.AddField("GbUsuarios", "");
        form.AddField("GbArea", GestorDeRede.Instancia.GetNomeSala());

        if(update)
        {
            form.AddField("GbIdf", _gbIdf);
            StartCoroutine(Post("/api/gamestat/updateavatar", 1, form, "CREATEUPDATE", 0));
        }
        else
            StartCoroutine(Post("/api/gamestat/create", 1, form, "CREATEUPDATE", 0));
    }

    /// <summary>
    /// Each score string joins Faixa, Ippon, Wazari and Shido with no separators, then "-" and the
    /// board value at the judoca's position; 2, 0, 1, 0 gives "2010-" followed by that value.
    /// </summary>
    public void DataGame()
    {
        var dados = new GameDados();
        var judoca = GameManager.Instancia.GetJudoca(1);
        dados.jogplacar01 = judoca.Faixa.ToString() + judoca.Ippon.ToString() + judoca.Wazari.ToString() + judoca.Shido.ToString() + "-"+GameBoard.Instancia.GetTatame(judoca.PosLin, judoca.PosCol);
        judoca = GameManager.Instancia.GetJudoca(2);
        dados.jogplacar02 = judoca.Faixa.ToString() + judoca.Ippon.ToString() + judoca.Wazari.ToString() + judoca.Shido.ToString() + "-" + GameBoard.Instancia.GetTatame(judoca.PosLin, judoca.PosCol);
        judoca = GameManager.Instancia.GetJudoca(3);
        dados.jogplacar03 = judoca.Faixa.ToString() + judoca.Ippon.ToString() + judoca.Wazari.ToString() + judoca.Shido.ToString() + "-" + GameBoard.Instancia.GetTatame(judoca.PosLin, judoca.PosCol);
        judoca = GameManager.Instancia.GetJudoca(4);
        dados.jogplacar04 = judoca.Faixa.ToString() + judoca.Ippon.ToString() + judoca.Wazari.ToString() + judoca.Shido.ToString() + "-" + GameBoard.Instancia.GetTatame(judoca.PosLin, judoca.PosCol);
        dados.jogadorAtual = GameManager.Instancia.jogadorAtual;
        dados.data = DateTime.Now;
        _gbdados = JsonConvert.SerializeObject(dados);

        WWWForm form = new WWWForm();
        form.AddField("GbIdf", _gbIdf);
        form.AddField("GbDados", _gbdados);
        StartCoroutine(Post("/api/gamestat/updatedados", 1, form, "DADOS", 0));
    }

    /// <summary>
    /// fim forces every client to save its buffer. The end-time reply goes through CREATEUPDATE, so
    /// its value is broadcast again as the match id.
    /// </summary>
    public void EndGame()
    {
        AddDet(true);

        WWWForm form = new WWWForm();
        form.AddField("GbIdf", _gbIdf);
        StartCoroutine(Post("/api/gamestat/updatedatafim", 1, form, "CREATEUPDATE", 0));
    }

    /// <summary>
    /// Sends only while SaveData is true. On an error result nothing is read and _gbIdf keeps its
    /// value. On success, only CREATEUPDATE stores and broadcasts the parsed int, and the ToUpper
    /// comparison ignores the case of controle.
    /// </summary>
    IEnumerator Post(string servico, int actorNumber, WWWForm dados, string controle, int param = 0)
    {
        string urlWeb = "https://stats-api.example";
        if (GestorDeRede.Instancia.SaveData)
        {
            using UnityWebRequest webRequest = UnityWebRequest.Post(urlWeb + servico, dados);
            // Yields until the response arrives, so the game loop keeps running in the meantime.
            yield return webRequest.SendWebRequest();
            switch (webRequest.result)
            {
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.DataProcessingError:
                case UnityWebRequest.Result.ProtocolError:
                    break;
                case UnityWebRequest.Result.Success:
                    if (controle.ToUpper() == "CREATEUPDATE")
                    {
                        _gbIdf = JsonConvert.DeserializeObject<int>(webRequest.downloadHandler.text);
                        photonView.RPC("SetIdfRPC", RpcTarget.All, _gbIdf);
                    }
                    if (controle.ToUpper() == "DADOS")    //NÃO TRATA NADA. (SÓ INDICA QUE O ACESSO FOI FEITO)
                    {
                        var msg = JsonConvert.DeserializeObject<int>(webRequest.downloadHandler.text);
                    }
                    if (controle.ToUpper() == "SAVEDET")    //NÃO TRATA NADA. (SÓ INDICA QUE O ACESSO FOI FEITO)
                    {
                        var msg = JsonConvert.DeserializeObject<int>(webRequest.downloadHandler.text);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Gives every client the same id, so records built anywhere carry the same GbIdf.
    /// </summary>
    [PunRPC]
    private void SetIdfRPC(int gbIdf)
    {
        _gbIdf = gbIdf;
    }
}
