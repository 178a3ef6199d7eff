/*
 * Fires OnGameOverDetected once, on the first trigger contact, passing the touching collider. It
 * also keeps itself level with the bike's x position each physics step.
 */
using UnityEngine;

public class GameOverDetector : MonoBehaviour
{
    public OnGameOverDetected OnGameOverDetected;
    public Bike Bike;
    public bool GameOverTriggered;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!GameOverTriggered)
        {
            GameOverTriggered = true;
            if (OnGameOverDetected != null)
            {
                OnGameOverDetected.Invoke(other);
            }
        }
    }
    private void ResetGameOverTrigger()
    {
        GameOverTriggered = false;
    }

    public void FixedUpdate()
    {
        if (Bike != null)
        {
            Vector3 gameOverPos = gameObject.transform.position;

            // Only x follows the bike; y and z stay where the detector was placed.
            gameOverPos.x = Bike.gameObject.transform.position.x;

            gameObject.transform.position = gameOverPos;
        }
    }

}
