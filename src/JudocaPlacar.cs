using Photon.Pun;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows the die-roll animation on every client's scoreboard for the player who rolled.
/// </summary>
public class JudocaPlacar : MonoBehaviourPunCallbacks
{
    private bool jogar;
    private int i;
    private int numFinal;
    private GameObject judoca;
    private float proximaFace = 0;

    public void JogaDado(int num)
    {
        int ID = (int)PhotonNetwork.LocalPlayer.CustomProperties["ID"];
        // Sent to all clients, including this one, so every scoreboard plays the same roll ending
        // on num.
        photonView.RPC("DadosJudocaRPC", RpcTarget.All, new object[] { ID, num });
    }

    [PunRPC]
    void DadosJudocaRPC(int ator, int num)
    {
        // A roll still running on another scoreboard ends there first.
        if (jogar) judoca.transform.Find("Dado").gameObject.SetActive(false);
        judoca = GameManager.Instancia.GetPlacar(ator);
        judoca.transform.Find("Dado").gameObject.SetActive(true);

        // Ten faces; the tenth always shows the real result, which stays one more step before
        // the die hides.
        i = 10;
        jogar = true;
        numFinal = num;
    }

    void Update()
    {
        if (jogar && Time.time >= proximaFace)
        {
            i = i - 1;
            int num = Random.Range(1, 7);
            if (i <= 0)
            {
                num = numFinal;
            }


            // Sprite names run from dado01 to dado06, so num must stay within 1..6.
            string imagem = "dado0" + num.ToString();
            judoca.transform.Find("Dado").GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Images/" + imagem);

            // A new face every 100 ms, so the animation lasts about one second.
            proximaFace = Time.time + 0.1f;
            if (i < 0) { jogar = false;
                judoca.transform.Find("Dado").gameObject.SetActive(false);
            }



        }
    }
}
