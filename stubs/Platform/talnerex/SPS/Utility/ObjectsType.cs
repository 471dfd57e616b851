// Stand-in for the application platform: what a published form shows (one object or several).
namespace talnerex.SPS.Utility
{
    public enum ObjectsType
    {
        SingleObject = 0,
        MultipleObjects = 1
    }
}
