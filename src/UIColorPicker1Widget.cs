/*
 * Connects a ColorPanel to a swatch and three labels. Start subscribes before calling Init, and
 * each picked color is shown, its channels printed as integers from 0 to 255, and passed on
 * through ColorChangedEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIColorPicker1Widget : MonoBehaviour {
    public ColorPanel ClrPanel;
    public Image InfoResult;
    public Text InfoR;
    public Text InfoG;
    public Text InfoB;

    public System.Action<Color> ColorChangedEvent;

    void Start()
    {
        ClrPanel.ColorChangedEvent += OnColorChanged;

        ClrPanel.Init();
    }

    void OnColorChanged(Color clr)
    {
        InfoResult.color = clr;

        // Flooring maps 0.5 to 127 and 1.0 to 255.
        InfoR.text = Mathf.FloorToInt(clr.r * 255).ToString();
        InfoG.text = Mathf.FloorToInt(clr.g * 255).ToString();
        InfoB.text = Mathf.FloorToInt(clr.b * 255).ToString();

        if(ColorChangedEvent != null)
        {
            ColorChangedEvent(clr);
        }
    }
}
