using UnityEngine;

/// <summary>
/// The file name and the class name differ.
/// </summary>
public class ChangeSortingLayer : MonoBehaviour {
}
