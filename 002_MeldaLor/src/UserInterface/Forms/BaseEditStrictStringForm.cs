namespace MeldaLor.UserInterface.Forms
{
    /// <summary>
    /// Edit handler for a strict string with pre and post edit callback handlers
    /// </summary>
    /// <param name="text">string to be edited</param>
    /// <returns>edited string</returns>
    public delegate string PostEditStrictStringCallback(string text);

    /// <summary>
    /// Input edit handler for a strict string
    /// </summary>
    /// <param name="text">string to be edited, pretty printed</param>
    /// <returns>string to be edited, raw</returns>
    public delegate string PreEditStrictStringCallback(string text);

    /// <summary>
    /// Edit validation handler for a strict string
    /// </summary>
    /// <param name="text">string to be edited, pretty printed</param>
    /// <returns>true or false, if this is a valid input string</returns>
    public delegate bool ValidateStrictStringCallback(string text);
}
