/// <summary>
/// An object that a pool hands out while it is inactive.
/// </summary>
public interface IPoolable
{
    bool IsActive { get; set; }
}
