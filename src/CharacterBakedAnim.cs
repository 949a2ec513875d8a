/*
 * Plays an animation on every skin by assigning that index's baked material to its renderer,
 * skipping skins that already show it.
 */
using UnityEngine;
using DG.Tweening;

public class CharacterBakedAnim : MonoBehaviour
{
	public BakedAnim[] Skins;

	public void PlayAnim(int animType)
	{
        for (var i = 0; i < Skins.Length; ++i)
        {
            // Skins whose Init has not run are skipped, so calling PlayAnim before Init changes
            // nothing.
            if (Skins[i].AnimationHashCodes == null)
                continue;

            // animType indexes each skin's arrays directly, so it must be below every skin's
            // Animations length.
            if(Skins[i]._animationHashCode != Skins[i].AnimationHashCodes[animType])
            {
                Skins[i].Renderer.material = Skins[i].Animations[animType];
                Skins[i]._animationHashCode = Skins[i].AnimationHashCodes[animType];
            }
        }
    }

    public void Init()
    {
        for (var i = 0; i < Skins.Length; ++i)
        {
            Skins[i].Init();
        }
    }

	private void Start ()
	{
	}
}
