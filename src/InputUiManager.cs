/*
 * Routes pointer presses on UI elements to receiver objects. Awake adds pointer-down and
 * pointer-up entries to every EventTrigger under this object, including inactive ones. On a press,
 * OnPointerDown works out which element was meant, stores it with the press position, and notifies
 * each IUiInputReceiver script found on the receivers. On release, OnPointerUp sends that stored
 * element and press position to the same receivers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class InputUiManager : MonoBehaviour
{
	/// <summary>
	/// The IUiInputReceiver scripts on these objects are looked up again on every press and
	/// release.
	/// </summary>
	public GameObject[] receivers;
	
	protected GameObject lastDownGameObject;
	protected Vector2 lastDownPosition;

	private void Awake()
	{
		UnityEngine.EventSystems.EventTrigger[] triggers = this.gameObject.GetComponentsInChildren<UnityEngine.EventSystems.EventTrigger>(true);
		
		foreach (UnityEngine.EventSystems.EventTrigger trigger in triggers)
		{
			// pointer down
			UnityEngine.EventSystems.EventTrigger.Entry pointerDown = new UnityEngine.EventSystems.EventTrigger.Entry();
			pointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
			pointerDown.callback.AddListener(this.OnPointerDown);
			trigger.triggers.Add(pointerDown);

			// pointer up
			UnityEngine.EventSystems.EventTrigger.Entry pointerUp = new UnityEngine.EventSystems.EventTrigger.Entry();
			pointerUp.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
			pointerUp.callback.AddListener(this.OnPointerUp);
			trigger.triggers.Add(pointerUp);
		}
	}

	/// <summary>
	/// Collects the MonoBehaviours on one object that implement T; a null object logs a warning and
	/// yields an empty list.
	/// </summary>
	protected void GetScriptsWithInterface<T>(out List<T> resultList, GameObject objectToSearch) where T : class
	{
		resultList = new List<T>();
		
		if (objectToSearch != null)
		{
			// get all monobehaviours
			MonoBehaviour[] monoBehaviours = objectToSearch.GetComponents<MonoBehaviour>();

			foreach (MonoBehaviour mono in monoBehaviours)
			{
				// if its the given type
				if (mono is T)
				{
					resultList.Add ((T)(System.Object)mono);
				}
			}
		}
		else
		{
			Debug.LogWarning ("InputUiManager.GetScriptsWithInterface() - objectToSearch is null (maybe the UiManager receiver is missing).");
		}
	}

	private void OnPointerDown(UnityEngine.EventSystems.BaseEventData eventData)
	{
		UnityEngine.EventSystems.PointerEventData pointerEventData = eventData as UnityEngine.EventSystems.PointerEventData;
		GameObject go = pointerEventData.pointerCurrentRaycast.gameObject as GameObject;

		if (go != null && go.name.ToLower() == "hitarea" && go.transform.parent.gameObject != null)
		{
			// HACK - "HitArea" is the giant transparent sprite to have a bigger active area if bounds are small, so we go to parent
			go = go.transform.parent.gameObject;
		}

		// Walks up at most five levels to the nearest object with an EventTrigger. If none is
		// found, go stays the hit object, and at the hierarchy root the same object is simply
		// checked again.
		int loop = 5;
		GameObject parent = go;

		for (int i=0; i<loop; i++)
		{
			if (parent.GetComponent<UnityEngine.EventSystems.EventTrigger>() != null)
			{
				go = parent;
				break;
			}
			else
			{
				if (parent.transform.parent != null && parent.transform.parent.gameObject != null)
				{
					parent = parent.transform.parent.gameObject;
				}
			}
		}

		if (go != null )
		{
			// Plain objects and interactable buttons are accepted; a non-interactable button
			// clears the stored element, so the next release is ignored.
			if (go.GetComponent<Button>() == null ||
				(go.GetComponent<Button>() != null && go.GetComponent<Button>().interactable))
			{
				this.lastDownGameObject = go;
				this.lastDownPosition = pointerEventData.pressPosition;

				foreach (GameObject receiver in receivers)
				{
					List<IUiInputReceiver> inputReceivers;
					this.GetScriptsWithInterface (out inputReceivers, receiver);
					
					foreach (IUiInputReceiver inputReceiver in inputReceivers)
					{
						inputReceiver.OnPointerDown (go, pointerEventData.pressPosition);
					}
				}
			}
			else
			{
				// button not interactable
				lastDownGameObject = null;
			}
		}
		else
		{
			// no button
			lastDownGameObject = null;
		}
	}

	/// <summary>
	/// Sends the element and position from the press, not where the pointer was released.
	/// lastDownGameObject is not reset here, so it keeps its value until the next press.
	/// </summary>
	private void OnPointerUp(UnityEngine.EventSystems.BaseEventData eventData)
	{
		if (this.lastDownGameObject != null)
		{
			foreach (GameObject receiver in receivers)
			{
				List<IUiInputReceiver> inputReceivers;
				this.GetScriptsWithInterface (out inputReceivers, receiver);
				
				foreach (IUiInputReceiver inputReceiver in inputReceivers)
				{
					inputReceiver.OnPointerUp (this.lastDownGameObject, this.lastDownPosition);
				}
			}
		}
	}
}
