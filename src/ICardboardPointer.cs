/*
 * Callbacks for a gaze pointer: enable and disable, start, stay and exit over a target object with
 * a hit position, and trigger press start and end.
 */
using UnityEngine;

/// Interface for Cardboard pointer.
public interface ICardboardPointer
{
    void OnGazeEnabled();

    void OnGazeDisabled();

    void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition);

    void OnGazeStay(Camera camera, GameObject targetObject, Vector3 intersectionPosition);

    void OnGazeExit(Camera camera, GameObject targetObject);

    void OnGazeTriggerStart(Camera camera);

    void OnGazeTriggerEnd(Camera camera);
}
