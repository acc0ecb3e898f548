// Stand-in for UnityEngine's ParticleSystem (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    // No particles: Play and Stop only set isPlaying.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}
