namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// Declaration order fixes the values 0 to 7; reordering renumbers them.
    /// </summary>
    public enum DatabaseType
    {
        Access,
        Access2007,
        MsSql,
        MySql,
        MsSqlCe,
        SQLite,
        Oracle,
        Xml
    }
}
