/*
 * Shows and hides the help panel. Manual hides the main panel, rebuilds the instruction text in
 * TextMeshPro rich text and then shows the instructions panel. Fechar swaps the two panels back.
 * The help text lists the menu steps, the board rules and the in-game icons, and ends with a link
 * to the full manual.
 */
using UnityEngine;
using TMPro;

public class Instrucoes : MonoBehaviour
{
    [SerializeField] GameObject _panelPrincipal;
	[SerializeField] GameObject _panelInstrucoes;
	[SerializeField] TMP_Text _textoInstrucoes;

    public void Manual()
    {
        _panelPrincipal.SetActive(false);
        // The text is cleared first so that opening the manual again does not append a second
        // copy.
        _textoInstrucoes.text = "";
        _textoInstrucoes.text += "Digite seu nickname\n";
        _textoInstrucoes.text += "Selecione um avatar\n";
        _textoInstrucoes.text += "Selecione uma área\n";
        _textoInstrucoes.text += "    Se a área ainda não foi criada, clique em \"Criar Área\" - você é o dono da área\n";
        _textoInstrucoes.text += "    Se já tiver uma área criada, clique em \"Entrar\"\n";
        _textoInstrucoes.text += "Quando todos os jogadores estiverem na área, o \"dono\" deverá clicar em \"Começar\"\n";
        _textoInstrucoes.text += "Objetivo do jogo é chegar primeiro à faixa preta.\n";
        _textoInstrucoes.text += "Para jogar clique no \"Dado\".\n";
        _textoInstrucoes.text += "Ande a quantidade de tatames sorteada no Dado, usando as setas.\n";
        _textoInstrucoes.text += "O número entre as setas é a quantidade de tatames já andado.\n";
        _textoInstrucoes.text += "Cada tatame é um movimento.\n";
        _textoInstrucoes.text += "Não é possível movimentar para um tatame já utilizado por você na rodada.\n";
        _textoInstrucoes.text += "Ao terminar os movimentos, o tema do tatame final será utilizado para o QUIZ.\n";
        _textoInstrucoes.text += "Responda ao QUIZ, clicando na resposta que achar correta.\n";
        _textoInstrucoes.text += "Será dada uma pontuação para a resposta (Shido, Ippon, Wazari), há um tempo para responder.\n";
        _textoInstrucoes.text += "O tatame \"?\" só poderá ser acessado a partir da 2a. rodada.\n";
        _textoInstrucoes.text += "Quando você finalizar em um tatame ocupado, será iniciado um Shiai com o judoca deste tatame.\n";
        _textoInstrucoes.text += "Detalhes do Shiai vide manual onde o link se encontra no final.\n";
        // The sprite tags are resolved by name, so the text's sprite asset must contain ChatStart,
        // ChatHistor, maita and SomON for the icons to show. The space and voffset tags place each
        // icon in line with the text.
        _textoInstrucoes.text += "Utilize <space=1em><voffset=0.3em><sprite name=\"ChatStart\"></voffset><space=0.3em> para conversar com os outros judocas.\n";
        _textoInstrucoes.text += "<space=0.3em><voffset=0.3em><sprite name=\"ChatHistor\"></voffset><space=0.3em> para visualizar conversas.\n";
        _textoInstrucoes.text += "<space=0.3em><voffset=0.3em><sprite name=\"maita\"></voffset><space=0.3em> para desistir.\n";
        _textoInstrucoes.text += "<space=0.3em><voffset=0.3em><sprite name=\"SomON\"></voffset><space=0.3em> para desligar ou reduzir o som.\n";
        _textoInstrucoes.text += "\nMais detalhes em: \n\n<link>https://www.judogame.example/download/ManualJudoGameboard.pdf</link>";
        _panelInstrucoes.SetActive(true);
    }
    /// <summary>
    /// Reverses Manual. The text is left as it is until Manual rebuilds it.
    /// </summary>
    public void Fechar()
    {
        _panelPrincipal.SetActive(true);
        _panelInstrucoes.SetActive(false);
    }
}
