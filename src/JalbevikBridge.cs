/*
 * Holds references to an animator, lip sync, face mesh and blink component; its Start and Update
 * do nothing.
 */
using UnityEngine;
using UnityChan;

public class JalbevikBridge : MonoBehaviour
{
	public Animator Animator;
    
	public UnityChanLipSync LipSync;
	public SkinnedMeshRenderer SkinFace;    
    public AutoBlink EyeBlink;

	// Use this for initialization
	void Start ()
	{
        
	}
	
	// Update is called once per frame
	void Update ()
	{
        
	}

}
