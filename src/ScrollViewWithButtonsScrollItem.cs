/*
 * Scroll item carrying a runtime-only selectable flag, true by default.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewWithButtonsScrollItem : UiRefs {
	
	[NonSerialized]
	public bool selectable = true;
	
}
