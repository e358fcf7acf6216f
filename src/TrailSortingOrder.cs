/*
 * Applies the chosen sorting layer and order to the assigned trail renderer once, at Start.
 */
using UnityEngine;

public class TrailSortingOrder : MonoBehaviour {
	public TrailRenderer trailRenderer;
	public int sortingOrder;
	public string sortingLayer = "Default";
	// Use this for initialization
	void Start () {
		trailRenderer.sortingLayerName = sortingLayer;
		trailRenderer.sortingOrder = sortingOrder;
	}
}
