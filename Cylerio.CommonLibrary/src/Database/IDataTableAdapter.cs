/*
 * Contract for creating and deleting a table on a given connection and writing it to XML, with a
 * tries limit and connection string.
 */
namespace Cylerio.CommonLibrary.Database
{
    using System.Data.Common;

    public interface IDataTableAdapter
    {
        int MaxNumberOfTries { get; set; }

        string ConnectionString { get; set; }

        bool CreateTable(DbConnection connection);

        bool DeleteTable(DbConnection connection);

        void PrintToXml(string folderName);
    }
}
