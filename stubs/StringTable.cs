// Stand-in for the program's hidden string table, which is not part of the source.
// Get(id) returns "#" + id and nothing else: no text is decoded or guessed here.
namespace Resources2
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return "#" + id;
        }
    }
}

namespace Bootstrap
{
    // Stand-in for the start-up hook that prepared the string table; this table needs no preparing.
    public static class Bootstrap
    {
        public static void EnsureInitialized()
        {
        }
    }
}
