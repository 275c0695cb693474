// Stand-in for SimpleJSON: a placeholder so the vendored `using SimpleJSON;` in src/Twity resolves (nothing in it is used).
namespace SimpleJSON
{
    public abstract class JSONNode
    {
    }
}
