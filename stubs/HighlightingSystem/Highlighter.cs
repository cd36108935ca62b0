// Stand-in for the Highlighting System plug-in (namespace HighlightingSystem), not in the repository: the members the game's scripts use. Nothing is drawn; the Highlighter keeps the colour it would draw.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public Color constantColor;
        public bool constantOn;

        public void ConstantOnImmediate(Color color)
        {
            constantColor = color;
            constantOn = true;
        }
    }

    public class HighlighterInteractive : MonoBehaviour
    {
        protected Highlighter h;

        protected virtual void Awake()
        {
            h = GetComponent<Highlighter>();
            if (h == null) h = gameObject.AddComponent<Highlighter>();
        }

        protected virtual void Update() { }
    }
}
