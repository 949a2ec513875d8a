/*
 * Builds a vertical hue strip texture sized from its RectTransform, shows it in this object's
 * RawImage, and reports the color at the slider's position through HueColorChangedEvent. Init
 * wires the child "Slider", generates the pixels with CalcArrayColor, and fires the event once for
 * value 0, so handlers must be attached before Init. GetColor reads column 0 at a row proportional
 * to the value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ColorHue : MonoBehaviour {
    private Texture2D _texHue;
    private int _texHueWidth;
    private int _texHueHeight;

    public System.Action<Color> HueColorChangedEvent;

    public Color GetColor(float value)
    {
        // Value 0 maps to row 0 and 1 to the top row; with a height of 101, 0.5 gives row 50.
        return _texHue.GetPixel(0, (int)((_texHueHeight - 1) * value));
    }

    public void Init()
    {
        var sliderTra = transform.Find("Slider");
        var slider = sliderTra.GetComponent<Slider>();
        slider.onValueChanged.AddListener(OnSliderValueChanged);

        RectTransform trans = transform as RectTransform;
        _texHueWidth = Mathf.FloorToInt(trans.sizeDelta.x);
        _texHueHeight = Mathf.FloorToInt(trans.sizeDelta.y);
        // Sizes are floored from sizeDelta, so a rect 100.7 high gives 100 rows.
        _texHue = new Texture2D(_texHueWidth, _texHueHeight, TextureFormat.RGB24, true);
        Color[] pixelColors = CalcArrayColor();
        _texHue.SetPixels(pixelColors);
        _texHue.Apply();

        RawImage sqrColor = transform.GetComponent<RawImage>();
        sqrColor.texture = _texHue;

        // Sends the bottom-row color, red, so listeners start from a known color.
        OnSliderValueChanged(0);
    }

    void OnSliderValueChanged(float value)
    {
        if(HueColorChangedEvent != null)
        {
            HueColorChangedEvent(GetColor(value));
        }
    }

    Color[] CalcArrayColor()
    {
        Color[,] pixelColors = new Color[_texHueWidth, _texHueHeight];
        // Rows split into three bands: red to green, green to blue, then blue back to red. A
        // height of 101 gives hueWidth 33, with green at row 33, blue at row 66 and red again at
        // row 100, and the last band divides by 34.
        int hueWidth = (_texHueHeight - 1) / 3;

        for (int i = 0; i < _texHueWidth; i++)
        {
            pixelColors[i, 0] = Color.red;
            pixelColors[i, hueWidth] = Color.green;
            pixelColors[i, hueWidth + hueWidth] = Color.blue;
            pixelColors[i, _texHueHeight - 1] = Color.red;
        }

        // Each row in a band adds one step, so row j of the first band lies j/hueWidth of the way
        // from red to green.
        Color stepColor = (Color.green - Color.red) / hueWidth;

        for (int i = 0; i < _texHueWidth; i++)
        {
            for (int j = 0; j < hueWidth; j++)
            {
                pixelColors[i, j] = Color.red + (stepColor * j);
            }
        }

        stepColor = (Color.blue - Color.green) / hueWidth;

        for (int i = 0; i < _texHueWidth; i++)
        {
            for (int j = hueWidth; j < hueWidth * 2; j++)
            {
                pixelColors[i, j] = Color.green + stepColor * (j - hueWidth);
            }
        }

        stepColor = (Color.red - Color.blue) / (_texHueHeight - 1 - hueWidth - hueWidth);

        for (int i = 0; i < _texHueWidth; i++)
        {
            for (int j = hueWidth * 2; j < _texHueHeight - 1; j++)
            {
                pixelColors[i, j] = Color.blue + stepColor * (j - hueWidth * 2);
            }
        }

        // Flattened with x varying fastest, row by row from y = 0, the bottom-up row order
        // SetPixels takes.
        List<Color> list = new List<Color>();

        for (int y = 0; y < _texHueHeight; y++)
        {
            for (int x = 0; x < _texHueWidth; x++)
            {
                list.Add(pixelColors[x, y]);
            }
        }

        return list.ToArray();
    }
}
