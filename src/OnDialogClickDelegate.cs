/*
 * Callback type for a click on a game object inside a dialog.
 */
using UnityEngine;

public delegate void OnDialogClickDelegate(Dialog dialog, GameObject go);
