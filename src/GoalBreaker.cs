/*
 * Swaps a goal's sprite to the broken one when a collider on either of two layer masks enters its
 * trigger, and Reset swaps it back.
 */
using UnityEngine;

public class GoalBreaker : MonoBehaviour
{
    public Sprite GoalSprite;
    public Sprite GoalBrokenSprite;
    public SpriteRenderer goalSpriteRenderer;

    public LayerMask breakGoalLayerA;
    public LayerMask breakGoalLayerB;
    
    public GoalBreaker()
	{
	}


    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if ((breakGoalLayerA.value & 1 << other.gameObject.layer) != 0
            || (breakGoalLayerB.value & 1 << other.gameObject.layer) != 0)
        {
            ShowAsBroken();
        }
    }

    public void ShowAsBroken()
    {
        goalSpriteRenderer.sprite = GoalBrokenSprite;
    }

    /// <summary>
    /// Because of its name, Unity's editor also calls this method when the component is reset.
    /// </summary>
    public void Reset()
    {
        goalSpriteRenderer.sprite = GoalSprite;
    }
}
