/*
 * Renames an identifier by appending a space and a counter id to its base name, and recovers the
 * base by cutting at the first space. Strip applies that recovery to every symbol inside pairs and
 * vectors.
 */
using static NScheme.Hygiene;

namespace NScheme;

public sealed class SchemeException(string message) : Exception(message);

public static class Hygiene
{
    const char Separator = ' ';
    static int _counter = 0;

    public static int NextId() => ++_counter;

    /// <summary>
    /// Renaming starts from the base, so Rename("x 3", 7) gives "x 7", not a doubled suffix.
    /// </summary>
    public static string Rename(string name, int id) => $"{Base(name)}{Separator}{id}";

    public static string Base(string name)
    {
        var i = name.IndexOf(Separator);
        return i < 0 ? name : name[..i];
    }

    public static bool IsRenamed(string name) => name.Contains(Separator);

    public static bool NameIs(Value v, string name) => v is Symbol s && Base(s.Name) == name;

    public static Value Strip(Value v) => v switch
    {
        Symbol s => new Symbol(Base(s.Name)),
        Pair p => new Pair(Strip(p.Car), Strip(p.Cdr)),
        Vector vec => new Vector(Array.ConvertAll(vec.Items, Strip)),
        _ => v
    };
}
