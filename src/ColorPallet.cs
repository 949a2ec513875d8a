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

        Color stepColor = (hueColor - Color.white) / (_texPalletWidth - 1);

        for (int verticlaI = 0; verticlaI < _texPalletWidth; verticlaI++)
        {
            pixelColors[verticlaI, _texPalletHeight - 1] = Color.white + stepColor * verticlaI;
        }

        for (int acrossI = 0; acrossI < _texPalletWidth; acrossI++)
        {
            stepColor = (pixelColors[acrossI, _texPalletHeight - 1] - Color.black) / (_texPalletHeight - 1);

            for (int verticlaI = 0; verticlaI < _texPalletHeight; verticlaI++)
            {
                pixelColors[acrossI, verticlaI] = Color.black + stepColor * verticlaI;
            }
        }

        List<Color> list = new List<Color>();

        for (int verticlaI = 0; verticlaI < _texPalletHeight; verticlaI++)
        {
            for (int acrossI = 0; acrossI < _texPalletWidth; acrossI++)
            {
                list.Add(pixelColors[acrossI, verticlaI]);
            }
        }

        return list.ToArray();
    }
}
