/*
 * Unity event-system message for a full circular gauge; the bool carries a restart choice.
 */
using UnityEngine.EventSystems;

public interface IContinueGUIReciever : IEventSystemHandler
{
    void OnCircleFullGauge(bool restart);
}
