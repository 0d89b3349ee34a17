/*
 * Six ALTER TABLE operation kinds, numbered 0 to 5 in declaration order.
 */
namespace Cylerio.CommonLibrary.Database
{
    public enum AlterTableType
    {
        Add,
        Drop,
        Alter,
        Modify,
        Change,
        Rename
    }
}
