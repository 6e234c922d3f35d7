// Stand-in for TextMeshPro: seven scripts import the TMPro namespace and use nothing from it,
// so the namespace only has to exist.
namespace TMPro
{
    static class Namespace { }
}
