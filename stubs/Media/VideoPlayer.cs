// Stand-in for UnityEngine.Video's VideoPlayer (plain, for running the scripts outside Unity).
namespace UnityEngine.Video
{
    // No video: Prepare makes it prepared from the next frame; Play and Stop set isPlaying.
    public class VideoPlayer : Behaviour
    {
        int _prepareFrame = -1;

        public bool isPrepared => _prepareFrame >= 0 && Time.frameCount > _prepareFrame;
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        public void Prepare()
        {
            if (_prepareFrame < 0) _prepareFrame = Time.frameCount;
        }

        public void Play()
        {
            if (_prepareFrame < 0) _prepareFrame = Time.frameCount;
            isPlaying = true;
        }
    }
}
