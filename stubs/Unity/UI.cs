// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and TMPro (headless): each change that a
// player would see is written as one line, "path: text" or "path (imagem): resource".
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour, IWidget
    {
        Color _color = Color.white, corMostrada = Color.white;
        public Color color
        {
            get => _color;
            set { _color = value; Motor.Mudou(this); }
        }

        /// <summary>What changed this frame, as the player sees it at its end.</summary>
        internal virtual IEnumerable<string> Mostrar()
        {
            if (!_color.Equals(corMostrada)) yield return Motor.Caminho(gameObject) + " (cor): " + _color;
            corMostrada = _color;
        }
    }

    public class Text : Graphic
    {
        string _text = "", textoMostrado = "";
        internal override IEnumerable<string> Mostrar()
        {
            if (_text != textoMostrado) yield return Motor.Caminho(gameObject) + ": " + _text.Replace("\n", "\\n");
            textoMostrado = _text;
            foreach (var l in base.Mostrar()) yield return l;
        }
        public int fontSize { get; set; }
        public string text
        {
            get => _text;
            set { _text = value ?? ""; Motor.Mudou(this); }
        }
    }

    public class Image : Graphic
    {
        Sprite _sprite;
        public float alphaHitTestMinimumThreshold { get; set; }
        public Sprite sprite
        {
            get => _sprite;
            set { if (_sprite?.name != value?.name) Motor.Escrever(Motor.Caminho(gameObject) + " (imagem): " + (value?.name ?? "nenhuma")); _sprite = value; }
        }
    }

    public class RawImage : Graphic
    {
        Texture _texture;
        public Texture texture
        {
            get => _texture;
            set { if (_texture?.name != value?.name) Motor.Escrever(Motor.Caminho(gameObject) + " (imagem): " + (value?.name ?? "nenhuma")); _texture = value; }
        }
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public int value { get; set; }

        public void AddOptions(List<OptionData> novas)
        {
            options.AddRange(novas);
            Motor.Escrever(Motor.Caminho(gameObject) + ": " + string.Join(", ", options.ConvertAll(o => o.text)));
        }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Setting value here neither clamps it to the slider's range nor invokes onValueChanged,
        /// unlike Unity's Slider, whose listeners receive the new float.
        /// </summary>
        public float value { get; set; }
        public Events.UnityEvent onValueChanged { get; } = new Events.UnityEvent();
    }

    /// <summary>The host runs onClick when a player clicks the button.</summary>
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> acoes = new List<Action>();
        public void AddListener(Action acao) => acoes.Add(acao);
        public void Invoke() { foreach (var a in acoes) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int clickCount { get; set; } = 1;
        public List<GameObject> hovered { get; set; } = new List<GameObject>();
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace TMPro
{
    /// <summary>
    /// TMP_Text derives from UI.Text in this stub, unlike TextMesh Pro, where it derives from
    /// MaskableGraphic and not from Text.
    /// </summary>
    public class TMP_Text : UnityEngine.UI.Text { }
    public class TextMeshProUGUI : TMP_Text { }
}
