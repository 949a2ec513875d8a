/*
 * Forwards button clicks through a C# event. ButtonEventListener subscribes to the Button's
 * onClick in Start and raises onClickEvent with its cached Transform. GetButton reuses an existing
 * listener before adding a new one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Android可能上存在的一个BUG，如果Button设置了文字颜色动画或者Scale动画，将会影响Click的执行，改成用Script的形式切换BUTTON动画
public class ButtonEventListener : MonoBehaviour
{
    private Transform _transform;

    public event Action<Transform> onClickEvent;

    // Use this for initialization
    void Start()
    {
        _transform = transform;
        // Subscribing in Start means clicks before Start runs are not forwarded.
        transform.GetComponent<Button>().onClick.AddListener(OnBtClick);
    }

    private void OnBtClick()
    {
        if(null != onClickEvent)
        {
            onClickEvent(_transform);
        }
    }
}

public class UIEventListener
{
    static public ButtonEventListener GetButton(Button bt)
    {
        ButtonEventListener listener = bt.gameObject.GetComponent<ButtonEventListener>();
        if (listener == null) listener = bt.gameObject.AddComponent<ButtonEventListener>();
        return listener;
    }
}
