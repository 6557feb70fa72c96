/*
 * Keeps one persistent object that loads game settings from a web service, connects to Photon,
 * fills the menu dropdowns and handles rooms, avatars and the start of a game. Start sends two
 * requests. One checks the version and, on a match, runs OK_Start. The other starts a chain in
 * which each successful reply sends the next request, from game config to area config to the
 * category list. A failed request ends its chain with no message, so the later fields stay null.
 * SetCategorias then applies per-area quantities and timers whenever a room is created or joined
 * or a game starts.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Photon.Pun;
using Photon.Realtime;
using Newtonsoft.Json;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GestorDeRede : MonoBehaviourPunCallbacks
{

    [SerializeField] Text _msg; //MsgTxt

	[SerializeField] Dropdown _dropdownAvatar; //To select Avatar playerMenu1
	[SerializeField] GameObject[] _jogadorEntrada; //Lista de jogadores PlayerMenu
	[SerializeField] Dropdown _dropdownSala; //To create room menu0
	[SerializeField] Dropdown _dropdownClasse; //Selecao de categoria

    [SerializeField] GameObject PanelMsg;
    [SerializeField] Text _txtCarregando;

    //========================
    //Atributos de configuracao
    //========================
    public int GameIdf { get; set; }
    public bool SaveData { get; set; }
    public int GameRodada { get; set; }
    public int[] SeqJogadores = new int[4];
    public int JogadorInicial { get; set; }
    public bool PrimeiraJogada { get; set; }
    public string Versao { get; set; }
    public float VolumeFundo { get; set; }
    public float VolumeEfeitos { get; set; }
    public bool SoundOn { get; set; }
    public bool EmAndamento { get; set; }
    /// <summary>
    /// Indexed by actor number minus one. Awake fills it with -1 to mean no avatar chosen yet.
    /// </summary>
    public int[] AvatarJogadores = new int[6];
    public GameConfig configuracao { get; set; }
    public ConfigArea confArea { get; set; }
    public class Configuracao
    {

        public int EmpIdf { get; set; }
        public int CfgIdf { get; set; }
        public string CfgVlrNum { get; set; }
        public string CfgVlrStr { get; set; }
    }
    public class GameConfig
    {
        public int maita { get; set; }
        public int kihon { get; set; }
        public int sortereves { get; set; }
        public string dadocat { get; set; }
    }

    [Serializable]
    public class CardCat
    {
        public int CatIdf { get; set; }
        public string CatDes { get; set; }
        public int CatQde { get; set; }
        public string CatCor { get; set; }
    }
    [Serializable]
    public class ConfigArea
    {
        public Area[] areas { get; set; }
    }
    public class Area
    {
        public string area { get; set; }
        public string time { get; set; }
        public string dadocat { get; set; }
        public string catqde { get; set; }
    }
    //========================

    private List<System.Tuple<int, int, string, string>> listaCategorias { get; set; }
    /// <summary>
    /// Timers for the Infantil, Juvenil, Sênior and Surpresa classes. Awake gives them defaults of
    /// 12, 9, 7 and 5, and an area's time list can replace them.
    /// </summary>
    int timeInf { get; set; }
    int timeJuv { get; set; }
    int timeSen { get; set; }
    int timeSurp { get; set; }

    public const string urlService = "https://api.judogame.example";

    public static GestorDeRede Instancia { get; private set; }
    void Awake()
    {
        //Faz este objeto compartilhado não sair da memória ao mudar de cena
        if (Instancia != null && Instancia != this) {
            // A second copy, such as one from reloading the menu scene, destroys itself and
            // returns before it can reset the settings of the surviving instance.
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        //Versão
        Versao = "Versão 5.10";
        SaveData = true;
        GameIdf = 0;
        GameRodada = 0;
        VolumeFundo = 0.1f;
        VolumeEfeitos = 0.5f;
        SoundOn = true;
        JogadorInicial = 1;

        // Instancia is set only after the defaults, so later copies find a fully set up instance.
        Instancia = this;

        AvatarJogadores = new int[6] { -1, -1, -1, -1, -1, -1 };

        timeInf = 12;
        timeJuv = 9;
        timeSen = 7;
        timeSurp = 5;
    }
    void Start()
    {
        // The config chain starts before the version request, and the two run in parallel.
        // OK_Start can therefore run before the areas and categories have arrived.
        StartGameConfig(); 

        WWWForm form = new WWWForm(); 
        int emp = 1; 
        int cfg = 15; 
        form.AddField("EmpIdf", emp);  
        form.AddField("CfgIdf", cfg);  
        StartCoroutine(PostStart("/api/configuracao/find", form , "VERSAO"));
    }

    private void StartGameConfig()
    {
        WWWForm form = new WWWForm(); 
        int emp = 1; 
        int cfg = 16;  
        form.AddField("EmpIdf", emp);  
        form.AddField("CfgIdf", cfg);  
        StartCoroutine(PostStart("/api/configuracao/find", form , "CONFIG"));
    }
    private void GameConfigArea()
    {
        WWWForm form = new WWWForm(); 
        int emp = 1; 
        int cfg = 17; 
        form.AddField("EmpIdf", emp);  
        form.AddField("CfgIdf", cfg);  
        StartCoroutine(PostStart("/api/configuracao/find", form , "CONFIGAREA"));
    }
    private void CarregaCategorias()
    {
        WWWForm form = new WWWForm(); 
        int emp = 1; 
        form.AddField("EmpIdf", emp);  
        StartCoroutine(PostStart("/api/judocardcat/findall", form , "CAT"));
    }
    /// <summary>
    /// Posts the form to the service and branches on controle. The CONFIG, CONFIGAREA and CAT
    /// branches each start the next request only after their own reply has been parsed. Every
    /// failure result just breaks.
    /// </summary>
    IEnumerator PostStart(string servico, WWWForm dados, string controle )
    {
        string url = GestorDeRede.urlService; 
        using UnityWebRequest webRequest = UnityWebRequest.Post(url + servico, dados);
        yield return webRequest.SendWebRequest();
        switch (webRequest.result)
        {
            case UnityWebRequest.Result.Success:
            
                if (controle == "VERSAO")
                {
                    var versao = JsonConvert.DeserializeObject<Configuracao>(webRequest.downloadHandler.text).CfgVlrStr;
                    try 
                    {
                        // CfgVlrNum arrives as a string. A null or non-numeric value throws, and
                        // the catch falls back to saving.
                        Decimal cfgVlrNum = System.Convert.ToDecimal( JsonConvert.DeserializeObject<Configuracao>(webRequest.downloadHandler.text).CfgVlrNum); 
                        SaveData = (cfgVlrNum == 1);   
                    }
                    catch {
                        SaveData = true;
                    }

                    // Only the first 10 characters are compared. For "Versão 5.10" that is "Versão
                    // 5.1". On a mismatch the loading text is hidden and the message panel waits
                    // for OkMsgVersao.
                    if (versao.Substring(0,10) == Versao.Substring(0,10))
                    {
                        OK_Start();
                    }
                    else
                    {
                        _txtCarregando.gameObject.SetActive(false);
                        PanelMsg.SetActive(true);
                    }
                }
                if (controle == "CONFIG")
                {
                    Configuracao jdcfg = JsonConvert.DeserializeObject<Configuracao>(webRequest.downloadHandler.text); 
                    this.configuracao = JsonConvert.DeserializeObject<GameConfig>(jdcfg.CfgVlrStr); 
                    GameConfigArea(); 
                }
                if (controle == "CONFIGAREA") 
                {  
                    Configuracao jdcfg = JsonConvert.DeserializeObject<Configuracao>(webRequest.downloadHandler.text); 
                    this.confArea = JsonConvert.DeserializeObject<ConfigArea>(jdcfg.CfgVlrStr);
                    
                    CarregaCategorias();
                }
                if (controle == "CAT")
                {
                    var listaCat = JsonConvert.DeserializeObject<List<CardCat>>(webRequest.downloadHandler.text);
                    // Sorting by CatIdf fixes the order, so position i lines up with the i-th
                    // value of an area's catqde list.
                    listaCat.Sort((CardCat x, CardCat y) => { return x.CatIdf.CompareTo(y.CatIdf); });
                    this.listaCategorias = new List<System.Tuple<int, int, string, string>>();
                    listaCat.ForEach(item => this.listaCategorias.Add(new System.Tuple<int, int, string, string>(item.CatIdf, item.CatQde, item.CatDes, item.CatCor)));
                    // Adds a final "?" category whose id is the count of server categories, with
                    // quantity 4. SetCategorias leaves this entry untouched.
                    this.listaCategorias.Add(new System.Tuple<int, int, string, string>(this.listaCategorias.Count, 4, "?", "1,0,0" ));
                }
                
                break;
            case UnityWebRequest.Result.ConnectionError:
                break;
            case UnityWebRequest.Result.DataProcessingError:
                break;
            case UnityWebRequest.Result.ProtocolError:
                break;
        }

    }
    private void SetCategorias(string nomeSala)
    {
        int ix;

        // nomeSala must equal an area key in confArea. When no key matches, or the areas or the
        // categories have not arrived, the earlier quantities and timers stay unchanged.
        if (this.confArea == null || this.listaCategorias == null) return;
        ix = Array.FindIndex(this.confArea.areas, x => x.area == nomeSala);
        if (ix != -1)
        {
            var arr_qde = this.confArea.areas[ix].catqde.Split(',');
            // Stops one short of the end so the "?" entry is skipped. For example, with three
            // server categories and catqde "3,2,5", the quantities become 3, 2 and 5.
            for (int i = 0; i < this.listaCategorias.Count - 1; i++)
            {
                var qde = System.Convert.ToInt32(arr_qde[i]);
                var novo = new System.Tuple<int, int, string, string>(this.listaCategorias[i].Item1,
                                                                      qde, this.listaCategorias[i].Item3, this.listaCategorias[i].Item4);
                this.listaCategorias[i] = novo;
            }

            //Inicializa os tempos
            var arr_time = this.confArea.areas[ix].time.Split(',');
            this.timeInf = System.Convert.ToInt32(arr_time[0]);
            this.timeJuv = System.Convert.ToInt32(arr_time[1]);
            this.timeSen = System.Convert.ToInt32(arr_time[2]);
            this.timeSurp = System.Convert.ToInt32(arr_time[3]);

        }
    }

    private void OK_Start()
    {
        // Keeps the device screen awake while the game is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		//Realiza a conexao ate os servidores da photon com os parametros inseridos na configuracao do photon
		PhotonNetwork.ConnectUsingSettings();

		//Adiciona as opcoes de avatar
		List<string> lista_fotos1 = new List<string>();
		// Each option's text is also its sprite name under Resources/Avatar. SetAvatar and
		// MudaNick read the last two characters of this text as the avatar number.
		lista_fotos1.Add("avatar01");
		lista_fotos1.Add("avatar02");
		lista_fotos1.Add("avatar03");
		lista_fotos1.Add("avatar04");
		lista_fotos1.Add("avatar05");
		lista_fotos1.Add("avatar06");
		lista_fotos1.Add("avatar07");
		lista_fotos1.Add("avatar08");
		lista_fotos1.Add("avatar09");

		_dropdownAvatar.options.Clear();  
        List<Dropdown.OptionData> opcoes = new List<Dropdown.OptionData>();
        int num = 0;
		foreach (string fotos in lista_fotos1)
		{
            num++;
			Sprite sprite = Resources.Load<Sprite>("Avatar/"+fotos);
			Dropdown.OptionData item = new Dropdown.OptionData(fotos, sprite);
			opcoes.Add(item);
		}
		//Adiciona na lista de opcoes e depois na tela do jogo
		_dropdownAvatar.AddOptions(opcoes); 

		//Adiciona as opcoes de nome de salas
		_dropdownSala.options.Clear();  
        opcoes.Clear();
        // Builds "AREA 01" to "AREA 03". PadLeft gives two digits.
        for (int i = 1; i<= 3; i++)
        {
            Dropdown.OptionData item1 = new Dropdown.OptionData("AREA " + i.ToString().PadLeft(2,'0'));
            opcoes.Add(item1);
        }
        _dropdownSala.AddOptions(opcoes);
        
		// The order matters: GetTimer and GetTimerIppon map index 1 to Infantil, 2 to Juvenil, 3
		// to Sênior and any other index to Surpresa.
		_dropdownClasse.options.Clear();  
        opcoes.Clear();
        opcoes.Add(new Dropdown.OptionData("Surpresa"));
        opcoes.Add(new Dropdown.OptionData("Infantil")); 
        opcoes.Add(new Dropdown.OptionData("Juvenil"));
        opcoes.Add(new Dropdown.OptionData("Sênior"));
        _dropdownClasse.AddOptions(opcoes);
    }
    public void IncluirSala(string newSala)
    {
        // Acts only when fewer than three options are present, since OK_Start leaves three. It
        // then rebuilds the list as two fixed areas plus newSala.
        if (_dropdownSala.options.Count >= 3) return; 
        _dropdownSala.options.Clear();  
        List<Dropdown.OptionData> opcoes = new List<Dropdown.OptionData>();
        for (int i = 1; i <= 2; i++)
        {
            Dropdown.OptionData item1 = new Dropdown.OptionData("AREA " + i.ToString().PadLeft(2, '0'));
            opcoes.Add(item1);
        }
        Dropdown.OptionData item2 = new Dropdown.OptionData(newSala);
        opcoes.Add(item2);

        _dropdownSala.AddOptions(opcoes);
    }
    public string GetCreateSala()
    {
        // Builds the name from the dropdown index with no space. Index 0 gives "AREA01".
        var nomeSala = "AREA" + (_dropdownSala.value + 1).ToString().PadLeft(2,'0');
        return nomeSala;
    }
    public string GetNomeSala()
    {
		return PhotonNetwork.CurrentRoom.Name; 
    }
    public int GetAvatarNumber(int actorNumber)
    {  
        // Actor numbers above 4 are clamped to 4. A missing property or an actor no longer in the
        // room falls back to the local AvatarJogadores value.
        if (actorNumber > 4) actorNumber = 4;
        try
        {
            // Array.Find returns null for an actor not in the list, and unboxing a missing
            // property fails. Both throw into the catch.
            return (int)Array.Find(PhotonNetwork.PlayerList, x => x.ActorNumber == actorNumber).CustomProperties["Avatar"];
        }
        catch 
        {
            return this.AvatarJogadores[actorNumber-1];
        }
    }
	public string GetAvatar(int actorNumber, bool recall = false)
	{
        // Actor 90 gets a fixed image and skips every lookup.
        if (actorNumber == 90) return "Avatar/avatar90";

		// Sair do ultrapassado limite de jogadores se necessario
		if (actorNumber > 4) actorNumber = 4; 
        var num_avatar = 0; 
		// With recall set, only the local array is read and the room's player properties are
		// skipped.
		if (!recall)
		{
            num_avatar = GetAvatarNumber(actorNumber);
		}
		else
		{
            num_avatar = this.AvatarJogadores[actorNumber-1];
		}

		//Coloca o avatar selecionado
		//Joga o endereco da imagem a ser exibida na areao de jogo
		return GetAvatarFile(num_avatar);
	}
    public string GetAvatarFile(int avatar)
    {
		// The number is padded to two digits. For example, 7 gives "Avatar/avatar07".
		return "Avatar/avatar" + avatar.ToString().PadLeft(2, '0');
    }
	public void SetAvatar(int actorNumber = 0, int avatarNum = 0)
	{
        // Zero stands for the local player.
        if (actorNumber == 0) actorNumber = PhotonNetwork.LocalPlayer.ActorNumber;
        int num_avatar;
        if (avatarNum <= 0)
        {
            var NomeAvatar = _dropdownAvatar.options[_dropdownAvatar.value].text;
            // A player whose nickname contains a given word always gets avatar 55, whatever the
            // dropdown shows.
            if (this.GetNome(actorNumber).ToUpper().Contains("WELNOVIA")) NomeAvatar = "55";
            // Parses the last two characters. "avatar07" gives 7, and a failed parse leaves 0.
            int.TryParse( NomeAvatar.Substring(NomeAvatar.Length - 2, 2), out num_avatar);
        }
        else
            num_avatar = avatarNum; 

        // The local copy is kept only for actors 1 to 6, which fit the array.
        if (actorNumber <= 6)
		    this.AvatarJogadores[actorNumber - 1] = num_avatar; 

		Hashtable avatar = new Hashtable();
		avatar.Add("Avatar", num_avatar);
		// The property is always written on the local player, whatever actorNumber was passed.
		PhotonNetwork.SetPlayerCustomProperties(avatar);
	}

    public int GetClasse()
    {
        return this._dropdownClasse.value;
    }
    public int GetTimer()
    {
        if (this.GetClasse() == 1) return timeInf;
        if (this.GetClasse() == 2) return timeJuv;
        if (this.GetClasse() == 3) return timeSen;
        return timeSurp;
    }
    public int GetTimerIppon()
    {
        // Integer division rounds down. A Juvenil timer of 9 gives 4.
        if (this.GetClasse() == 1) return timeInf / 2;
        if (this.GetClasse() == 2) return timeJuv / 2;
        if (this.GetClasse() == 3) return timeSen / 2;
        return timeSurp / 2;
    }

    public List<Tuple<int, int, string, string>> categorias()
    {
        return listaCategorias;
    }
	
	/* Callbacks */
	//Se o jogador estiver conectado no master, da a Debug
	public override void OnConnectedToMaster()
	{
		Debug.Log("Conexão bem sucedida!");
	}	   
	
	public override void OnDisconnected(DisconnectCause cause)
	{
		Debug.Log("DESCONECTADO!!!");
	}	
    public int QdeJogadores()
    {
        var qdejog = PhotonNetwork.PlayerList.Length; 
        // Caps the count at 4 even if more players are connected.
        if (qdejog > 4) qdejog = 4;

		return qdejog; 
    }
    public void CriaSala(string nomeSala)
    {
		// PlayerTtl is in milliseconds. 60000 keeps a disconnected player's slot for 60 seconds.
		RoomOptions config = new RoomOptions() { PlayerTtl = 60000 };
        
        // Sets the area's quantities before the room exists, so the creator already has them when
        // the game starts.
        SetCategorias(nomeSala);
		//Define o nome da sala e as configuracoes das salas
		PhotonNetwork.CreateRoom(nomeSala, config);
    }

    public void EntraSala(string nomeSala)
    {
        SetCategorias(nomeSala);
		//Entra na sala por seu nome
		PhotonNetwork.JoinRoom(nomeSala);
    }

    public void AreaExistente()
    {
		_msg.text = "Área em jogo! Clique em ENTRAR";
    }
    public void SalaCheia()
    {
        // Leaves the room before the message is shown.
        this.SairDoLobby();
		_msg.text = "Área cheia !!!";
    }

	private string AvatarName(int avatar)
	{
		return "Judoca" + avatar.ToString().PadLeft(2, '0');
	}
	public void MudaNick(string nickname)
	{
		//Nome do Jogador
		if (string.IsNullOrEmpty(nickname))
		{
			var nomeAvatar = _dropdownAvatar.options[_dropdownAvatar.value].text;
			int val_avatar;
			// An empty nickname becomes "Judoca" plus the avatar's two digits. For example,
			// "avatar03" gives "Judoca03".
			int.TryParse(nomeAvatar.Substring(nomeAvatar.Length - 2, 2), out val_avatar);
			nickname = AvatarName(val_avatar);
		}
        if (nickname == "SECRET_NICKNAME_PLACEHOLDER")
        {
            nickname = "Welnovia"; 
        }
		PhotonNetwork.NickName = nickname;
	}
	public void ListaDeJogadores()
	{
		foreach (Photon.Realtime.Player myPlayer in PhotonNetwork.PlayerList)
		{
			int actorNumber = myPlayer.ActorNumber;
			
			if (actorNumber <= 4)
			{
				// Each slot object must have the name Text as child 0 and the avatar Image as
				// child 1. Actors above 4 get no slot.
				_jogadorEntrada[actorNumber-1].SetActive(true); 

				//Busca a foto dentro do Custom Properties que armazena a foto atual que o jogador escolheu
				string foto = GetAvatar(actorNumber, false);

				GameObject _nick = _jogadorEntrada[actorNumber-1].transform.GetChild(0).gameObject;
				GameObject _img = _jogadorEntrada[actorNumber-1].transform.GetChild(1).gameObject;
				
				_nick.transform.GetComponent<Text>().text = (actorNumber.ToString() + " - " + myPlayer.NickName);
				_img.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>(foto);
			}
		}
	}
	public bool DonoDaSala()
	{
		return PhotonNetwork.IsMasterClient;
	}
    public void SairDoLobby()
    {
		PhotonNetwork.LeaveRoom(true);
    }
    public void ComecaJogo(string nomeCena, bool first, bool emAndamento = false)
    {
		// Only actor 1 marks the game as started through its player properties.
		if (PhotonNetwork.LocalPlayer.ActorNumber == 1)
        {
            Hashtable GameOn = new Hashtable();
            GameOn.Add("GameOn", 1);
            PhotonNetwork.SetPlayerCustomProperties(GameOn);
        }

        // A client joining a game in progress loads the scene on its own. Otherwise the RPC makes
        // every client in the room load it, which needs a PhotonView on this object.
        if (emAndamento)
        {
            this.EmAndamento = emAndamento;
            ComecaJogoRPC(nomeCena, emAndamento);
        }
        else
            photonView.RPC("ComecaJogoRPC", RpcTarget.All, nomeCena, emAndamento);
    }

    private string GetNome(int actorNumber)
    {
        string txt = string.Empty;
        // If more than one player matches, the last match wins. No match gives an empty string.
        for (int num = 0, vezes = PhotonNetwork.PlayerList.Length; num < vezes; num++)
        {
            if (PhotonNetwork.PlayerList[num].ActorNumber == actorNumber)
            {
                txt = PhotonNetwork.PlayerList[num].NickName;
            }
        }
        return txt.Trim();
    }

	[PunRPC]
	void ComecaJogoRPC(string nomeCena, bool emAndamento) 
	{
        // emAndamento is not used here. Every client gives its own local player the "ID" that the
        // game reads, and a new board starts from the area's full stock.
        var ator = PhotonNetwork.LocalPlayer.ActorNumber; 
        // Actors above 4 take the current player count as their ID. For example, actor 6 in a room
        // of 3 gets ID 3.
        if (ator > 4) ator = PhotonNetwork.PlayerList.Length; 

        Hashtable id = new Hashtable();
        id.Add("ID", ator);
        PhotonNetwork.LocalPlayer.CustomProperties = id;
        SetCategorias(GetNomeSala());

        // LoadLevel is called on every client that runs this RPC, so every client changes scene.
        PhotonNetwork.LoadLevel(nomeCena);
    }

    public void OkMsgVersao()
    {
        // Called after the version message is dismissed. It restores the loading text and starts
        // the same setup as a matching version would.
        _txtCarregando.gameObject.SetActive(true);
        PanelMsg.SetActive(false);
        OK_Start();
    }
}
