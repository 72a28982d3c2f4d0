/*
 * Maps button text to dialog actions, and Callback runs the action registered under the given
 * text, if there is one, then destroys the dialog's game object either way.
 */
using System.Collections.Generic;

using UnityEngine;

public class UserDialogHelper : MonoBehaviour {
    Dictionary<string, DialogAction> callbacks;

    protected void Awake() {
        this.callbacks = new Dictionary<string, DialogAction>();
    }

    public void Add(DialogAction userAction) {
        // Adding two actions with the same text makes Dictionary.Add throw.
        this.callbacks.Add(userAction.text, userAction);
    }

    public void Callback(string callbackName) {
        if (this.callbacks.ContainsKey(callbackName)) {
            this.callbacks[callbackName].Invoke();
        }
        Destroy(this.gameObject);
    }
}
