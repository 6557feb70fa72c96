using UnityEngine;

/// <summary>
/// Sons do jogo: os efeitos pelo nome (Resources/Sons) e as quatro músicas em loop. Som ligado e
/// volumes ficam no GestorDeRede, que não sai da memória ao mudar de cena.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instancia { get; private set; }

    public AudioSource audioLoop;
    public AudioSource randoriAudioLoop;
    public AudioSource winnerLoop;
    public AudioSource looserLoop;

    private AudioSource efeitos;

    private void Awake()
    {
        if (Instancia != null && Instancia != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instancia = this;

        efeitos = gameObject.AddComponent<AudioSource>();
        audioLoop = CriaLoop("fundo", !isOn());
        randoriAudioLoop = CriaLoop("randori", true);
        winnerLoop = CriaLoop("vencedor", true);
        looserLoop = CriaLoop("perdedor", true);
        audioLoop.volume = GestorDeRede.Instancia.VolumeFundo;
    }

    private AudioSource CriaLoop(string nome, bool mudo)
    {
        AudioSource loop = gameObject.AddComponent<AudioSource>();
        loop.clip = Resources.Load<AudioClip>("Sons/" + nome);
        loop.loop = true;
        loop.mute = mudo;
        loop.Play();
        return loop;
    }

    /// <summary>
    /// atraso em milissegundos.
    /// </summary>
    public void PlaySound(string nome, int atraso = 0)
    {
        if (!isOn()) return;
        efeitos.clip = Resources.Load<AudioClip>("Sons/" + nome);
        efeitos.volume = GestorDeRede.Instancia.VolumeEfeitos;
        efeitos.PlayDelayed(atraso / 1000f);
    }

    public bool isOn()
    {
        return GestorDeRede.Instancia.SoundOn;
    }

    //Liga ou desliga todo o som
    public void PlayONOFF(bool trocar)
    {
        if (trocar) GestorDeRede.Instancia.SoundOn = !GestorDeRede.Instancia.SoundOn;

        audioLoop.mute = !isOn() || GameManager.Instancia.isRandori || GameManager.Instancia.isGameOver;
        randoriAudioLoop.mute = !isOn() || !GameManager.Instancia.isRandori;
        if (!isOn())
        {
            winnerLoop.mute = true;
            looserLoop.mute = true;
        }
    }
}
