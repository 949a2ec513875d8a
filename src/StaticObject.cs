/*
 * Holds a UID with Transform and Rigidbody references set as public fields; Start does nothing.
 */
using UnityEngine;

public class StaticObject : MonoBehaviour
{
    #region Var
    public int UID;

    public Transform ThisTransform;
    public Rigidbody ThisRigidbody;
    #endregion

    #region Methods
    #endregion

    #region MonoBehaviour Methods
    private void Start ()
    {
        
    }
    #endregion
}
