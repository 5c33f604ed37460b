namespace QuateVia.sound
{
    /// <summary>
    /// A sound told by one of several clips (resource paths), picked at random when played.
    /// </summary>
    public class RandomSound
    {
        public readonly string[] sounds;

        public RandomSound(string[] sounds)
        {
            this.sounds = sounds;
        }
    }
}
