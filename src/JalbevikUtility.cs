/*
 * Tells whether an object exists and is active in the hierarchy; null gives false.
 */
using UnityEngine;

public class JalbevikUtility {

	// オブジェクトがあり、ヒエラルキー上でアクティブか
	public static bool isGamebObjectActive( GameObject obj ) {
		return ( obj != null ) && obj.activeInHierarchy;
	}
}
