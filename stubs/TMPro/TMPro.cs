// Stand-in for TextMesh Pro's TextMeshProUGUI and TMP_ColorGradient (text and colour state only); not TextMesh Pro's code.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject { }

    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
        public TMP_ColorGradient colorGradientPreset;
    }
}
