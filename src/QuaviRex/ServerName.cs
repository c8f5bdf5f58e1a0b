// QuaviRex.ServerName: which of its three servers QuaviRex.WebAPI talks to (its serialized setting).
namespace QuaviRex
{
    public enum ServerName
    {
        Live,
        Ian,
        George
    }
}
