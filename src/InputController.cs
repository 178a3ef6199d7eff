/*
 * Turns touches into world-space 2D points, hands them to registered receivers, and sends touch
 * messages to objects found by a 2D raycast. Update does work only while a touch is present. It
 * rebuilds the hit list and notifies every receiver, then sends exit messages to objects that have
 * left. GetFirstUiAtWorldPos runs an EventSystem UI raycast filtered by the same mask.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour {	
	
	public LayerMask touchInputMask;
	private List<GameObject> touchList = new List<GameObject>();
	private GameObject[] touchesOld;
	public Camera Camera;
	
	public List<I2dInputReceiver> inputReceivers = new List<I2dInputReceiver>();
	
	void Update () {
		if(Input.touchCount > 0)
		{
			// Snapshot of last frame's hit objects, taken before the list is cleared, so the end
			// of Update can find objects no touch is over anymore.
			touchesOld = new GameObject[touchList.Count];
			touchList.CopyTo(touchesOld);	
			touchList.Clear();		
			
			List <TouchData> touchDatas = new List<TouchData>();
			int touchIndex = 0;
			foreach(Touch touch in Input.touches)
			{	
				// The index follows iteration order, so it reads the same touch; z is dropped for
				// 2D physics.
				Vector3 v3 = Camera.ScreenToWorldPoint(Input.GetTouch(touchIndex).position);
				Vector2 touchPos2D = new Vector2(v3.x,v3.y);
				TouchState touchState = TouchState.Null;
				if (touch.phase == TouchPhase.Began) { touchState = TouchState.Down; }
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) { touchState = TouchState.Stay; }
				if (touch.phase == TouchPhase.Ended) { touchState = TouchState.Up; }
				if (touch.phase == TouchPhase.Canceled) { touchState = TouchState.Exit; }
				touchDatas.Add(new TouchData(touchPos2D, touchState, touchIndex));

				touchIndex++;

				// A zero direction makes this a point test for a collider on touchInputMask layers
				// under the touch.
				RaycastHit2D hit = Physics2D.Raycast(touchPos2D, Vector2.zero, 100, touchInputMask);
				
				if(hit.transform != null)
				{
					GameObject target = hit.transform.gameObject;
					touchList.Add(target);

					if (touch.phase == TouchPhase.Began) { target.SendMessage("OnTouchDown", hit.point, SendMessageOptions.DontRequireReceiver); }
					if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) { target.SendMessage("OnTouchStay", hit.point, SendMessageOptions.DontRequireReceiver); }
					if (touch.phase == TouchPhase.Ended) { target.SendMessage("OnTouchUp", hit.point, SendMessageOptions.DontRequireReceiver); }
					if (touch.phase == TouchPhase.Canceled) { target.SendMessage("OnTouchExit", hit.point, SendMessageOptions.DontRequireReceiver); }
				}
			}

			foreach (I2dInputReceiver inputReceiver in inputReceivers) {
				inputReceiver.receiveInput2D(touchDatas);
			}
			
			// Objects hit last frame but not this frame get OnTouchExit, with no point argument.
			foreach(GameObject g in touchesOld)
			{
				if(touchList.Contains(g) == false) 
				{ 
					g.SendMessage("OnTouchExit", SendMessageOptions.DontRequireReceiver);
				}				
			}
		}
	}
	
	public void addInputReceiver(I2dInputReceiver receiver) {
		inputReceivers.Add(receiver);
	}
	
	public GameObject GetFirstUiAtWorldPos(Vector2 worldPos) {
		return GetFirstUiAtWorldPos(new Vector3(worldPos.x, worldPos.y, 0));
	}
	
	public GameObject GetFirstUiAtWorldPos(Vector3 worldPos) {
		PointerEventData pe = new PointerEventData(EventSystem.current);
    pe.position = Camera.WorldToScreenPoint(new Vector3(worldPos.x, worldPos.y, 0));

    // Get the HIT gameObjects
    List<RaycastResult> hits = new List<RaycastResult>();
    EventSystem.current.RaycastAll(pe, hits);

		if(hits.Count > 0) {
			GameObject go = null;
			foreach (RaycastResult hit in hits) {
				go = hit.gameObject;
				// A hit named hitarea, in any case, counts as its parent.
				if (go.name.ToLower() == "hitarea" && go.transform.parent != null && go.transform.parent.gameObject != null) {
					go = go.transform.parent.gameObject;
				}
				// For layer 5, 1 << 5 is 32, so the object is returned only if that mask bit is
				// set; otherwise the next hit is tried.
				if ((touchInputMask.value & (1 << go.layer)) != 0) {
					return go;
				}
			}
		}

		return null;
	}
}
