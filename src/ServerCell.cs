/// <summary>
/// A server of the network: capturing the level's ServersToWin servers wins it.
/// </summary>
public class ServerCell : BaseCell
{
    public override void OnCapture()
    {
        if (IsCaptured) return;
        base.OnCapture();
        Container.Get<LevelController>().OnServerCaptured();
    }
}
