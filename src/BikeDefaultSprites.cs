/*
 * Picks the sprites for a bike's body and both wheels from parallel arrays indexed by bike number,
 * and shows the popped sprite for each wheel that has been flagged. Every public setter changes
 * its state and then calls UpdateSprites, so the renderers match the latest number and flags.
 */
using UnityEngine;

public class BikeDefaultSprites : MonoBehaviour, IBikeSprites
{
	public SpriteRenderer
		Body,
		Back,
		FrontWheel,
		BackWheel;

	public Sprite[] BodySprites;
	public Sprite[] FrontWheelNormalSprites;
	public Sprite[] FrontWheelPoppedSprites;
	public Sprite[] BackWheelNormalSprites;
	public Sprite[] BackWheelPoppedSprites;

	protected int bikeIndex;
	protected bool poppedFront;
	protected bool poppedBack;

	public void UpdateSprites ()
	{
		FrontWheel.sprite = (poppedFront) ? FrontWheelPoppedSprites[bikeIndex] : FrontWheelNormalSprites[bikeIndex];
		BackWheel.sprite = (poppedBack) ? BackWheelPoppedSprites[bikeIndex] : BackWheelNormalSprites[bikeIndex];
		Body.sprite = BodySprites[bikeIndex];
	}

	public void BikeNr (int bikeNr)
	{
		// Bike numbers start at 1, so bike 1 reads element 0 of each sprite array, and all five
		// arrays need an entry for every bike.
		bikeIndex = bikeNr - 1;
		UpdateSprites ();
	}

	public void Normal ()
	{
		// Normal clears both flags together; the popped setters only set their own flag.
		poppedFront = false;
		poppedBack = false;

		UpdateSprites ();
	}

	public void PoppedFront ()
	{
		poppedFront = true;
		UpdateSprites ();
	}

	public void PoppedBack ()
	{
		poppedBack = true;
		UpdateSprites ();
	}
}
