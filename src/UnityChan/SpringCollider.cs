/*
 * radius is used only to draw a green wire sphere when the object is selected.
 */
using UnityEngine;

namespace UnityChan
{
	public class SpringCollider : MonoBehaviour {
		public float radius = 0.5f;

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(this.transform.position, radius);
		}
	}
}
