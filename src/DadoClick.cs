using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using System.Threading;
using Photon.Pun;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Newtonsoft.Json;
using ChatClient = Photon.Chat.ChatClient;

public class DadoClick : MonoBehaviourPunCallbacks, IPointerDownHandler
{

    private bool jogar = false;
    private int i = 0;
    private float proximaFace = 0;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignore clicks once the die has already been rolled this turn.
        if (GameBoard.Instancia.GetJogouDado()) return;
        if (!Input.GetKeyDown(KeyCode.Mouse0)) return;
        if (eventData.clickCount > 1) return;
        // Verifica se deste q está dentro da Área do Dado
        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Dado")) == -1) return;

        // Random.Range with ints excludes the upper bound, so the animation shows 5 to 9
        // faces.
        i = Random.Range(5, 10);
        this.jogar = true;

        SoundManager.Instancia.PlaySound("DADO");
        GameManager.Instancia.InstrucaoSeta();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Only opaque pixels of the die image count as hits, so clicks on its transparent corners
        // are ignored.
        transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        // A new face every 100 ms, without holding up the frame.
        if (jogar && Time.time >= proximaFace)
        {
            i--;
            // Gives a face from 1 to 6; the face shown on the last frame is the result.
            int dado = Random.Range(1, 7);
            string varDado = "dado0" + dado;
            transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/" + varDado);
            proximaFace = Time.time + 0.1f;
            if (i <= 0)
            {
                jogar = false;
                // Store the result locally first, then send it to the other players and stop the
                // idle-turn timer.
                GameBoard.Instancia.SetDados(dado);
                DadoControle.Instancia.DadosJudoca(dado);
                DadoControle.Instancia.SetInicioJogada(false);
            }
        }
    }

}
