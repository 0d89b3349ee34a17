namespace Cylerio.CommonLibrary.Database
{
    using System.Data.Common;

    /// <summary>
    /// CreateTable and DeleteTable return bool, so callers must check success.
    /// </summary>
    public interface IDataTableAdapter
    {
        int MaxNumberOfTries { get; set; }

        DbConnection Connection { get; set; }

        bool CreateTable();

        bool DeleteTable();

        void PrintToXml(string folderName);
    }
}
