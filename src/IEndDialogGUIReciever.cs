using UnityEngine.EventSystems;

/// <summary>
/// Unity event-system message that handlers implement to react to an end-dialog button click.
/// </summary>
public interface IEndDialogGUIReciever : IEventSystemHandler
{
    void OnEndButtonClick();
}
