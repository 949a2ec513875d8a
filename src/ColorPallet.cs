/*
 * Draws a saturation and brightness square for one hue and lets the user pick from it by pressing
 * or dragging a child marker named "circle". Init sizes the texture from the RectTransform and
 * assigns it to the RawImage, but fills no pixels; SetHueColor generates them for a given hue.
 * Pointer events move the marker. GetColor then reads the texture pixel at the marker's anchored
 * position taken as pixel coordinates, and PalletColorChangedEvent reports that color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ColorPallet : MonoBehaviour, IPointerDownHandler, IDragHandler {
    private Texture2D _texColor;
    private int _texPalletWidth;
    private int _texPalletHeight;
    private RectTransform circleRect;

    public System.Action<Color> PalletColorChangedEvent;

    public void SetHueColor(Color hueClr)
    {
        Color[] pixelColors = CalcArrayColor(hueClr);
        _texColor.SetPixels(pixelColors);
        _texColor.Apply();
    }

    public Color GetColor()
    {
        Vector2 vec2 = circleRect.anchoredPosition;

        // Fractional positions are truncated, so (12.7, 40.2) reads pixel (12, 40).
        return _texColor.GetPixel((int)vec2.x, (int)vec2.y);
    }

    public void Init()
    {
        RectTransform trans = transform as RectTransform;
        _texPalletWidth = Mathf.FloorToInt(trans.sizeDelta.x);
        _texPalletHeight = Mathf.FloorToInt(trans.sizeDelta.y);
        _texColor = new Texture2D(_texPalletWidth, _texPalletHeight, TextureFormat.RGB24, true);

        RawImage sqrColor = transform.GetComponent<RawImage>();
        sqrColor.texture = _texColor;

        circleRect = transform.Find("circle") as RectTransform;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 worldPos;

        // The screen point is projected onto the marker's plane and the marker is moved there; if
        // the projection fails the marker stays put, but the event still fires.
        if(RectTransformUtility.ScreenPointToWorldPointInRectangle(circleRect, eventData.position, eventData.pressEventCamera, out worldPos))
        {
            circleRect.position = worldPos;
        }

        if (PalletColorChangedEvent != null)
        {
            PalletColorChangedEvent(GetColor());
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

        if (circleRect.anchoredPosition.x >= _texPalletWidth - 1)
        {
            circleRect.anchoredPosition = new Vector2(_texPalletWidth - 1, circleRect.anchoredPosition.y);
        }
        if (circleRect.anchoredPosition.y >= _texPalletHeight - 1)
        {
            circleRect.anchoredPosition = new Vector2(circleRect.anchoredPosition.x, _texPalletHeight - 1);
        }

        if (PalletColorChangedEvent != null)
        {
            PalletColorChangedEvent(GetColor());
        }
    }

    Color[] CalcArrayColor(Color hueColor)
    {
        Color[,] pixelColors = new Color[_texPalletWidth, _texPalletHeight];

        // The top row blends from white at x = 0 to the full hue at x = width-1; a width of 101
        // moves 1/100 of the difference per pixel.
        Color stepColor = (hueColor - Color.white) / (_texPalletWidth - 1);

        for (int x = 0; x < _texPalletWidth; x++)
        {
            pixelColors[x, _texPalletHeight - 1] = Color.white + stepColor * x;
        }

        for (int x = 0; x < _texPalletWidth; x++)
        {
            // Each column then fades from black at y = 0 up to its top-row color, so brightness
            // rises with y and saturation with x.
            stepColor = (pixelColors[x, _texPalletHeight - 1] - Color.black) / (_texPalletHeight - 1);

            for (int y = 0; y < _texPalletHeight; y++)
            {
                pixelColors[x, y] = Color.black + stepColor * y;
            }
        }

        // Flattened row by row from the bottom, x varying fastest, as SetPixels takes them.
        List<Color> list = new List<Color>();

        for (int y = 0; y < _texPalletHeight; y++)
        {
            for (int x = 0; x < _texPalletWidth; x++)
            {
                list.Add(pixelColors[x, y]);
            }
        }

        return list.ToArray();
    }
}
