/*
 * Runs OnClick Delay seconds after a pointer click on this object. TestDelay and
 * TestDelayWithPause are event targets that log a message, and the second also pauses the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DelayedAction : MonoBehaviour, IPointerClickHandler {
    public float Delay ;

    public UnityEvent OnClick;

    public void OnPointerClick(PointerEventData eventData) {
        StartCoroutine(DelayedClick());
    }

    bool isOnDelay;
    public IEnumerator DelayedClick() {
        // Clicks that arrive while a wait is pending are dropped, so a burst of clicks invokes
        // OnClick once.
        if (isOnDelay) yield break;
        isOnDelay = true;
        yield return new WaitForSeconds(Delay);
        OnClick.Invoke();
        isOnDelay = false;
    }

    public void TestDelay() {
        Debug.Log("Invoke"); 
    }

    public void TestDelayWithPause() {
        TestDelay();
        Debug.Break();
    }
}
