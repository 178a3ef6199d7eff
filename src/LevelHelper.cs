using UnityEngine;

public class LevelHelper : MonoBehaviour {
	public int BikeNr=1;
	[System.NonSerialized]
	public string SceneName;

	public GameObject LevelCreatorFirstElement;
	public int LevelCreatorNumOfElements;

	protected bool switched;

	void Awake () {
		// Removes the whole GameObject, with its children and other components, as soon as it
		// loads.
		Destroy(gameObject);
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
