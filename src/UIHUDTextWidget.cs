/*
 * Places a pooled, tinted HUD image at a screen position on the app canvas and returns it to the
 * pool under the key HUDText_DText two seconds after Init.
 */
using Base;
using DG.Tweening;
using static Game;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDTextWidget : MonoBehaviour
{
    public Transform ThisTransform;
    public RectTransform RcTransform;
    public Image IgContent;

    public void Init(Transform root, Vector3 screenPos, string content, Color clrText)
    {
        ThisTransform.SetParent(root);
        ThisTransform.localPosition = Vector3.zero;
        ThisTransform.localScale = Vector3.one;
        ThisTransform.localRotation = Quaternion.identity;

        ThisTransform.gameObject.SetActive(true);

        IgContent.color = clrText;

        // Pixels scale to canvas units: x 960 on a 1920-wide screen with a 1080-wide canvas gives
        // 540.
        var pos = new Vector2(screenPos.x / Screen.width * Game.App.TfCanvas.sizeDelta.x,
            screenPos.y / Screen.height * Game.App.TfCanvas.sizeDelta.y);
        RcTransform.anchoredPosition = pos;

        Utility.WaitForTime(2f, ar =>
        {
            var go = ar.AsyncState as GameObject;
            Core.PoolMgr.ReturnObjectToPool("HUDText_DText", go);
        }, ThisTransform.gameObject);

    }

    void Start()
    {

    }
}
