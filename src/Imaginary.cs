using UnityEngine;
using UnityEngine.UI;

// A texture-less graphical element with Raycast Target checked. Perfect for overlying input fields over graphical text.
public class Imaginary : Graphic {

	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return true;
	}
	
	/// <summary>
	/// No vertices are emitted, so nothing is drawn but raycasts still hit.
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }
}
