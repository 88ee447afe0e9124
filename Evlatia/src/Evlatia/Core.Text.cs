namespace Evlatia
{
    /// <summary>
    /// Indicates the type of character(s) to permit in the generation of a random string
    /// </summary>
    public enum RandomStringTypes
    {
        /// <summary>
        /// All printable characters
        /// </summary>
        AllCharacters,
        /// <summary>
        /// Aphanumeric characters only
        /// </summary>
        AlphanumericOnly,
        /// <summary>
        /// Alphanumeric characters and symbols, but no punctuation.
        /// </summary>
        AlphanumericAndSymbols,
        /// <summary>
        /// Alphabetic characters (a-z, A-Z) only
        /// </summary>
        AlphaOnly,
        /// <summary>
        /// Numbers only
        /// </summary>
        NumbersOnly,
        LargeAndSmallCaseLetters = AlphaOnly
    }
}
