/*
 * Holds a cursor-lock flag and a two-axis rotation input value.
 */
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class FreeLookCamInput
	{
        public bool CursorLocked;

        public Vector2 Rotation = Vector2.zero;
    }
}
