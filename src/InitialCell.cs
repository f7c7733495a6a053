/// <summary>
/// The cell that the Virus starts the level on.
/// </summary>
public class InitialCell : BaseCell
{
    public void TransferLaserToInitialCell()
    {
        Container.Get<Virus>().SetNewPosition(transform.position, this, false);
    }
}
