/*
 * Joins a hue strip and a pallet into one picker, showing the chosen color in a swatch and RGB
 * labels and forwarding it through ColorChangedEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIColorPickerWidget : MonoBehaviour {
    public ColorHue ClrHue;
    public ColorPallet ClrPallet;
    public Image InfoResult;
    public Text InfoR;
    public Text InfoG;
    public Text InfoB;

    public event System.Action<Color> ColorChangedEvent;

    void Start()
    {
        ClrPallet.PalletColorChangedEvent += OnPalletColorChanged;

        // The pallet is set up before the hue strip because ColorHue.Init fires its event at once,
        // and that handler uses the pallet's texture and marker.
        ClrPallet.Init();

        ClrHue.HueColorChangedEvent += OnHueColorChanged;

        ClrHue.Init();
    }

    void OnPalletColorChanged(Color clr)
    {
        InfoResult.color = clr;

        InfoR.text = Mathf.FloorToInt(clr.r * 255).ToString();
        InfoG.text = Mathf.FloorToInt(clr.g * 255).ToString();
        InfoB.text = Mathf.FloorToInt(clr.b * 255).ToString();

        if(ColorChangedEvent != null)
        {
            ColorChangedEvent(clr);
        }
    }

    void OnHueColorChanged(Color hueClr)
    {
        ClrPallet.SetHueColor(hueClr);
        // After a hue change the pallet is redrawn, then the color under the unmoved marker is
        // read again and shown.
        OnPalletColorChanged(ClrPallet.GetColor());
    }
}
