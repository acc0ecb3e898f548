// Stand-in for UnityEngine's Sprite, Texture and Texture2D (plain, for running the scripts outside Unity): blank art.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object { }
}
