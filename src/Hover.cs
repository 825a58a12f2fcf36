/*
 * Declares an empty Hover component; Gravity handles hovering.
 */
using UnityEngine;

public class Hover : MonoBehaviour {
	void Start()
	{
	}

	void Update()
	{
	}
}
