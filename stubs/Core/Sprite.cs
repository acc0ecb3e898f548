// Stand-in for UnityEngine's Sprite and Texture (plain, for running the scripts outside Unity): blank art.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Sprite : Object { }
}
