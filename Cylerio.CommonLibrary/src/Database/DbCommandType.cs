/*
 * Two command kinds: ExecuteNonQuery is 0 and ExecuteScalar is 1.
 */
namespace Cylerio.CommonLibrary.Database
{
    public enum DbCommandType
    {
        ExecuteNonQuery,
        ExecuteScalar
    }
}
