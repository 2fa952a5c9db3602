using UnityEngine.EventSystems;

/// <summary>
/// Unity event-system message that handlers implement to learn when a GUI fade has ended.
/// </summary>
public interface IGUIFadeReciever : IEventSystemHandler
{
    void OnFadeEnded();
}
