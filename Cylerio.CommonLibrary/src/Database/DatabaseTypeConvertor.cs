namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// The text form of a database type in messages: its name.
    /// </summary>
    public static class DatabaseTypeConvertor
    {
        public static string ToString(DatabaseType databaseType)
        {
            return databaseType.ToString();
        }
    }
}
