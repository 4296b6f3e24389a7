// Stand-in of the Unity engine's UI (UnityEngine.UI): graphics, texts and toggles keep the state
// the scripts set and read; nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        private float fadeFrom = 1f, fadeTo = 1f, fadeTime, fadeDuration;
        private bool fadeUnscaled;

        // The alpha that CrossFadeAlpha tweens (Unity keeps it on the canvas renderer).
        public float canvasAlpha { get; private set; } = 1f;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = canvasAlpha;
            fadeTo = alpha;
            fadeTime = 0;
            fadeDuration = duration;
            fadeUnscaled = ignoreTimeScale;
            if (duration <= 0)
                canvasAlpha = alpha;
        }

        private void Update()
        {
            if (canvasAlpha == fadeTo)
                return;
            fadeTime += fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            canvasAlpha = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class ToggleGroup : MonoBehaviour
    {
    }
}
