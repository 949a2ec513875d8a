/*
 * Holds one float loading-progress value in a Base.Data subclass keyed by its own static ID.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class ProgressData : Base.Data {
    public static new int ID = 652643469;
    public float ProgressValue;

    public ProgressData() : base(ID) { }
}
