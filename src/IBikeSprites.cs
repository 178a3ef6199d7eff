/*
 * Contract for choosing which bike's sprites show and whether either wheel is popped.
 */
using UnityEngine;

public interface IBikeSprites
{
	void BikeNr (int bikeNr);
	void Normal ();
	void PoppedFront ();
	void PoppedBack ();
}
