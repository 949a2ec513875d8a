/*
 * Builds one texture holding many hues and their shades, shows it in this object's RawImage, and
 * lets the user pick a color by pressing or dragging the child "circle" marker. Init computes one
 * hue per column with CalcHueArrayColor, then fills each column with that hue's shades from
 * CalcPalletArrayColor before assigning the texture and finding the marker. The pointer handlers
 * move the marker, and OnDrag clamps it to the texture. GetColor samples the pixel at the marker's
 * truncated anchored position for ColorChangedEvent. Init must run before any pointer event,
 * because the handlers use the marker and texture it sets up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ColorPanel : MonoBehaviour, IPointerDownHandler, IDragHandler {
    private Texture2D _texColor;
    private int _texPanelWidth;
    private int _texPanelHeight;
    private RectTransform circleRect;

    public System.Action<Color> ColorChangedEvent;

    public Color GetColor()
    {
        Vector2 vec2 = circleRect.anchoredPosition;

        return _texColor.GetPixel((int)vec2.x, (int)vec2.y);
    }

    public void Init()
    {
        RectTransform trans = transform as RectTransform;
        _texPanelWidth = Mathf.FloorToInt(trans.sizeDelta.x);
        _texPanelHeight = Mathf.FloorToInt(trans.sizeDelta.y);
        _texColor = new Texture2D(_texPanelWidth, _texPanelHeight, TextureFormat.RGB24, true);

        Color[] clrArray = CalcHueArrayColor(_texPanelWidth);

        // The texture's pixels run row by row: column i holds the shades of hue i from bottom to top.
        Color[] pixels = new Color[_texPanelWidth * _texPanelHeight];
        for (int i = 0; i < _texPanelWidth; i++)
        {
            // Passing (height+1)/2 builds a square of that side, and the shade list returned has
            // twice that many entries, at least height. A height of 100 gives side 50 and exactly
            // 100 shades; a height of 101 gives side 51 and 102 shades, of which only the first
            // 101 are used.
            Color[] clrItemArray = CalcPalletArrayColor(clrArray[i], (_texPanelHeight + 1) / 2);

            for (int j = 0; j < _texPanelHeight; j++)
            {
                pixels[j * _texPanelWidth + i] = clrItemArray[j];
            }
        }
        _texColor.SetPixels(pixels);
        _texColor.Apply();

        RawImage sqrColor = transform.GetComponent<RawImage>();
        sqrColor.texture = _texColor;

        circleRect = transform.Find("circle") as RectTransform;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 worldPos;

        if(RectTransformUtility.ScreenPointToWorldPointInRectangle(circleRect, eventData.position, eventData.pressEventCamera, out worldPos))
        {
            circleRect.position = worldPos;
        }

        if (ColorChangedEvent != null)
        {
            ColorChangedEvent(GetColor());
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 worldPos;

        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(circleRect, eventData.position, eventData.pressEventCamera, out worldPos))
        {
            circleRect.position = worldPos;
        }

        // Clamping keeps the anchored position within 0 to width-1 and 0 to height-1, so GetColor
        // reads a pixel inside the texture.
        if (circleRect.anchoredPosition.x <= 0)
        {
            circleRect.anchoredPosition = new Vector2(0, circleRect.anchoredPosition.y);
        }
        if (circleRect.anchoredPosition.y <= 0)
        {
            circleRect.anchoredPosition = new Vector2(circleRect.anchoredPosition.x, 0);
        }

        if (circleRect.anchoredPosition.x >= _texPanelWidth - 1)
        {
            circleRect.anchoredPosition = new Vector2(_texPanelWidth - 1, circleRect.anchoredPosition.y);
        }
        if (circleRect.anchoredPosition.y >= _texPanelHeight - 1)
        {
            circleRect.anchoredPosition = new Vector2(circleRect.anchoredPosition.x, _texPanelHeight - 1);
        }

        if (ColorChangedEvent != null)
        {
            ColorChangedEvent(GetColor());
        }
    }

    Color[] CalcHueArrayColor(int width)
    {
        Color[] pixelColors = new Color[width];
        // Uses the same three-band split as a vertical hue strip, laid out along the width: a
        // width of 100 gives hueWidth 33, with green at 33, blue at 66 and red at 99.
        int hueWidth = (width - 1) / 3;

        pixelColors[0] = Color.red;
        pixelColors[hueWidth] = Color.green;
        pixelColors[hueWidth + hueWidth] = Color.blue;
        pixelColors[width - 1] = Color.red;

        // Entry j of the first band lies j/hueWidth of the way from red to green.
        Color stepColor = (Color.green - Color.red) / hueWidth;

        for (int j = 0; j < hueWidth; j++)
        {
            pixelColors[j] = Color.red + (stepColor * j);
        }

        stepColor = (Color.blue - Color.green) / hueWidth;

        for (int j = hueWidth; j < hueWidth * 2; j++)
        {
            pixelColors[j] = Color.green + stepColor * (j - hueWidth);
        }

        // The last band's divisor takes up the remainder when width-1 is not a multiple of 3; with
        // width 100 it is 33.
        stepColor = (Color.red - Color.blue) / (width - 1 - hueWidth - hueWidth);

        for (int j = hueWidth * 2; j < width - 1; j++)
        {
            pixelColors[j] = Color.blue + stepColor * (j - hueWidth * 2);
        }

        return pixelColors;
    }

    Color[] CalcPalletArrayColor(Color hueColor, int height)
    {
        // Builds a square pallet of side height but returns only its top edge and right edge,
        // giving a one-dimensional run of shades.
        int width = height;

        Color[,] pixelColors = new Color[width, height];

        Color stepColor = (hueColor - Color.white) / (height - 1);

        for (int x = 0; x < height; x++)
        {
            // The top row goes from white at x = 0 to the hue at x = height-1.
            pixelColors[x, height - 1] = Color.white + stepColor * x;
        }

        for (int x = 0; x < width; x++)
        {
            // Each column fades from black at the bottom to its top color; only the top row and
            // the rightmost column are read afterwards.
            stepColor = (pixelColors[x, height - 1] - Color.black) / (height - 1);

            for (int y = 0; y < height; y++)
            {
                pixelColors[x, y] = Color.black + stepColor * y;
            }
        }

        List<Color> list = new List<Color>();

        for (int x = 0; x < width; x++)
        {
            list.Add(pixelColors[x, height - 1]);
        }
        // white to the hue along the top, then the hue down to black
        for (int y = height - 1; y >= 0; y--)
        {
            // Walking the right edge down repeats the hue at the top-right corner, then darkens to
            // black. With side 3 and red, the list is white, pink, red, red, dark red, black.
            list.Add(pixelColors[width - 1, y]);
        }

        return list.ToArray();
    }
}
