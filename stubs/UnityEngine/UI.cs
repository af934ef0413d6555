// Stand-in for the Unity engine's UI components (UnityEngine.UI): Text, Image, RawImage, Button,
// Toggle, Slider, Dropdown, InputField, ScrollRect, ContentSizeFitter kept as data on their
// GameObjects; nothing is drawn or laid out.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The alpha a UI element is drawn with (apart from its color); CrossFadeAlpha moves it.</summary>
    public class CanvasRenderer
    {
        private readonly UnityEngine.UI.Graphic graphic;

        internal CanvasRenderer(UnityEngine.UI.Graphic graphic)
        {
            this.graphic = graphic;
        }

        public float GetAlpha()
        {
            return graphic.AlphaNow();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        private float fadeFrom = 1f;
        private float fadeTo = 1f;
        private float fadeStart;
        private float fadeDuration;

        public CanvasRenderer canvasRenderer
        {
            get { return new CanvasRenderer(this); }
        }

        /// <summary>The element's RectTransform (one takes the plain Transform's place on first use, as every UI element has one).</summary>
        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); }
        }

        /// <summary>Fades the drawn alpha to alpha over duration seconds of the simulated clock (at once when 0).</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = AlphaNow();
            fadeTo = alpha;
            fadeStart = Time.time;
            fadeDuration = duration;
        }

        internal float AlphaNow()
        {
            float t = fadeDuration <= 0f ? 1f : (Time.time - fadeStart) / fadeDuration;
            return t >= 1f ? fadeTo : fadeFrom + (fadeTo - fadeFrom) * Mathf.Max(t, 0f);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn = true;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();

        /// <summary>The index of the chosen option (shown as options[value].text).</summary>
        public int value;

        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        /// <summary>Shows options[value]; nothing is drawn here.</summary>
        public void RefreshShownValue()
        {
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool horizontal = true;
        public float horizontalNormalizedPosition;
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>Fits the width to the content; there is no layout here.</summary>
        public void SetLayoutHorizontal()
        {
        }
    }
}
