// Stand-in for UnityEngine's Light (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
