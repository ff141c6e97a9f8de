/// <summary>
/// One parameterless OnMoveCamera callback for implementers to receive camera movement.
/// </summary>
public interface ICameraMoveListenr
{
    void OnMoveCamera();
}
