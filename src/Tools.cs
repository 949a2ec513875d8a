/*
 * Returns Unity's Application.systemLanguage, the device's operating-system language.
 */
using UnityEngine;

public class Tools
{
    //获得设备系统语言
    public static SystemLanguage GetSystemLanguage()
    {
        return Application.systemLanguage;
    }
}
