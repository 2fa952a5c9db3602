/*
 * Every frame, copies the hand's world position and rotation onto the item so that it follows the
 * hand exactly.
 */
using UnityEngine;

public class ItemConstraint : MonoBehaviour
{
	public GameObject itemObj;
	public GameObject handObj;
	// Use this for initialization

	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		itemObj.transform.position = handObj.transform.position;
		itemObj.transform.rotation = handObj.transform.rotation;
	}
}
