namespace QuateVia.avatar
{
    /// <summary>
    /// The avatar's body parts; the avatar's child objects are named after them
    /// </summary>
    public enum AvatarBodyPart : byte
    {
        Head,
        Body,
        Hand,
        Foot
    }
}
