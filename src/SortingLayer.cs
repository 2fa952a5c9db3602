/*
 * Pushes a serialized sorting layer name and order onto every Renderer on this object. This runs
 * in Awake and, because of ExecuteInEditMode, on every Inspector edit through OnValidate.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class SortingLayer : MonoBehaviour
{
	private Renderer _renderer;
	[SerializeField, SortingLayerAttribute]
	string layerName = "Default";

	[SerializeField]
	int orderInLayer;

	// ゲッタとセッタ
	public string LayerName {
		get {
			return layerName;
		}
		// Applies to all Renderers on the object, not only the one cached in _renderer.
		set {
			this.layerName = value;
			var renderers = GetComponents<Renderer>();
			foreach (var r in renderers) {
				r.sortingLayerName = layerName;
			}
		}
	}
	// ゲッタとセッタ
	public int OrderInLayer {
		get {
			return this.orderInLayer;
		}
		set {
			this.orderInLayer = value;
			var renderers = GetComponents<Renderer>();
			foreach (var r in renderers) {
				r.sortingOrder = orderInLayer;
			}
		}
	}

	void Awake()
	{
		this.LayerName = layerName;
		this.OrderInLayer = orderInLayer;
	}

	void OnValidate()
	{
		// Reassigning through the properties re-applies the serialized values to the renderers
		// after an Inspector change.
		this.LayerName = layerName;
		this.OrderInLayer = orderInLayer;
	}
}

/// <summary>
/// Marker attribute with no members of its own, placed on layerName.
/// </summary>
internal class SortingLayerAttribute : PropertyAttribute
{
}
