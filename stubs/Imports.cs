// Stand-in for namespaces that the scripts import but use nothing from: one public placeholder type each,
// since a `using` of a namespace from another assembly needs a public type in it.
namespace Unity.VectorGraphics
{
    public static class VectorGraphicsPlaceholder
    {
    }
}

namespace UnityEngine.Android
{
    public static class AndroidPlaceholder
    {
    }
}

namespace UnityEngine.Serialization
{
    public static class SerializationPlaceholder
    {
    }
}
