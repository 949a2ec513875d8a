using UnityEngine;

public class Tools
{
    //获得设备系统语言
    public static SystemLanguage GetSystemLanguage()
    {
        SystemLanguage sl = Application.systemLanguage;
        return sl;
    }
}
