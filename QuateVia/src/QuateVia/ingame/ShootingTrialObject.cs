namespace QuateVia.ingame
{
    /// <summary>
    /// A trial item shown on a plate of the shooting games.
    /// </summary>
    public class ShootingTrialObject : BaseTrialObject
    {
    }
}
