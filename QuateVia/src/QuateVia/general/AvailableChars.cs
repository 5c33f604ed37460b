namespace QuateVia.general
{
    /// <summary>
    /// The characters a name may hold.
    /// </summary>
    public static class AvailableChars
    {
        /// <summary>
        /// Matches each character that is not available: anything but letters (with their marks),
        /// digits, white space and - ' . , _ ! ( ) &amp;.
        /// </summary>
        public const string AvailableCharsRegex = @"[^\p{L}\p{M}\p{N}\s\-'.,_!()&]";
    }
}
