/*
 * Defines a contract for header, body and footer text, a processed flag and Save.
 */
namespace ZenveTo.ServiceUtils
{
    public interface IServiceData
    {
        string Header { get; set; }
        string Body { get; set; }
        string Footer { get; set; }
        bool IsProcessed { get; set; }
        void Save();
    }
}
